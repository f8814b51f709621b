using UnityEngine;

public class DisableAutoRotation : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	

}
