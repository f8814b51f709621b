using UnityEngine;

public enum GROUND_TYPE
	{
		NORMAL,
		WOOD,
		WOOD_COLLAPSE
	}
/// <summary>
/// WAITING is the pause-menu state set by Pause(). PAUSED is a separate state that Resume() leaves.
/// </summary>
public enum PlayerState
{
	WAITING_START,
	NORMAL,
	PAUSED,
	IN_WATER,
	ENNEMI_HIT,
	DEAD,
	LEVEL_FINISHED,
	BLOWED,
	BLOWED_END,
	SPECIAL_JUMP,
	SPECIAL_JUMP_ANIMATION,
	SPECIAL_JUMP_END,
	BIG_JUMP,
	NEED_BIG_JUMP,
	WAITING
}

public class PlayerStatus : MonoBehaviour
{
	#region Private variables
	
	private static PlayerStatus mInstance;
	
	private PlayerState mState;
	private PlayerState mStateBeforePause;
	private Vector3 mStartPosition;
	private BlowZone mCurrentBlowZone;
	private int mItemCount;
	
	#endregion
	
	#region Public variables
	
	// GROUND_TYPE of the ground under Bulba, as int
	[HideInInspector]
	public int mGroundType;
	
	#endregion
	
	#region Public properties
	
	public static PlayerStatus Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	public PlayerState State
	{
		get
		{
			return mState;
		}
	}
	
	public BlowZone CurrentBlowZone
	{
		get
		{
			return mCurrentBlowZone;
		}
	}
	
	public int ItemCount
	{
		get
		{
			return mItemCount;
		}
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{
		mInstance = this;
		
		mStartPosition = transform.position;
		mState = PlayerState.WAITING_START;
		mStateBeforePause = PlayerState.WAITING_START;
		mGroundType = (int) GROUND_TYPE.NORMAL;
		mCurrentBlowZone = null;
		mItemCount = 0;
	}
	
	#endregion
	
	#region Public methods
	
	// Level start, after the ready message
	public void Resume()
	{
		if (mState == PlayerState.WAITING_START || mState == PlayerState.PAUSED)
		{
			mState = PlayerState.NORMAL;
		}
	}
	
	// Opens and closes the pause menu
	public void Pause()
	{
		// Pause toggles. The first call saves the current state and the second call restores it.
		if (mState == PlayerState.WAITING)
		{
			mState = mStateBeforePause;
		}
		else
		{
			mStateBeforePause = mState;
			mState = PlayerState.WAITING;
		}
	}
	
	public void AddItem()
	{
		// The count rises even when the state cannot change, e.g. after death.
		mItemCount++;
		
		if (mItemCount >= LevelStatus.Instance.maxItemCount && CanChangeState())
		{
			mState = PlayerState.LEVEL_FINISHED;
		}
	}
	
	public void ResetItemCount()
	{
		mItemCount = 0;
	}
	
	public void FallInWater()
	{
		if (CanChangeState())
		{
			mState = PlayerState.IN_WATER;
		}
	}
	
	public void EnnemiHit()
	{
		if (CanChangeState())
		{
			mState = PlayerState.ENNEMI_HIT;
		}
	}
	
	public void Kill()
	{
		// Kill is stricter than CanChangeState only for WAITING and LEVEL_FINISHED. It still
		// applies in water, after an enemy hit, or while paused.
		if (mState != PlayerState.WAITING && mState != PlayerState.LEVEL_FINISHED)
		{
			mState = PlayerState.DEAD;
		}
	}
	
	// Kills even once the level is finished (retry from the result screen)
	public void ForceKill()
	{
		mState = PlayerState.DEAD;
	}
	
	// Back to the start position, waiting for the start of the level
	public void Reset()
	{
		// The item count and the pre-pause state are not reset here; use ResetItemCount for the
		// count.
		transform.position = mStartPosition;
		mGroundType = (int) GROUND_TYPE.NORMAL;
		mCurrentBlowZone = null;
		
		mState = PlayerState.WAITING_START;
	}
	
	// Special jump zone : entered (called again while staying in it)
	public void Jump(Vector3 jumpFactor)
	{
		// While already in SPECIAL_JUMP, repeated calls do not reapply the jump factor.
		if (mState == PlayerState.NORMAL || mState == PlayerState.SPECIAL_JUMP_END)
		{
			mState = PlayerState.SPECIAL_JUMP;
			ControllerManager.Instance.SetJumpFactor(jumpFactor);
		}
	}
	
	// Special jump : take-off
	public void JumpAnimation()
	{
		if (mState == PlayerState.SPECIAL_JUMP || mState == PlayerState.SPECIAL_JUMP_ANIMATION)
		{
			mState = PlayerState.SPECIAL_JUMP_ANIMATION;
		}
	}
	
	// Special jump zone : left
	public void ExitJump()
	{
		if (mState == PlayerState.SPECIAL_JUMP || mState == PlayerState.SPECIAL_JUMP_ANIMATION)
		{
			mState = PlayerState.SPECIAL_JUMP_END;
		}
	}
	
	// Super jump : Jumper hit
	public void BigJump()
	{
		if (CanChangeState())
		{
			mState = PlayerState.NEED_BIG_JUMP;
		}
	}
	
	// Super jump : take-off
	public void MakeBigJump()
	{
		if (mState == PlayerState.NEED_BIG_JUMP)
		{
			mState = PlayerState.BIG_JUMP;
		}
	}
	
	public void Blow(Vector3 direction, float power, Vector3 offset, BlowZone zone)
	{
		if (CanChangeState())
		{
			mState = PlayerState.BLOWED;
			mCurrentBlowZone = zone;
			ControllerManager.Instance.AddBlowForce(direction, power, offset);
		}
	}
	
	// Wind : landing
	public void EndBlowEffect()
	{
		if (mState == PlayerState.BLOWED)
		{
			mState = PlayerState.BLOWED_END;
		}
	}
	
	// End of a jump or wind effect
	public void EndEffect()
	{
		// Any playable state returns to NORMAL, including one mid-jump or mid-blow.
		if (CanChangeState())
		{
			mState = PlayerState.NORMAL;
		}
	}
	
	#endregion
	
	#region Private methods
	
	// Only while playing : not before the start, nor while paused, nor once out of the game (water, enemy, death, end of level)
	private bool CanChangeState()
	{
		switch (mState)
		{
			case PlayerState.WAITING_START:
			case PlayerState.PAUSED:
			case PlayerState.WAITING:
			case PlayerState.IN_WATER:
			case PlayerState.ENNEMI_HIT:
			case PlayerState.DEAD:
			case PlayerState.LEVEL_FINISHED:
				return false;
			default:
				return true;
		}
	}

	#endregion
}
