/*
 * When a Player-tagged collider enters, this trigger marks the player as fallen in the water and
 * starts the splash effects. They get the negated vertical gravity speed and this zone's height.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour 
{
	void Awake ()
	{
	
	}
	
	void OnTriggerEnter (Collider currentCollider)
	{
		if(currentCollider.CompareTag("Player"))
		{
			PlayerStatus.Instance.FallInWater();
			FallInWaterManager.Instance.Play(currentCollider.gameObject.transform.position, -ControllerManager.Instance.GravitySpeed.y, this.transform.position.y);
			Ploufplus.Instance.Play(currentCollider.gameObject.transform.position, -ControllerManager.Instance.GravitySpeed.y, this.transform.position.y);
			Splash.Instance.Play();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{	
		
	}
}
