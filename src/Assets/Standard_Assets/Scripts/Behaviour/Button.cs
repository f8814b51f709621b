/*
 * Drives a button through Idle, Appear, Active, Pressed and Disappear, playing "appear", "press"
 * and "disappear" clips and optional sounds. Appear and AppearAfterDelay act only from Idle, while
 * Disappear acts from any state. Update first counts the delay, then starts the clip, and when the
 * clip ends snaps the pose to its last frame. The object moves to the "Active" layer only when an
 * appear completes, and goes back to "Inactive" on every appear or disappear call.
 */
using UnityEngine;

public class Button : MonoBehaviour 
{
	private enum State
	{
		Idle,
		Appear,
		Active,
		Pressed,
		Disappear
	}
		
	public	Animation	buttonAnimation;
	public	AudioClip	appearSound;
	public	AudioClip	pressSound;
	public	AudioClip	disappearSound;
	public 	AudioSource	audioSource;
	public  string  buttonTag;
	
	private State		currentState;
	private float		delay;
	private float		currentTime;
	
	public	bool		IsActive
	{
		get
		{
			return currentState == State.Active;
		}
	}

	public	bool		IsVisible
	{
		get
		{
			return currentState == State.Active 
				|| currentState == State.Pressed;
		}
	}
	
	public	bool		IsInactive
	{
		get
		{
			return currentState == State.Idle;
		}
	}
	
	public	Renderer	buttonRenderer;
		
	public  Renderer	buttonRendererIcon;

