/*
 * Picks one of five music clips at random from Resources when the scene starts. After that, Update
 * keeps playback in step with the "Music" player preference, which it re-reads every frame once
 * loading is done.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour {

    /// <summary>
    /// Started from Start. The first yield waits one frame, and isLoadingMusic keeps Update from
    /// touching playback until the clip is assigned and started or stopped.
    /// </summary>
    IEnumerator LoadMusic()
    {
        isLoadingMusic = true;
        yield return true;
        string musicPath = "Music/BO Bulba - ";
        // With ints, Random.Range excludes the upper bound, so the result is 0 to 4 and each of
        // the five cases can be chosen.
        switch (Random.Range(0, 5)) {
            case 0:
                    musicPath += "Bubarmitzva";
                    break;
            case 1:
                    musicPath += "Bulbacchanales";
                    break;
            case 2:
                    musicPath += "Bulballerine";
                    break;
            case 3:
                    musicPath += "Bulbarmaid";
                    break;
            case 4:
                    musicPath += "Bulbartabac";
                    break;
        }

        audio.clip = Resources.Load(musicPath) as AudioClip;

        // A stored value of 0 means music off; any other value starts playback.
        if (PlayerPrefs.GetInt("Music") == 0) {
            isPlaying = false;
            audio.Stop();
        } else {
            isPlaying = true;
            audio.Play();
        }

        isLoadingMusic = false;
    }

    private bool isPlaying;
    private bool isLoadingMusic;

	// Use this for initialization
	void Start () {
        StartCoroutine(LoadMusic());
	}
	
	// Update is called once per frame
	void Update () {
        if (isLoadingMusic)
            return;

        if ((PlayerPrefs.GetInt("Music") == 1) != isPlaying) {
            if (PlayerPrefs.GetInt("Music") == 0) {
                isPlaying = false;
                audio.Stop();
            } else {
                isPlaying = true;
                audio.Play();
            }
        }
	}
}
