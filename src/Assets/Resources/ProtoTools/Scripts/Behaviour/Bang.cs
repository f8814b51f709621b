/*
 * Shows a single impact effect at a chosen point. Play moves it, shows the renderer and starts the
 * named clip, and also plays its sound when the FX preference is 1. Update hides and resets it
 * once that clip ends, and Stop does the same reset at once. Instance is the last object to run
 * Awake.
 */
using UnityEngine;

public class Bang : MonoBehaviour {
	
	public	string		animationName;
	private	Renderer	mRenderer;
	private	Animation	mAnimation;
	
	private static Bang mInstance;
	public  static Bang Instance
	{
		get
	 	{	
			return mInstance;
		}
	}
	
	private	bool		mIsActive;
	public	bool		IsActive
	{ 
		get
		{	
			return mIsActive;
		}
	}
	
	// Use this for initialization
	void Awake () {
		if(renderer!=null)
		{
			mRenderer = renderer;
		}
		else
		{
			mRenderer = GetComponentInChildren<Renderer>();
		}
		if(mRenderer == null)
		{
			Debug.Log("Bang : Renderer missing");
		}
		if(animation != null)
		{
			mAnimation = animation;
		}
		else
		{
			mAnimation = GetComponentInChildren<Animation>();
		}
		if(mAnimation == null)
		{
			Debug.Log ("Bang : Animation missing");
		}
		
		if(mAnimation[animationName] == null)
		{
			Debug.Log("Bang : Animation named \"" + animationName + "\" missing");
		}
		
		mInstance 		= this;
		mRenderer.enabled 	= false;
		mIsActive 		= false;
	}
	
	public void Play(Vector3 objectPosition, float height)
	{
		Vector3 position	= objectPosition;
		position.y			= height;
		transform.position	= position;
		
		mRenderer.enabled 	= true;
		mIsActive 			= true;
		mAnimation.Play(animationName);
		if(audio != null)
		{
			if(PlayerPrefs.GetInt("FX")==1)
			audio.Play();
		}
	}
	
	public void Stop()
	{
		mAnimation.Stop();
		// Sampling the default clip at time 0 resets the pose, so the next Play starts from the
		// first frame.
		gameObject.SampleAnimation(mAnimation.clip, 0.0f);
		mIsActive 			= false;
		mRenderer.enabled 	= false;
	}
	
	void Update () 
	{
		// While the level is waiting, a finished effect stays visible and is not reset.
		if(LevelStatus.Instance.IsWaiting == true)
		{
			return;
		}
		
		if(mRenderer.enabled == true && !mAnimation.IsPlaying(animationName))
		{
			mRenderer.enabled = false;
			mAnimation.Stop();
			gameObject.SampleAnimation(mAnimation.clip, 0.0f);
			mIsActive = false;
		}
	}
}
