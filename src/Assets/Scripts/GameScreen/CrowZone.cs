/*
 * Plays a crow's "flyAway" animation when a collider tagged Player enters or stays in this
 * trigger, and isInZone keeps it from restarting after that.
 */
using UnityEngine;

public class CrowZone : MonoBehaviour {

	private bool isInZone;

	// Use this for initialization
	void Start () {

		isInZone = false;
	}
	
	private void EnterZone () {

		animation.Play("flyAway");
		isInZone = true;
	}

	private void ExitZone () {

		animation.Play("stand");
		isInZone = false;
	}

	public void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player") && !isInZone)
		{
			EnterZone();
		}
	}

	public void OnTriggerStay (Collider collider)
	{
		if (collider.CompareTag("Player") && !isInZone)
		{
			EnterZone ();
		}
	}
}
