/*
 * Runs a timed fade on a renderer while scrolling its texture vertically. After Play it waits
 * hidden for startingTime, fades alpha in over startingDelay, holds for lifeTime, and fades out
 * over endingDelay. It then stops, or starts over when isLooping is set. The texture offset cycles
 * every animationLength seconds whatever the phase, and all timing pauses while the level is
 * waiting.
 */
using UnityEngine;

public class BlueFilter : MonoBehaviour 
{
	private static BlueFilter mInstance;
 	public static BlueFilter Instance
	{
		get
	 	{	
			return mInstance;
		}
	}
	
	private enum STATE
	{
		WAITING_TO_START=0,
		STARTING,
		LIVING,
		DYING,
		ISDEAD
	};
	
	public bool  isLooping 			= false;
	public float startingTime   	= 1.0f;
	public float startingDelay  	= 1.0f;
	public float lifeTime	     	= 2.0f;
	public float endingDelay	    = 1.0f;
	public bool  changeWay		= false;
	public float animationLength = 1.0f;
	protected bool mIsActive;
	public bool IsActive
	{ 
		get
		{	
			return mIsActive;
		}
	}
	private Renderer mRenderer;
	private float    mCurrentTime;
	private int		 mState;
	
	private float	 mTranslateTime;
	

	/// <summary>
	/// Play only resets the timers and state; the renderer stays hidden until Update leaves
	/// WAITING_TO_START.
	/// </summary>
	public void Play()
	{
		mRenderer.enabled    	= false;
		mIsActive 				= true;
		mCurrentTime          	= 0.0f;
		mTranslateTime 			= 0.0f;
		mState                	= (int)STATE.WAITING_TO_START;
	}
	
	
	void Awake () 
	{
		if(renderer!=null)
	 	{
			mRenderer		   	= renderer;
		}
		else
		{
		  mRenderer		   		= GetComponentInChildren<Renderer>();
		}
		
		if(mRenderer == null)  { Debug.Log("speed : Renderer missing"); }
				
		mInstance 				= this;
		mRenderer.enabled 		= false;
		mIsActive 				= false;
	}
	
	void Update() 
	{
		if(LevelStatus.Instance.IsWaiting==true){return;}
		
		if(mIsActive==true)
		{
			// changeWay reverses the scroll so the offset runs from 1 down to 0 instead of 0 up to
			// 1 in each cycle.
			if(changeWay)
			mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f, Mathf.Lerp(1.0f,0.0f, mTranslateTime/animationLength)));
			else
			mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f, Mathf.Lerp(0.0f,1.0f, mTranslateTime/animationLength)));
			
			mTranslateTime+=Time.deltaTime;
			// Wrapping by subtraction keeps the leftover time: with animationLength 1, a value of
			// 1.03 starts the next cycle at 0.03.
			if(mTranslateTime>=animationLength)
				mTranslateTime-=animationLength;
			
			switch(mState)
			{
				case (int)STATE.WAITING_TO_START:
				{
					if(mCurrentTime>=startingTime)
					{
						// Subtracting instead of zeroing carries a frame's overshoot into the next
						// phase, so phase lengths stay accurate with uneven frame times.
						mCurrentTime          -= startingTime;
						mState                 = (int)STATE.STARTING;
						mRenderer.enabled      = true;
						// Alpha starts at 0 so the newly enabled renderer does not flash at full
						// opacity before STARTING fades it in.
						Color localColor       = Color.white;localColor.a=0.0f;
				  	  	mRenderer.material.SetColor("_Color",localColor);
					}
					break;
				}
				
				case (int)STATE.STARTING:
				{
					Color localColor= Color.white;
					if(mCurrentTime<startingDelay)
					{
						// Example: with startingDelay 1 and mCurrentTime 0.25, alpha is 0.25.
						float current = Mathf.Lerp(0.0f,1.0f,mCurrentTime/startingDelay);
						localColor.a=current;
					}
					else
					{
						mCurrentTime          -= startingDelay;
						localColor.a=1.0f;
						mState                 = (int)STATE.LIVING;
					}
					 mRenderer.material.SetColor("_Color",localColor);
					break;
				}
				
				case (int)STATE.LIVING:
				{
					if(mCurrentTime>=lifeTime)
					{
						mCurrentTime          -= lifeTime;
						mState                 = (int)STATE.DYING;
					}
					break;
				}
			
				
				case (int)STATE.DYING:
				{
					Color localColor= Color.white;
					if(mCurrentTime<endingDelay)
					{
						float current = Mathf.Lerp(1.0f,0.0f,mCurrentTime/endingDelay);
						localColor.a=current;
					}
					else
					{
						mCurrentTime          -= endingDelay;
						localColor.a=0.0f;
						mState                 = (int)STATE.ISDEAD;
					}
					 mRenderer.material.SetColor("_Color",localColor);
					break;
				}
				
				case (int)STATE.ISDEAD:
				{
					// When looping, the cycle restarts with mCurrentTime keeping its leftover, and
					// the hidden wait of startingTime is repeated.
					if(isLooping==true)
					mState = (int)STATE.WAITING_TO_START;
					else
					mIsActive = false;
					
					mRenderer.enabled = false;
					break;
				}
			}
			
			mCurrentTime += Time.deltaTime;
		}
	}
	
}
