/*
 * Pushes the player out of a trigger zone. On entering or staying inside, an active zone calls
 * PlayerStatus.Blow with the reversed forward direction, its power and an offset from the player
 * to the box collider's centre. It skips the call only when the player is already being blown by
 * this same zone, so a different zone can still take over.
 */
using UnityEngine;

public class BlowZone : MonoBehaviour {
	
	private	Vector3		mBlowDirection;
	
	private	bool		mIsActive;
	public	bool		IsActive
	{
		get
		{
			return mIsActive;
		}
		set
		{
			mIsActive = value;
		}
	}
	
	[HideInInspector]
	public	float		mPower;
	
	// Use this for initialization
	void Awake () 
	{
		// The direction is read once in Awake as the opposite of forward, so rotating the object
		// afterwards does not change the push direction.
		mBlowDirection  = transform.forward;
		mBlowDirection *= -1.0f;
	}
	
	void OnTriggerEnter(Collider currentCollider)
	{
		if(currentCollider.CompareTag("Player"))
		{
			if(PlayerStatus.Instance.State 				!= PlayerState.BLOWED
				|| (PlayerStatus.Instance.State 		== PlayerState.BLOWED 
					&& PlayerStatus.Instance.CurrentBlowZone!= this))
			{
				if(IsActive == true)
				{
					Vector3 objectRotation			= transform.parent.rotation.eulerAngles;
					// The box centre is rotated by the parent's orientation turned half a turn
					// about y: a parent yaw of 90 becomes (90 + 180) % 360 = 270.
					objectRotation.y				= (objectRotation.y + 180) % 360;
					PlayerStatus.Instance.Blow(
						mBlowDirection,
					    mPower,
					    transform.position 
						+ (Quaternion.Euler(objectRotation) * ((BoxCollider) collider).center)
						- currentCollider.gameObject.transform.position,
						this);
				}
			}
		}
	}
	
	void OnTriggerStay(Collider currentCollider)
	{
		if(currentCollider.CompareTag("Player"))
		{
			if(PlayerStatus.Instance.State 				!= PlayerState.BLOWED
				|| (PlayerStatus.Instance.State 		== PlayerState.BLOWED 
					&& PlayerStatus.Instance.CurrentBlowZone!= this))
			{
				if(IsActive == true)
				{
					Vector3 objectRotation			= transform.parent.rotation.eulerAngles;
					objectRotation.y				= (objectRotation.y + 180) % 360;
					PlayerStatus.Instance.Blow(
						mBlowDirection,
					    mPower,
					    transform.position 
						+ (Quaternion.Euler(objectRotation) * ((BoxCollider) collider).center)
						- currentCollider.gameObject.transform.position,
						this);
				}
			}
		}
	}
}
