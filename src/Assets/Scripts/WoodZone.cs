/*
 * Marks the player's ground as wood while a collider tagged "Player" is inside this trigger, and
 * resets it to normal when that collider leaves.
 */
using UnityEngine;

public class WoodZone : MonoBehaviour {
	public void OnTriggerEnter(Collider collider) {
		if( collider.CompareTag( "Player" ))
		{
			PlayerStatus.Instance.mGroundType = ( int ) GROUND_TYPE.WOOD;
		}
	}
	
	public void OnTriggerExit(Collider collider) {
		if( collider.CompareTag( "Player" ))
		{
			PlayerStatus.Instance.mGroundType = ( int ) GROUND_TYPE.NORMAL;
		}
	}
}