	void Awake()
	{
		if(buttonTag == null)
		{
			Debug.LogError("Button : no button tag was set");
		}

		// No animation was set in inspector
		if(buttonAnimation == null)
		{
			// Seek animation in 
			//  ->  current object
			buttonAnimation = GetComponentInChildren<Animation>();
			if(buttonAnimation == null)
			{
				// Seek animation in parents
				Transform currentTranform = transform.parent;
				// Walks up the parents until one has an Animation or the root is passed.
				do
				{
					if(currentTranform != null && currentTranform.animation != null)
					{
						buttonAnimation = currentTranform.animation;
						break;
					}
					
					if(currentTranform == null)
					{
						break;
					}
							
					currentTranform = currentTranform.parent;
					
				}while(currentTranform != null);
			}
		}
		
		if(buttonAnimation == null)
		{
			Debug.Log("Button : no animation found on \"" + buttonTag + "\"");
		}
		else if(buttonAnimation["appear"] == null || buttonAnimation["disappear"] == null)
		{
			Debug.LogError("Button : missing animation appear or disappear on \"" + buttonTag + "\"");
			// Pauses play in the editor so the missing clip is noticed at once.
			Debug.Break();
		}
		

		
		if(buttonRenderer == null)
		{
			Debug.LogError("Button : no renderer was set on \"" + buttonTag + "\"");
		}
				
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
	void Start ()
	{
		if(buttonAnimation != null)
		{
			// Sampling "appear" at time 0 puts the hidden button in its pre-appear pose.
			buttonAnimation.gameObject.SampleAnimation(buttonAnimation["appear"].clip, 0);
		}
		
		buttonRenderer.enabled 	= false;
		if(buttonRendererIcon != null)
		{
			buttonRendererIcon.enabled = false;
		}
		currentState 			= State.Idle;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	public void Appear()
	{
		// delay is cleared before the state check, so a call made outside Idle still cuts short
		// any delay a pending Disappear is counting.
		delay = 0;
		
	    if(currentState != State.Idle)
		{
			return;
		}
		
		currentState 	= State.Appear;
		currentTime		= 0;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	public void AppearAfterDelay(float delay)
	{
		this.delay = delay;
		
	    if(currentState != State.Idle)
		{
			return;
		}
		
		currentState 	= State.Appear;
		currentTime		= 0;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	public void Press()
	{
		// on joue le son
		if(audioSource != null && pressSound != null)
		{
			// The press sound plays before the state check, so it is heard even when the press is
			// ignored.
			if(PlayerPrefs.GetInt("FX")==1)
			audioSource.PlayOneShot(pressSound);
		}
		
		if(currentState != State.Active)
		{
			return;
		}
		
		currentState = State.Pressed;
		
		if(buttonAnimation != null && buttonAnimation["press"] != null)
		{
			buttonAnimation.Play("press");
		}
	}
	
	public void Disappear()
	{
		delay = 0;
		// With no state check, this also interrupts an appear in progress, and an Idle button
		// replays the disappear clip before returning to Idle.
		currentState 	= State.Disappear;
		currentTime		= 0;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	public void DisappearAfterDelay(float delay)
	{
		this.delay = delay;
		currentState 	= State.Disappear;
		currentTime		= 0;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	// Update is called once per frame
	void Update ()
	{		
		switch(currentState)
		{
			case State.Appear:
			{
				// currentTime also marks the phase: 0 or more means the delay is still counting,
				// and -1 means the clip has started and Update is waiting for it to end.
				if(currentTime >= 0)
				{
					if(currentTime < delay)
					{
						currentTime += Time.deltaTime;
					}
					else
					{
						currentTime = -1;
						
						buttonRenderer.enabled 	= true;
						
						if(buttonRendererIcon != null)
						{
						    buttonRendererIcon.enabled	= true;
						}
						
						if(buttonAnimation != null)
						{
							buttonAnimation.Play("appear");
						}
							
						if(audioSource != null && appearSound != null)
						{
							if(PlayerPrefs.GetInt("FX")==1)
							audioSource.PlayOneShot(appearSound);
						}
					}
				}
				else if(buttonAnimation == null || buttonAnimation.isPlaying == false)
				{
					// Example: after AppearAfterDelay(0.5), about 0.5 s is counted, "appear"
					// plays, and when it stops the pose is snapped to its end and the button turns
					// Active. With no animation the button becomes Active on the following frame.
					if(buttonAnimation != null)
					{
						buttonAnimation.gameObject.SampleAnimation(buttonAnimation["appear"].clip, 
							buttonAnimation["appear"].length);
					}
					
					currentState 	= State.Active;
					gameObject.layer = LayerMask.NameToLayer("Active");
				}
			}	
			break;
		
			case State.Pressed:
			{
				if(buttonAnimation == null || buttonAnimation.isPlaying == false)
				{
					if(buttonAnimation != null)
					{
						// After "press" ends, the pose returns to the end of "appear", which is
						// the resting pose of a visible button.
						buttonAnimation.gameObject.SampleAnimation(buttonAnimation["appear"].clip, 
							buttonAnimation["appear"].length);
					}
					
					currentState 	= State.Active;
				}
			}
			break;
			
			case State.Disappear:
			{
				if(currentTime >= 0)
				{
					// The delay also waits out any clip still playing, such as an unfinished
					// "appear" or "press", before "disappear" starts.
					if(currentTime < delay || (buttonAnimation != null && buttonAnimation.isPlaying == true))
					{
						currentTime += Time.deltaTime;
					}
					else
					{
						currentTime = -1;
						
						if(buttonAnimation != null)
						{
							buttonAnimation.Play("disappear");
						}
				
						if(audioSource != null && disappearSound != null)
						{
							if(PlayerPrefs.GetInt("FX")==1)
							audioSource.PlayOneShot(disappearSound);
						}
					}
				}
				else if(buttonAnimation == null || buttonAnimation.isPlaying == false)
				{
					buttonRenderer.enabled = false;
					
				  if(buttonRendererIcon != null)
					{
					    buttonRendererIcon.enabled = false;
					}
					
					if(buttonAnimation != null)
					{
						// Leaving the pose at the last frame of "disappear" keeps the hidden look
						// until the next appear plays.
						buttonAnimation.gameObject.SampleAnimation(buttonAnimation["disappear"].clip, 
							buttonAnimation["disappear"].length);
					}
					currentState = State.Idle;
				}
			}
			break;
		}
	}
}
