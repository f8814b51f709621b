/*
 * Tracks whether the level is paused, ended or waiting, and rebuilds the level after the player
 * dies. Awake makes the first LevelStatus the shared instance, starts it paused, stores a
 * previous-scene index and counts tagged items. Update calls Reset once the player is dead and
 * neither the water-fall nor the Bulba effect is active. Reset restores respawn triggers and
 * moving platforms, and restores items too when resetItemAfterDeath is set, then leaves the level
 * paused until Resume. PauseGame toggles a waiting flag that makes Update skip all checks.
 */
using UnityEngine;

// Require sound at start
[RequireComponent(typeof(AudioSource))]
public class LevelStatus : MonoBehaviour {
	private static LevelStatus mInstance = null;
	private bool mIsPaused;
	private bool mIsEnded;
	private bool mIsWaiting;
	public int jumpCount {get; set;}
	public bool resetItemAfterDeath;
	
	public int maxItemCount { get; protected set; }
	
	// Access to the level's status
	public static LevelStatus Instance {
		get {
			return mInstance;
		}
	}
	
	public bool IsPaused {
		get {
			return mIsPaused;
		}
	}
	
	public bool IsWaiting {
		get {
			return mIsWaiting;
		}
	}
	
	public bool IsFinished {
		get {
			return mIsEnded;
		}
	}

	public AudioClip audioStart;
	
	void Awake() {
		// Only the first instance to wake sets these flags and becomes Instance; a later one still
		// stores LastLevel and counts items.
		if (mInstance == null){
			mInstance = this;
			mIsPaused = true;
			mIsEnded = false;
			mIsWaiting = false;
		}
		// Stores the loaded scene index minus one: scene 3 stores 2.
		PlayerPrefs.SetInt ("LastLevel", Application.loadedLevel - 1);
		GameObject[] itemList = GameObject.FindGameObjectsWithTag("Item");
		// Counted once at wake, from active objects tagged Item only.
		maxItemCount = itemList.Length;
		jumpCount = 0;
		dataSended = false;
	}
	
	
	public void Reset() {
		PlayerStatus.Instance.Reset();
		
		GameObject[] respawnTriggerList = GameObject.FindGameObjectsWithTag("Respawn");
		foreach (GameObject respawnTrigger in respawnTriggerList) {
			PlayAndHide script = respawnTrigger.GetComponent<PlayAndHide>();
			if (script != null) {
				script.Reset();
			} else {
				Debug.Log ("PlayerStatus : ERROR, Respawn Object without PlayAndHide script found.");
			}
		}
		GameObject[] mobilePlateformList = GameObject.FindGameObjectsWithTag("MobilePlatform");
		foreach (GameObject mobilePlateform in mobilePlateformList) {
			PlateformMovement script = mobilePlateform.GetComponent<PlateformMovement>();
			if (script != null) {
				script.Reset();
			} else {
				Debug.Log ("PlayerStatus : ERROR, Mobile Plateform Object without PlateformMovement script found.");
			}
		}
		
		// Without this flag, collected items and the item count survive a death.
		if (resetItemAfterDeath) {
			PlayerStatus.Instance.ResetItemCount();
			GameObject[] itemList = GameObject.FindGameObjectsWithTag("Item");
			foreach (GameObject item in itemList) {
				ItemCapture script = item.GetComponent<ItemCapture>();
				if (script != null) {
					script.Reset();
				} else {
					Debug.Log ("PlayerStatus : ERROR, Item Object without ItemCapture script found.");
				}
			}
		}
		
		if (CrowManager.Instance != null){
			CrowManager.Instance.Reset();
		}
		
		// The level stays paused after a reset until Resume is called again.
		mIsPaused = true;
		mIsEnded = false;
		jumpCount = 0;
	}

	public void Resume() {
		mIsPaused = false;
		PlayerStatus.Instance.Resume();
		audio.clip = audioStart;

		// The start sound plays only when FX is exactly 1; a missing key reads as 0, so it stays
		// silent.
		if (PlayerPrefs.GetInt ("FX") == 1) {
			audio.Play ();
		}
	}

	public void EndGame() {
		mIsPaused = true;
		mIsEnded = true;
	}

	public void PauseGame() {
		// A second call ends waiting and clears dataSended.
		mIsWaiting = !mIsWaiting;
		
		if (mIsWaiting == false) {
			dataSended = false;
		}
		
		PlayerStatus.Instance.Pause();
	}
	
	private bool dataSended;
	// Resets the level when the player is dead
	void Update () {
		if (IsWaiting) {
			// Also, pause
			return;
		}
		
		// The reset waits while either effect is active, and runs again on every frame these
		// conditions hold.
		if (PlayerStatus.Instance.State == PlayerState.DEAD &&
		    ! FallInWaterManager.Instance.IsActive &&
		    ! BulbaEffectManager.Instance.IsActive) {
			Reset();
		}
	}
}
