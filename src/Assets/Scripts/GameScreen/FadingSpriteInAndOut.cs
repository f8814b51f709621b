/*
 * Fades a sprite's material alpha through the cycle Idle, Appear, Active, Disappear. Appear,
 * AppearAfterDelay and Disappear only switch state and reset timers. Update then waits out any
 * delay, starts the optional "appear" or "disappear" animation and sound, and sets the "_Color"
 * alpha either from the clip's progress or from a timed linear fade. While Active with clipping
 * on, alpha loops down and back up.
 */
using UnityEngine;

public class FadingSpriteInAndOut : MonoBehaviour
{
	public Renderer spriteRenderer;
	
	public Animation spriteAnimation;
	public float fadeInDuration = 1.0f;
	public float fadeOutDuration = 1.0f;
	
	public bool clipping = true;
	
	public AudioClip appearSound;
	public AudioClip disappearSound;
	public AudioSource audioSource;
	
	enum State {Idle, Appear, Active, Disappear};
	State currentState;
	
	/// <summary>
	/// Seconds to wait before a pending appear or disappear begins. currentTime counts up to it and
	/// is then set to -1 to mark the delay as done.
	/// </summary>
	float delay;
	float currentTime;
	float currentFadingTime;
	
	/// <summary>
	/// Alpha at the moment Disappear was called, so the fade-out starts from wherever the Active
	/// loop left it.
	/// </summary>
	float finalAlpha;
	
	public bool IsActive
	{
		get
		{
			return currentState == State.Active;
		}
	}
	
