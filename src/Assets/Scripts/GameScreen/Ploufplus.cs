using UnityEngine;

// Second water splash, played with FallInWaterManager when Bulba falls in the water
public class Ploufplus : MonoBehaviour
{
	public string animationName;
	public float objectScaleFactor = 1.0f;
	
	Renderer mRenderer;
	Animation mAnimation;
	
	static Ploufplus mInstance;
	
	public static Ploufplus Instance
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
	
	public void Play(Vector3 objectPosition, float speed, float height)
	{
		Vector3 playerPosition = objectPosition;
		
		playerPosition.y = height;
		
		transform.position = playerPosition;
		
		Vector3 scale = Vector3.one;
		
		scale = scale * Mathf.Lerp(1.0f, 2.0f * objectScaleFactor, (speed-15.0f)/70.0f);
		
		transform.localScale = scale;
		
		mRenderer.enabled = true;
		mAnimation.Play(animationName);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(LevelStatus.Instance.IsWaiting)
		{
			return;
		}
		
		// Ends with its animation, or with the main splash when a tap skips it
		if(mRenderer.enabled && (!mAnimation.IsPlaying(animationName) || !FallInWaterManager.Instance.IsActive))
		{
			mRenderer.enabled = false;
			
			gameObject.SampleAnimation(mAnimation.clip, 0);
		}
	}
}
