/*
 * Shows a one-shot effect using the begin and end clips of an Animation, placed at the player's
 * position, or at the CameraFollower's position when there is no player. PlayStart and PlayEnd
 * move the object, show its renderer and play a clip. Update hides the renderer again once that
 * clip has stopped.
 */
using UnityEngine;

public class JumpEffectManager : MonoBehaviour
{	
	#region Private variables
	
	private AnimationState[] mAnimationList;
	private Animation mAnimation;
	private int mCurrentAnimation;
	
	private Renderer mRenderer;
	
	private static JumpEffectManager mInstance;
	
	#endregion
	
	#region Public properties
	
	/// <summary>
	/// Falls back to a scene search when called before Awake has stored the instance.
	/// </summary>
	public static JumpEffectManager Instance
	{
		get
		{
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(JumpEffectManager)) as JumpEffectManager;
			}
			
			return mInstance;
		}
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{
		mInstance = this;
		
		mAnimationList = new AnimationState[2];
		
		mAnimation = animation;
		if (mAnimation == null)	{
			mAnimation = GetComponentInChildren<Animation>();
		}
		
		mAnimationList[0] = mAnimation["begin"];
		mAnimationList[1] = mAnimation["end"];
		
		// -1 means no clip is tracked, so Update leaves the renderer alone until PlayStart or
		// PlayEnd sets an index.
		mCurrentAnimation = -1;
		
		mRenderer = renderer;
		if (mRenderer == null) {
			mRenderer = GetComponentInChildren<Renderer>();
		}
		mRenderer.enabled = false;
	}
	
	#endregion
	
	#region Public methods
	
	public void PlayStart()
	{
		if (PlayerStatus.Instance != null) {
			transform.position = PlayerStatus.Instance.transform.position;
		} else {
			transform.position = CameraFollower.Instance.transform.position;
		}
		
		mRenderer.enabled = true;
		
		mCurrentAnimation = 0;
		mAnimation.Play(mAnimationList[0].name);
	}
	
	public void PlayEnd()
	{
		if (PlayerStatus.Instance != null) {
			transform.position = PlayerStatus.Instance.transform.position;
		} else {
			transform.position = CameraFollower.Instance.transform.position;
		}
		
		mRenderer.enabled = true;
		
		mCurrentAnimation = 1;
		mAnimation.Play(mAnimationList[1].name);
	}
	
	#endregion
	
	#region Private methods
	
	void Update()
	{
		if (mCurrentAnimation != -1 && !mAnimation.IsPlaying(mAnimationList[mCurrentAnimation].name)) {
			mRenderer.enabled = false;
			mCurrentAnimation = -1;
		}
	}
	
	#endregion
}
