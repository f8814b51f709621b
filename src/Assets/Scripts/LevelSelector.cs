/*
 * Runs the level-selection scene: it slices per-level signpost clips, places stars, a locker and a
 * tutorial arrow, positions the camera, and then waits for a level to be chosen. A state field
 * moves from Initialization, through TexturesLoading on screens 500 pixels wide or more, to
 * Active, and each step runs as a coroutine whose busy flag Update polls. Once Active, a pending
 * level loads only when the loading page and the camera report ready, or when forceStart is set.
 * LevelSelectorGui runs a parallel sequence, and whichever of the two becomes active second enters
 * the selector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSelector : MonoBehaviour
{
	public float MinimumX;
	public float MaximumX;
	
	#region Private variables
	
	public PancarteStatus[] pancartesList;
	
	public Transform starsPrefab;
	
	public Transform lockerPrefab;
	private GameObject locker;
	private Texture2D starsTexture;
	
	public Transform ArrowPrefab;
	private GameObject arrow;
	
	public Animation PancartesAnimation;
	public GameObject Pontlevis;
	
	private State currentState;
	private bool isInitializing;
	private bool isLoadingTexturesHD;
	private Vector3 startingPosition;
	/// <summary>
	/// Set after the plugin call in Update has been made, so that call happens at most once per
	/// scene.
	/// </summary>
	bool	register;
	private static LevelSelector instance;
	
	/// <summary>
	/// Records whether the Pontlevis close animation has played; while the first part is unlocked
	/// and this is false, Update plays it and widens MaximumX.
	/// </summary>
	bool	isUnlock;
	#endregion
	
	#region Public properties
	
	public static LevelSelector Instance
	{
		get { return instance; }
	}
	
	public bool IsReady
	{
		get { return currentState == State.Active; }
	}
	
	private enum State
	{
		Initialization = 0,
		TexturesLoading = 1, 
		Active = 2
	};
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{
		instance = this;
		
		if (PancartesAnimation == null) {
			Debug.LogError("LevelSelector : Pancartes animation not set");
		}
		
		// Slices the single base clip into 60 ten-frame clips named pancarte1 to pancarte60, so
		// pancarte3 covers frames 20 to 30; PressPancarte plays them by ID.
		for (int i = 0; i < 60; ++i) {
			PancartesAnimation.AddClip(PancartesAnimation.clip, "pancarte" + (i + 1), i * 10, (i + 1) * 10);
		}
		
		// Poses the signposts and the Pontlevis at the first frame of their clips before anything
		// plays.
		PancartesAnimation.gameObject.SampleAnimation(PancartesAnimation["pancarte1"].clip, 0);
		Pontlevis.SampleAnimation(Pontlevis.animation["close"].clip, 0);
		
		if (!SaveManager.Instance.IsFirstPartUnlocked)
			MaximumX = -198;
		
		// -1 means no level load is pending, so Update skips the load branch until LoadLevel sets
		// a level.
		needToLoadLevel = -1;
	}
	
	void Start()
	{
		currentState = State.Initialization;
		StartCoroutine(Initialize());
	}
	
	#endregion
	
	#region Private methods
	
	private IEnumerator Initialize()
    {
		isInitializing = true;
		
		yield return null;

		if (PlayerPrefs.GetInt("Level0Done") == 0) {
			Transform newObject = Instantiate(ArrowPrefab) as Transform;
			newObject.parent = transform;
			newObject.localPosition = new Vector3(-251, 3.15f,5.1f);
			
			arrow = newObject.gameObject;
		}
		
		if (Screen.width >= 500) {
			starsTexture = Resources.Load("LevelSelector/HD/stars") as Texture2D;
		}
		
		GameObject[] pancartesGamesObjectList = GameObject.FindGameObjectsWithTag("Pancarte");
		pancartesList = new PancarteStatus[pancartesGamesObjectList.Length];
		
		for (int i = 0; i < pancartesGamesObjectList.Length; ++i) 
		{
			pancartesGamesObjectList[i].layer = LayerMask.NameToLayer("Active");
			
			PancarteStatus currentPancarte = pancartesGamesObjectList[i].GetComponent<PancarteStatus>();
			if (currentPancarte != null) {
				// Signposts are stored by ID, so ID 1 goes into slot 0; objects without
				// PancarteStatus still get the Active layer but are otherwise skipped.
				pancartesList[currentPancarte.ID - 1] = currentPancarte;
			} else {
				continue;
			}
			
			// Puts the camera one unit left of the last played level's signpost, clamped to
			// MaximumX, and keeps CameraFollower in step.
			if (currentPancarte.ID == PlayerPrefs.GetInt("LastLevel")) {
				startingPosition = Camera.main.transform.position;
				startingPosition.x = currentPancarte.transform.position.x - 1;
				
				if (startingPosition.x > MaximumX)
					startingPosition.x = MaximumX;
				
				Camera.main.transform.position = startingPosition;
				CameraFollower.Instance.ForcePositionX(startingPosition.x);
			}
			
			if (!SaveManager.Instance.IsLastLevelUnlocked && currentPancarte.ID == 60)
			{
				Vector3 tempPosition = currentPancarte.transform.position;
				tempPosition.x += 0.8f;
				tempPosition.y += 0.7f;
				tempPosition.z -= 0.3f;
				Transform newObject = Instantiate(lockerPrefab, tempPosition, Quaternion.Euler(0, 180, 0)) as Transform;
				locker = newObject.gameObject;
			}
			
			// Level keys are zero-based while IDs start at 1, so signpost 5 reads Level4Done.
			int id = currentPancarte.ID - 1;
			if (PlayerPrefs.GetInt("Level" + id + "Done") > 0) {
				Vector3 tempStarsPosition = currentPancarte.transform.position;
				tempStarsPosition.x += 0.1f;
				tempStarsPosition.y += 1.3f;
				tempStarsPosition.z += 0.03f;
				Transform tempStars = Instantiate(starsPrefab, tempStarsPosition, Quaternion.Euler(-90, 180, 0)) as Transform;
				
				Renderer starsRenderer = tempStars.GetComponentInChildren<Renderer>();
				if (starsRenderer != null) {
					if (Screen.width >= 500) {
						starsRenderer.material.mainTexture = starsTexture;
					}
					// The stored value selects a band of the stars texture in quarters: a value of
					// 2 gives a vertical offset of 1 - 0.5 = 0.5.
					starsRenderer.material.mainTextureOffset = new Vector2(0, 1 - PlayerPrefs.GetInt("Level" + id + "Done") * 0.25f);
				} else {
					Debug.LogError("LevelSelector : No renderer found in stars prefab");
				}
			}
		}

		// When animateEnd is 1, LastLevel becomes 59 and the camera jumps to x = 231, which
		// overrides the position set in the loop above.
		if (PlayerPrefs.GetInt("animateEnd") == 1)	
			PlayerPrefs.SetInt("LastLevel", 59);
		
		if (PlayerPrefs.GetInt("animateEnd") == 1)
		{
			Vector3 tempPosition = Camera.main.transform.position;
			tempPosition.x = 231;
			Camera.main.transform.position = tempPosition;	
			CameraFollower.Instance.ForcePositionX(tempPosition.x);	
		}
		
		// Unused assets are unloaded before the busy flag is cleared, so Update moves on only
		// after this finishes.
		yield return Resources.UnloadUnusedAssets();
		
		isInitializing = false;
	}
	
	private IEnumerator LoadTexturesHD()
	{
		isLoadingTexturesHD = true;
		
		yield return null;

		if (locker != null) {
			Renderer renderer = locker.GetComponentInChildren<Renderer>();
			if (renderer != null) {
				renderer.material.mainTexture = Resources.Load("LevelSelector/HD/locker") as Texture2D;
			}
		}
		
		if (arrow != null) {
			Renderer renderer = arrow.GetComponentInChildren<Renderer>();
			if (renderer != null) {
				renderer.material.mainTexture = Resources.Load("LevelSelector/HD/arrow") as Texture2D;
			}
		}
		
		yield return Resources.UnloadUnusedAssets();
		
		isLoadingTexturesHD = false;
	}
	
	private void StartGame()
	{
		// With the first part unlocked, the Pontlevis is either animated closed when the plugin
		// reports unlocked, or posed at the end of its close clip; in the second case isUnlock
		// stays false, so the first Active Update still plays close and sets MaximumX to 241.
		if (SaveManager.Instance.IsFirstPartUnlocked)
		{		
			if (PluginManager.IsUnlocked)
			{
				Pontlevis.animation.Play("close");
				isUnlock = true;
			}
			else
			{
				Pontlevis.SampleAnimation(Pontlevis.animation["close"].clip, Pontlevis.animation["close"].clip.length);
				isUnlock = false;
			}
		}
		
		// Coming from the menu, the first of levels 1 to 5 whose previous level is not done loads
		// at once with forceStart set; for example, Level0Done = 1 and Level1Done = 0 loads level
		// 2. IsFromMenu is then cleared, so this happens once.
		if (PlayerPrefs.GetInt("IsFromMenu") == 1) {
			if (PlayerPrefs.GetInt("Level0Done") == 0) {
				forceStart = true;
				LoadLevel(1);
			}
			else if (PlayerPrefs.GetInt("Level1Done") == 0) {
				forceStart = true;
				LoadLevel(2);
			}
			else if (PlayerPrefs.GetInt("Level2Done") == 0) {
				forceStart = true;
				LoadLevel(3);
			}
			else if (PlayerPrefs.GetInt("Level3Done") == 0) {
				forceStart = true;
				LoadLevel(4);
			}
			else if (PlayerPrefs.GetInt("Level4Done") == 0) {
				forceStart = true;
				LoadLevel(5);
			}
			PlayerPrefs.SetInt("IsFromMenu", 0);
		}
		
		// The scene is entered here only if LevelSelectorGui is already active; otherwise its
		// StartActivity does the same later. The loading page stays up while a forced start is
		// loading a level.
		if (LevelSelectorGui.Instance.IsReady) {
			CameraFollower.Instance.EnterSelector();
			
			if (LoadingPage.Instance != null && !forceStart) {
				LoadingPage.Instance.Hide();
			}
		}	

		currentState = State.Active;
	}
	
	private bool forceStart = false;
	#endregion
	
	#region Public methods
	
	public bool ForceStart { get { return forceStart; } }
	
	public void PressPancarte(int pancarteID)
	{
		PancartesAnimation.Play("pancarte" + pancarteID);
	}
	
	private int needToLoadLevel;
	/// <summary>
	/// Only records the level and prepares the loading page and the camera; the scene change itself
	/// happens in Update once both are ready.
	/// </summary>
	public void LoadLevel(int levelID)
	{
		needToLoadLevel = levelID;
		if (LoadingPage.Instance != null)
			LoadingPage.Instance.CheckImage();
		CameraFollower.Instance.StartLevel();
	}
	
	#endregion
	
	#region MonoBehaviour Update method
	
	public void Update()
	{
        switch (currentState) 
		{
		case State.Initialization:
			if (!isInitializing) {
				if (Screen.width >= 500) {
					currentState = State.TexturesLoading;
					StartCoroutine(LoadTexturesHD());
				} else {
					StartGame();
				}
			}
			break;
			
		case State.TexturesLoading:
			if (!isLoadingTexturesHD) {
				StartGame();
			}
			break;
		case State.Active:
			if (SaveManager.Instance.IsFirstPartUnlocked && !isUnlock)
			{
				Pontlevis.animation.Play("close");
				isUnlock = true;
				MaximumX = 241;
			}
			if (!register)
			{
				if (PlayerPrefs.GetInt("Level1Played") + PlayerPrefs.GetInt("Level2Played") + PlayerPrefs.GetInt("Level3Played") == 3)
				{
					PluginManager.TapjoyEnablePaidAppWithActionID("YOUR_TAPJOY_ACTION_ID");
					register = true;
				}	
			}
			// A pending level waits for the loading page to be ready, when there is one, and for
			// the camera's readyToStart, unless forceStart skips the camera wait.
			if (needToLoadLevel >= 0)
			{
				if (LoadingPage.Instance != null) {
					if (LoadingPage.Instance.IsReady) {
						if (CameraFollower.Instance.readyToStart || forceStart) {
							LoadingPage.Instance.Show();
							// Level 0 maps to scene 0, and any other level n loads scene n + 1, so
							// level 3 loads scene 4.
							if (needToLoadLevel == 0)
								Application.LoadLevel(0);
							else
							{
								PlayerPrefs.SetInt("Level" + needToLoadLevel + "Played", 1);
								FlurryAndroid.logEvent ("StartLevel" + needToLoadLevel);
								Application.LoadLevel(needToLoadLevel + 1);
							}
						}
					}
				}
				else
				if (CameraFollower.Instance.readyToStart || forceStart) {
					if (needToLoadLevel == 0)
						Application.LoadLevel(0);
					else
					{
						FlurryAndroid.logEvent ("StartLevel" + needToLoadLevel);
						Application.LoadLevel(needToLoadLevel + 1);
					}
				}
			}
			break;
		}
    }
	#endregion
}
