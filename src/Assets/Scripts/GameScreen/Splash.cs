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
		if(renderer != null)
		{
			mRenderer = renderer;
		}
		else
		{
			mRenderer = GetComponentInChildren<Renderer>();
		}
		
		if(mRenderer == null)
		{
			Debug.Log("Splash : Renderer missing");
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
			Debug.Log("Splash : Animation missing");
		}
		
		if(mAnimation[animationName] == null)
		{
			Debug.Log("Splash : Animation named \"" + animationName + "\" missing");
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
