/*
 * Scales this GUITexture's image so that it covers the whole screen without distortion and centres
 * it on the object's position, then waits three seconds and loads scene 63.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class CenterImageFullScreen : MonoBehaviour
{
    private IEnumerator Start()
    {
        float coef1 = (float)base.guiTexture.texture.width / (float)Screen.width;
        float coef2 = (float)base.guiTexture.texture.height / (float)Screen.height;
        // Taking the smaller ratio makes the image fill the screen's tighter dimension and
        // overflow the other. For example, a 1024x768 texture on a 480x320 screen gives 2.13 and
        // 2.4, so 2.13 is used and the new size is 480x360.
        float coef = Mathf.Min(coef1, coef2);
        Vector2 newSize = new Vector2(base.guiTexture.texture.width / coef, base.guiTexture.texture.height / coef);
        // The negative half-size offsets centre the inset on the GUITexture's position, and the
        // +0.5 rounds before truncation to int.
        Rect inset = new Rect((int)(-(newSize.x + 0.5f) / 2f), (int)(-(newSize.y + 0.5f) / 2f), (int)(newSize.x + 0.5f), (int)(newSize.y + 0.5f));
        base.guiTexture.pixelInset = inset;
        yield return new WaitForSeconds(3f);
        Application.LoadLevel(63);
    }
}
