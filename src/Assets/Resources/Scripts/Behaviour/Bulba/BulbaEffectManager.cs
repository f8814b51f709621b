/*
 * Plays one of three effect clips ("dust", "superjump" or "mort") 0.25 above the player's
 * position. It shows the renderer while the clip runs and hides it once Update sees the clip stop.
 * mCurrentAnimation holds the index of the running clip, or -1 when none is running, and IsActive
 * reports the renderer's enabled state. Instance searches the scene if no Awake has set it yet.
 */
using UnityEngine;

public class BulbaEffectManager : MonoBehaviour 
{
	private AnimationState[]	mAnimationList;
	private	Animation			mAnimation;
	private int					mCurrentAnimation;
	private	Renderer			mRenderer;
	
	private static BulbaEffectManager mInstance;
	
	public static BulbaEffectManager Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(BulbaEffectManager)) as BulbaEffectManager;
			}
			
			return mInstance;
		}
	}
	
	public bool	IsActive
	{
		get
		{
			return mRenderer.enabled;
		}
	}
	
	void Awake ()
	{
		mInstance 					= this;
		// The Play methods and Update index this array by fixed slots: 0 for jump dust, 1 for the
		// super jump and 2 for death.
		mAnimationList 				= new AnimationState[3];
		mAnimation 					= animation;
		if(mAnimation == null)
		{
			mAnimation				= GetComponentInChildren<Animation>();
		}
		mAnimationList[0] 			= mAnimation["dust"]; //NAME OF THE ANIM1
		mAnimationList[1] 			= mAnimation["superjump"]; //NAME OF THE ANIM2
		mAnimationList[2]			= mAnimation["mort"]; //NAME OF THE ANIM3
		mCurrentAnimation 			= -1;
		mRenderer					= renderer;
		if(mRenderer == null)
		{
			mRenderer				= GetComponentInChildren<Renderer>();
		}
		mRenderer.enabled			= false;
	}
	
	public void PlayJump()
	{
		Vector3 localPosition		= PlayerStatus.Instance.transform.position;
		localPosition.y				+= 0.25f;
		transform.position			= localPosition;
		mRenderer.enabled			= true;
		// Calling another Play method while a clip runs overwrites this index, so Update only
		// watches the newest clip.
		mCurrentAnimation			= 0;
		mAnimation.Play(mAnimationList[0].name);
	}
	
	public void PlaySuperJump()
	{
		Vector3 localPosition		= PlayerStatus.Instance.transform.position;
		localPosition.y				+= 0.25f;
		transform.position			= localPosition;
		mRenderer.enabled			= true;
		mCurrentAnimation			= 1;
		mAnimation.Play(mAnimationList[1].name);
	}
	
	public void PlayDeath()
	{
		Vector3 localPosition		= PlayerStatus.Instance.transform.position;
		localPosition.y				+= 0.25f;
		transform.position			= localPosition;
		mRenderer.enabled			= true;
		mCurrentAnimation			= 2;
		mAnimation.Play(mAnimationList[2].name);
	}
		
	void Update () 
	{
		if(LevelStatus.Instance.IsWaiting == true)
		{
			return;
		}
		
		if(mCurrentAnimation != -1)
		{
			if(!mAnimation.IsPlaying(mAnimationList[mCurrentAnimation].name))
			{
				mRenderer.enabled = false;
				mCurrentAnimation = -1;
			}
		}
	}
}
