/*
 * Runs a two-frame button that shows its pressed look by toggling the renderer's texture x offset
 * between 0 and 0.5. Activate shows it at the offset captured in Awake and moves it to the
 * "Active" layer. Press toggles the offset, and Update toggles it back once pressDelay has passed,
 * returning the button to Active. Inactivate hides it and puts it on the "Inactive" layer.
 */
using UnityEngine;

public class ButtonOffset : MonoBehaviour 
{
	private enum State
	{
		Idle,
		/// <summary>
		/// Idle is 0, Active is 2 and Pressed is therefore 3; the code only compares states and
		/// never uses the numbers.
		/// </summary>
		Active = 2,
		Pressed
	}
		
	public	AudioClip	pressSound;
	public 	AudioSource	audioSource;
	public  string  	buttonTag;
	public	float		pressDelay 	= 0.1f;
	
	private State		currentState;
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
	
	private	Vector2		startOffset;

	void Awake()
	{
		if(buttonTag == null)
		{
			Debug.LogError("Button : no button tag was set");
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
		
		buttonRenderer.enabled 	= false;
		
		// Activate restores this offset, so a button inactivated mid-press comes back showing its
		// normal frame.
		startOffset				= buttonRenderer.material.mainTextureOffset;
	}
	
	// Use this for initialization
	void Start ()
	{
		currentState 			= State.Idle;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	public void Activate()
	{
		buttonRenderer.enabled 					= true;
		buttonRenderer.material.mainTextureOffset = startOffset;
		currentState 							= State.Active;
		
		gameObject.layer = LayerMask.NameToLayer("Active");
	}
	
	public void Press()
	{
		// on joue le son
		if(audioSource != null && pressSound != null)
		{
			// The sound plays before the state check, so pressing a button that is not Active is
			// still heard.
			if(PlayerPrefs.GetInt("FX")==1)
			audioSource.PlayOneShot(pressSound);
		}
		
		if(currentState != State.Active)
		{
			return;
		}
		
		currentState = State.Pressed;
		currentTime	= 0;
		
		Vector2 newOffset = buttonRenderer.material.mainTextureOffset;
		// Example: an x offset of 0 becomes 0.5, and any positive x becomes 0; Update applies the
		// same toggle to undo it.
		if(newOffset.x > 0)
		{
			newOffset.x = 0;
		}
		else
		{
			newOffset.x = 0.5f;
		}
		buttonRenderer.material.mainTextureOffset = newOffset;
	}
	
	public void Inactivate()
	{
		buttonRenderer.enabled = false;
		currentState = State.Idle;
		
		gameObject.layer = LayerMask.NameToLayer("Inactive");
	}
	
	// Update is called once per frame
	void Update ()
	{		
		switch(currentState)
		{
			case State.Pressed:
			{

					// Time is counted from the first Update after Press, and the first frame past
					// pressDelay restores the offset.
					if(currentTime > pressDelay)
					{
						Vector2 newOffset = buttonRenderer.material.mainTextureOffset;
						if(newOffset.x > 0)
						{
							newOffset.x = 0;
						}
						else
						{
							newOffset.x = 0.5f;
						}
						buttonRenderer.material.mainTextureOffset = newOffset;
						currentState	 = State.Active;
						
						
					}
					else
					{
						currentTime += Time.deltaTime;
					}
			}
			break;
		}
	}
}
