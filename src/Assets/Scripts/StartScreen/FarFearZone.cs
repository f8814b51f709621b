using UnityEngine;

public class FarFearZone : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			CrowManager.Instance.EnterFarZone();
		}
	}
	
	/// <summary>
	/// Repeats from Stay do nothing, because EnterFarZone acts only while IDLE.
	/// </summary>
	public void OnTriggerStay(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			CrowManager.Instance.EnterFarZone();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
