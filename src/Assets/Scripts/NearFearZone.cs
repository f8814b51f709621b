using UnityEngine;

public class NearFearZone : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
	}
	
    public void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player")) {
            CrowManager.Instance.EnterNearZone();
        }
    }

    /// <summary>
    /// Calls EnterNearZone on every physics step while the player stays inside, not only on entry.
    /// </summary>
    public void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            CrowManager.Instance.EnterNearZone();
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
