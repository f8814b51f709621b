/*
 * A collectible that, when the Player-tagged collider enters its trigger, adds an item to
 * PlayerStatus, plays its own audio if the FX preference is 1, and hides itself; Reset puts it
 * back at its start position and shows it again.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ItemCapture : MonoBehaviour
{
	#region Private variables
	
	private Vector3 mInitialPosition;
	
	private Renderer mRenderer;
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{	
		mInitialPosition = transform.position;
		
		mRenderer = renderer;
		if (mRenderer == null) {
			mRenderer = gameObject.GetComponentInChildren<Renderer>();
		}
	}
	
	// Item taken
	public void OnTriggerEnter(Collider collider)
	{
		// The renderer's enabled flag records whether the item is still available, so a hidden
		// item cannot be collected again until Reset runs.
		if (collider.CompareTag("Player") && mRenderer.enabled) {
			PlayerStatus.Instance.AddItem();
			
			if (PlayerPrefs.GetInt("FX") == 1) {
				audio.Play();
			}
			
			mRenderer.enabled = false;
		}
	}
	
	#endregion
	
	#region Public methods
	
	public void Reset()
	{
		transform.position = mInitialPosition;
		
		mRenderer.enabled = true;
	}
	
	#endregion
	
	#region Private methods
	
	void Update()
	{
	}
	
	#endregion
}
