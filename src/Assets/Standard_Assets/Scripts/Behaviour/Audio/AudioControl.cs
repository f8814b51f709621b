/*
 * Stops this object's audio at start when the FX preference is 0.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioControl : MonoBehaviour
{
    void Start()
    {
      if(PlayerPrefs.GetInt("FX")==0)
        {
        audio.Stop();
        }
    }
}