	public bool IsInactive
	{
		get
		{
			return currentState == State.Idle;
		}
	}
	
	
	void Awake()
	{
		// Without an assigned Animation, the first one in this object or its children is used;
		// failing that, the nearest one on an ancestor.
		if(spriteAnimation == null)
		{
			spriteAnimation = GetComponentInChildren<Animation>();
			
			if(spriteAnimation == null)
			{
				Transform checkTransform = transform.parent;
				
				while (checkTransform != null)
				{
					if(checkTransform != null && checkTransform.animation != null)
					{
						spriteAnimation = checkTransform.animation;
						break;
					}
					
					if(checkTransform == null)
					{
						break;
					}
					
					checkTransform = checkTransform.parent;
				}
			}
		}
		
		if(spriteRenderer == null)
		{
			Debug.LogError("SpriteInAndOut : no renderer was set on \"" + gameObject.name + "\"");
		}
		
		Color color = Color.white;
		
		color.a = 0.0f;
		
		spriteRenderer.material.SetColor("_Color", color);
			
		if(audioSource == null)
		{
			audioSource = audio;
			
			if(audioSource == null)
			{
				audioSource = GetComponentInChildren<AudioSource>();
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		if(spriteAnimation != null && spriteAnimation["appear"] != null)
		{
			// Poses the animated object at the first frame of its appear clip before anything
			// plays.
			spriteAnimation.gameObject.SampleAnimation(spriteAnimation["appear"].clip, 0);
		}
			
		currentState = State.Idle;
	}
	
	public void Appear()
	{
		// The delay is cleared before the state check, so calling this while a delayed appearance
		// is still counting down makes it start on the next frame.
		delay = 0.0f;
		
		if(currentState != State.Idle)
		{
			return;
		}
		
		currentState = State.Appear;
		currentTime = 0.0f;
		
		// Rewinds the pose to the start of the appear clip, else the disappear clip, else the
		// default clip.
		if(spriteAnimation != null)
		{
			if(spriteAnimation["appear"] != null)
			{
				spriteAnimation.gameObject.SampleAnimation(spriteAnimation["appear"].clip, 0);
			}
			else if(spriteAnimation["disappear"] != null)
			{
				spriteAnimation.gameObject.SampleAnimation(spriteAnimation["disappear"].clip, 0);
			}
			else
			{
				spriteAnimation.gameObject.SampleAnimation(spriteAnimation.clip, 0);
			}
		}
		
		Color color = Color.white;
		
		color.a = 0.0f;
		
		spriteRenderer.material.SetColor("_Color", color);
	}
	
	public void AppearAfterDelay(float delay)
	{
		this.delay = delay;
		
		if(currentState != State.Idle)
		{
			return;
		}
		
		currentState = State.Appear;
		currentTime = 0.0f;
	}
	
	public void Disappear()
	{
		delay = 0.0f;
		
		if(currentState != State.Active)
		{
			return;
		}
		
		currentState = State.Disappear;
		currentTime = 0.0f;
		
		finalAlpha = spriteRenderer.material.GetColor("_Color").a;
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(currentState)
		{
		case State.Appear:
			
			if(currentTime >= 0.0f)
			{
				if(currentTime < delay)
				{
					currentTime += Time.deltaTime;
				}
				else
				{
					// Switches to the fade phase on the frame the delay runs out. The sound plays
					// only when the "FX" preference is 1.
					currentTime = -1.0f;
					
					currentFadingTime = 0.0f;
					
					if(spriteAnimation != null && spriteAnimation["appear"] != null)
					{
						spriteAnimation.Play("appear");
					}
					
					if(audioSource != null && appearSound != null && (PlayerPrefs.GetInt("FX") == 1))
					{
						audioSource.PlayOneShot(appearSound);
					}
				}
			}
			else
			{
				if(spriteAnimation != null && spriteAnimation["appear"] != null)
				{
					Color color = Color.white;
					
					if(spriteAnimation.isPlaying)
					{
						color.a = spriteAnimation["appear"].normalizedTime;
						spriteRenderer.material.SetColor("_Color", color);
					}
					else
					{
						color.a = 1.0f;
						spriteRenderer.material.SetColor("_Color", color);
						
						// Once the clip stops, alpha is forced to 1 and the last frame is sampled
						// so the pose holds. The fade timer is reset so the Active loop starts
						// from full opacity.
						spriteAnimation.gameObject.SampleAnimation(spriteAnimation["appear"].clip, spriteAnimation["appear"].length);
						currentState = State.Active;
						
						currentFadingTime = 0.0f;
					}
				}
				else 
				{
					Color color = Color.white;
					
					if(currentFadingTime < fadeInDuration)
					{
						// Linear fade: with fadeInDuration 1 and 0.25 s elapsed, alpha is 0.25. A
						// zero duration goes straight to the else branch.
						color.a = currentFadingTime/fadeInDuration;
						
						currentFadingTime += Time.deltaTime;
						
						spriteRenderer.material.SetColor("_Color", color);
					}
					else
					{
						color.a = 1.0f;
						spriteRenderer.material.SetColor("_Color", color);
						
						currentFadingTime = 0.0f;
						currentState = State.Active;
					}
				}
			}
			break;
			
		case State.Active:
			if(clipping)
			{
				Color color = Color.white;
				
				// One loop lasts fadeOutDuration + fadeInDuration. With both set to 1, alpha is
				// 0.5 at 0.5 s and falling, 0 at 1 s, 0.5 at 1.5 s and rising, then the loop wraps
				// after 2 s.
				if(currentFadingTime < fadeOutDuration)
				{
					color.a = Mathf.Lerp(1.0f, 0.0f, currentFadingTime/fadeOutDuration);
				}
				else
				{
					color.a = Mathf.Lerp(0.0f, 1.0f, (currentFadingTime - fadeOutDuration)/fadeInDuration);
				}
				
				spriteRenderer.material.SetColor("_Color", color);
				
				currentFadingTime += Time.deltaTime;
				
				if(currentFadingTime > (fadeInDuration + fadeOutDuration))
				{
					currentFadingTime -= fadeInDuration + fadeOutDuration;
				}
			}
			break;
			
		case State.Disappear:
			if(currentTime >= 0.0f)
			{
				if(currentTime < delay)
				{
					currentTime += Time.deltaTime;
				}
				else
				{
					currentTime = -1.0f;
					
					currentFadingTime = 0.0f;
					
					if(spriteAnimation != null && spriteAnimation["disappear"] != null)
					{
						spriteAnimation.Play("disappear");
					}
					
					if(audioSource != null && disappearSound != null && (PlayerPrefs.GetInt("FX") == 1))
					{
						audioSource.PlayOneShot(disappearSound);
					}
				}
			}
			else
			{
				if(spriteAnimation != null && spriteAnimation["disappear"] != null)
				{
					Color color = Color.white;
					
					if(spriteAnimation.isPlaying)
					{
						// Fades from finalAlpha to 0 as the disappear clip plays, then holds the
						// clip's last frame and returns to Idle.
						color.a = Mathf.Lerp(finalAlpha, 0.0f, spriteAnimation["disappear"].normalizedTime);
						spriteRenderer.material.SetColor("_Color", color);
					}
					else
					{
						color.a = 0.0f;
						spriteRenderer.material.SetColor("_Color", color);
						
						spriteAnimation.gameObject.SampleAnimation(spriteAnimation["disappear"].clip, spriteAnimation["disappear"].length);
						currentState = State.Idle;
					}
				}
				else 
				{
					Color color = Color.white;
					
					// The zero check avoids dividing by zero; a zero fadeOutDuration hides the
					// sprite at once.
					if(currentFadingTime < fadeOutDuration && fadeOutDuration != 0)
					{
						color.a = Mathf.Lerp(finalAlpha, 0.0f, currentFadingTime/fadeOutDuration);
						
						spriteRenderer.material.SetColor("_Color", color);
						
						currentFadingTime += Time.deltaTime;
					}
					else
					{
						color.a = 0.0f;
						spriteRenderer.material.SetColor("_Color", color);
						
						currentState = State.Idle;
					}
				}
			}
			break;
		}
	}
}
