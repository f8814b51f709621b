/*
 * A trigger volume that calls PlayerStatus.Jump with this zone's jumpFactor when the Player-tagged
 * collider enters, and again on each physics step while it stays inside; it calls ExitJump when
 * that collider leaves.
 */
using UnityEngine;

public class JumpZone : MonoBehaviour
{
	#region Public variables	
	
	public Vector3 jumpFactor;
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Start()
	{
	}
	
	void OnTriggerEnter(Collider currentCollider)
    {
		if (currentCollider.CompareTag("Player")) {
			PlayerStatus.Instance.Jump(jumpFactor);
		}
    }
	
	void OnTriggerExit(Collider currentCollider)
    {
		if (currentCollider.CompareTag("Player")) {
			PlayerStatus.Instance.ExitJump();
		}
    }
	
	void OnTriggerStay(Collider currentCollider)
	{
		if (currentCollider.CompareTag("Player")) {
			PlayerStatus.Instance.Jump(jumpFactor);
		}
	}
	
	#endregion
}
