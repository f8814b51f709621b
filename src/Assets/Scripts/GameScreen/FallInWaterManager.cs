/*
 * Shows a water-splash animation where the player hit the water. Play places, scales and starts
 * it. Update fades it out over the second half of the clip. On a released touch or mouse button,
 * or when the clip stops, Update calls PlayerStatus.Instance.Kill, then hides and rewinds the
 * effect.
 */
using UnityEngine;

public class FallInWaterManager : MonoBehaviour
{
	public string animationName;
	public float objectScaleFactor = 1.0f;
	
	Renderer mRenderer;
	Animation mAnimation;
	
	static FallInWaterManager mInstance;
		
	bool mIsActive;

	public static FallInWaterManager Instance
	{
		get
		{
			if(mInstance == null)
			{
				// Falls back to searching the scene when read before this object's Awake has run.
				mInstance = FindObjectOfType(typeof(FallInWaterManager)) as FallInWaterManager;
			}
			
			return mInstance;
		}
	}
	
	public bool IsActive
	{
		get
		{
			return mIsActive;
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
			Debug.Log("FadingAnimatedObject : Renderer missing");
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
			Debug.Log("FadingAnimatedObject : Animation missing");
		}
		
		if(mAnimation[animationName] == null)
		{
			Debug.Log("FadingAnimatedObject : Animation named \"" + animationName + "\" missing");
		}
		
		mInstance = this;
		
		mRenderer.enabled = false;
		mIsActive = false;
	}
	
	public void Play(Vector3 objectPosition, float speed, float height)
	{
		Vector3 playerPosition = objectPosition;
	
		// Keeps the player's horizontal position but puts the effect at the given surface height.
		playerPosition.y = height;
		
		transform.position = playerPosition;
		
		Vector3 scale = Vector3.one;
	
		// Scale grows with speed and is clamped by Lerp. Speed 15 or less gives 1; speed 50 gives
		// 1.5 when objectScaleFactor is 1; speed 85 or more gives 2*objectScaleFactor.
		scale = scale * Mathf.Lerp(1.0f, 2.0f * objectScaleFactor, (speed-15.0f)/70.0f);
		
		transform.localScale = scale;
		
		mRenderer.enabled = true;
		mIsActive = true;
		mAnimation.Play(animationName);
		if(audio != null && (PlayerPrefs.GetInt("FX") == 1))
		{
			audio.Play();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(LevelStatus.Instance.IsWaiting)
		{
			return;
		}
		
		if(mRenderer.enabled)
		{
			foreach(Touch touch in Input.touches)
			{
				// The first ended touch cuts the effect short, and the mouse check below does the
				// same for a mouse release.
				if(touch.phase == TouchPhase.Ended)
				{
					Splash.Instance.Stop();
					
					if(Bang.Instance != null)
					{
						Bang.Instance.Stop();
					}
					
					mAnimation.Stop();
					PlayerStatus.Instance.Kill();
					mRenderer.enabled = false;
					
					gameObject.SampleAnimation(mAnimation.clip, 0);
					mIsActive = false;
					return;
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				Splash.Instance.Stop();
				
				if(Bang.Instance != null)
				{
					Bang.Instance.Stop();
				}
				
				mAnimation.Stop();
				PlayerStatus.Instance.Kill();
				mRenderer.enabled = false;
				
				gameObject.SampleAnimation(mAnimation.clip, 0);
				mIsActive = false;
				return;
			}
			
			if(mAnimation[animationName].normalizedTime > 0.5)
			{
				// Opacity falls linearly over the second half: a normalizedTime of 0.75 gives
				// (0.75-0.5)*2 = 0.5, so opacity 0.5.
				float normalisedFading = mAnimation[animationName].normalizedTime;
				
				float opacity = Mathf.Lerp(1.0f, 0.0f, (normalisedFading-0.5f)*2.0f);
				
				Color _color = Color.white;
				
				_color.a = opacity;
				
				mRenderer.material.SetColor("_Color", _color);
			}
			else
			{
				mRenderer.material.SetColor("_Color", Color.white);
			}
			
			
			if(!mAnimation.IsPlaying(animationName))
			{
				PlayerStatus.Instance.Kill();
				mRenderer.enabled = false;
				
				gameObject.SampleAnimation(mAnimation.clip, 0);
				mIsActive = false;
			}
		}
	}
}
