using UnityEngine;

// Splash over the screen (child of the HUD camera) when Bulba falls in the water
public class Splash : MonoBehaviour
{
	public string animationName;
	
	Renderer mRenderer;
	Animation mAnimation;
	
	static Splash mInstance;
	
	public static Splash Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	void Awake () 
	{
		mRenderer = renderer;
		if(mRenderer == null)
		{
			mRenderer = GetComponentInChildren<Renderer>();
		}
		
		mAnimation = animation;
		if(mAnimation == null)
		{
			mAnimation = GetComponentInChildren<Animation>();
		}
		
		mInstance = this;
		
		mRenderer.enabled = false;
	}
	
	public void Play()
	{
		mRenderer.enabled = true;
		mAnimation.Play(animationName);
	}
	
	public void Stop()
	{
		mAnimation.Stop();
		mRenderer.enabled = false;
		
		gameObject.SampleAnimation(mAnimation.clip, 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(LevelStatus.Instance.IsWaiting)
		{
			return;
		}
		
		if(mRenderer.enabled && !mAnimation.IsPlaying(animationName))
		{
			mRenderer.enabled = false;
			
			gameObject.SampleAnimation(mAnimation.clip, 0);
		}
	}
}
