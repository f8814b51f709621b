/*
 * Fades a renderer in, holds it, fades it out and can repeat, while scrolling its main texture
 * vertically on a loop. Play arms the cycle. Update does nothing while LevelStatus reports
 * waiting; otherwise it drives one timer, mCurrentTime, through WAITING_TO_START, STARTING,
 * LIVING, DYING and ISDEAD. At each phase change it subtracts that phase's length, so leftover
 * time carries into the next phase.
 */
using UnityEngine;

public class TimeFading : MonoBehaviour
{
	enum STATE
	{
		WAITING_TO_START,
		STARTING,
		LIVING,
		DYING,
		ISDEAD
	}
	
	public float startingTime = 1;
	public float startingDelay = 1;
	public float lifeTime = 2;
	public float endingDelay = 1;
	public float animationLength = 1;
	public bool changeWay;

	public bool isLooping;

	private Renderer mRenderer;
	private float mCurrentTime;
	private int mState;
	/// <summary>
	/// Each Awake overwrites it, so Instance is the last TimeFading to wake.
	/// </summary>
	private static TimeFading mInstance;
	protected bool mIsActive;
	private float mTranslateTime;

	public static TimeFading Instance { get { return mInstance; } }
	public bool IsActive { get { return mIsActive; } }

	void Awake()
	{
		if( renderer != null)
		{
			mRenderer = renderer;
		}
		else
		{
			mRenderer = GetComponentInChildren<Renderer>();
		}
		
		if(mRenderer == null)
		{
			Debug.Log( "speed : Renderer missing" );
		}
		mInstance = this;
		mRenderer.enabled = false;
		mIsActive = false;

	}

	public void Play()
	{
		Debug.Log("Je doit jouer");

		mRenderer.enabled = false;
		mIsActive = true;
		mCurrentTime = 0;
		mTranslateTime = 0;
		mState = (int)STATE.WAITING_TO_START;
	}
	
	void Update() {

		if (LevelStatus.Instance.IsWaiting)
			return;

		if (mIsActive) {
			if (changeWay) {
				// mTranslateTime / animationLength runs from 0 to 1. With changeWay the offset
				// runs from 1 to 0; for example, 0.25 s into a 1 s loop gives an offset of 0.75.
				mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0, Mathf.Lerp(1,0, mTranslateTime / animationLength)));

			}
			else {
				mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0, Mathf.Lerp(0,1, mTranslateTime / animationLength)));
			}

			mTranslateTime += Time.deltaTime;
			
			// Wrapping by subtraction keeps the overshoot, so the scroll does not jump by a frame.
			if (mTranslateTime >= animationLength)
				mTranslateTime -= animationLength;

			switch (mState) {
			case (int)STATE.WAITING_TO_START: {
				
				if (mCurrentTime >= startingTime) {
					// Example: with startingTime 1 and mCurrentTime 1.02, the fade-in starts 0.02
					// s in.
					mCurrentTime -= startingTime;
					mState = (int)STATE.STARTING;
					mRenderer.enabled = true;
					Color locClearColor = Color.white;
					locClearColor.a = 0;
					// Alpha is set to 0 in the same frame the renderer is enabled, so it appears
					// fully transparent.
					mRenderer.material.SetColor("_Color", locClearColor);
					
				}
				break;
			}
				
			case (int)STATE.STARTING: {
				
				Color locClearColor = Color.white;
				
				if (mCurrentTime < startingDelay) {
					float locRatio = Mathf.Lerp(0, 1, mCurrentTime / startingDelay);
					locClearColor.a = locRatio;
				}
				else {
					mCurrentTime -= startingDelay;
					locClearColor.a = 1;
					mState = (int)STATE.LIVING;
				}
				
				mRenderer.material.SetColor("_Color", locClearColor);
				break;
			}
				
			case (int)STATE.LIVING: {
				if (mCurrentTime >= lifeTime) {
					
					mCurrentTime -= lifeTime;
					mState = (int)STATE.DYING;
				}
				break;
			}
				
			case (int)STATE.DYING: {
				
				Color locClearColor = Color.white;
				
				if (mCurrentTime < endingDelay) {
					float locRatio = Mathf.Lerp(1, 0, mCurrentTime / endingDelay);
					locClearColor.a = locRatio;
				}
				else {
					mCurrentTime -= endingDelay;
					locClearColor.a = 0;
					mState = (int)STATE.ISDEAD;
				}
				
				mRenderer.material.SetColor("_Color", locClearColor);
				break;
			}
				
			case (int)STATE.ISDEAD: {
				// When looping, the cycle restarts without resetting mCurrentTime, so the start
				// wait also begins from the leftover time.
				if (isLooping) {
					mState = (int)STATE.WAITING_TO_START;
				}
				else {
					mIsActive = false;
				}
				mRenderer.enabled = false;
				break;
			}
				
			}
			mCurrentTime += Time.deltaTime;
        }
	}
}
