/*
 * Disables multi-touch, sets the screen sleep timeout to zero and stops the on-screen keyboard
 * from autorotating to any orientation, once in Awake.
 */
using UnityEngine;

public class GameInitialization : MonoBehaviour
{
	void Awake()
	{
		Input.multiTouchEnabled = false;
		
		Screen.sleepTimeout = 0;
		
		TouchScreenKeyboard.autorotateToPortrait = false;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
		TouchScreenKeyboard.autorotateToLandscapeLeft = false;
		TouchScreenKeyboard.autorotateToLandscapeRight = false;
	}
}
