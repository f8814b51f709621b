/*
 * Builds the level selector's on-screen overlay as children of this camera: a message sprite, a
 * hint hand and three buttons. A state field moves through Initializing and LanguageSetting, then
 * LoadingTextureHD on screens 500 pixels wide or more, and finally Active; each step is a
 * coroutine whose busy flag Update polls. On becoming Active, the overlay appears and, if
 * LevelSelector is already active, the selector is entered. An idle timer then starts the hand's
 * hint after timeToWait seconds without input.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectorGui : MonoBehaviour
{
	public Transform MessagePrefab;
	private FadingSpriteInAndOut message;
	public Transform HandPrefab;
	private LevelSelectorHand hand;
	public Transform MenuNaviCancelPrefab;
	private Button menuNaviCancel;
	
	private bool isSettingLanguage;
	
	private static LevelSelectorGui instance;
	
	public float timeToWait = 3;
	private float waitingTime;
	
	private State currentState;
	private bool isInitializing;
	private bool isLoadingTexturesHD;
	public Transform MenuGetFullPrefab;
	private Button menuGetFull;
	public Transform MenuGetFreePrefab;
	private Button menuGetFree;
	
	#region Private enumerations
	
	private enum State
	{
		Initializing = 0,
		LanguageSetting = 1,
		LoadingTextureHD = 2,
		Active = 3
	};
	
	#endregion
	#region Public properties
	
	/// <summary>
	/// Logs an error when no instance has run Awake yet, but still returns null.
	/// </summary>
	public static LevelSelectorGui Instance
	{
		get {
			if (instance == null) {
				Debug.LogError("LevelSelectorGUI : No instance found");
			}
			
			return instance;
		}
	}
	
	public bool IsReady
	{
		get { return currentState == State.Active; }
	}
	
	#endregion
	
	#region Private methods
	
	private IEnumerator Initialize()
    {
		isInitializing = true;
		
		yield return null;
		
		Transform newObject = Instantiate(MessagePrefab) as Transform;
		message = newObject.GetComponent<FadingSpriteInAndOut>();
		message.clipping = false;
		
		newObject = Instantiate(HandPrefab) as Transform;
		hand = newObject.GetComponent<LevelSelectorHand>();
		
		newObject = Instantiate(MenuNaviCancelPrefab) as Transform;
		menuNaviCancel = newObject.GetComponent<Button>();
		
		newObject = Instantiate(MenuGetFullPrefab) as Transform;
		menuGetFull = newObject.GetComponent<Button>();
		
		newObject = Instantiate(MenuGetFreePrefab) as Transform;
		menuGetFree = newObject.GetComponent<Button>();
		
		message.transform.parent = transform;
		
		message.transform.localRotation = Quaternion.Euler(0, 180, 0);
		message.transform.localPosition = new Vector3(0, 1.1f,5);
		
		hand.transform.parent = transform;
		
		hand.transform.localRotation = Quaternion.Euler(0, 180, 0);
		hand.transform.localPosition = new Vector3(0, 1,5);
		
		menuNaviCancel.transform.parent = transform;
		
		menuNaviCancel.transform.localRotation = Quaternion.Euler(0, 180, 0);
		
		menuGetFull.transform.parent = transform;
		
		menuGetFull.transform.localRotation = Quaternion.Euler(0, 180, 0);
		menuGetFree.transform.parent = transform;
		
		menuGetFree.transform.localRotation = Quaternion.Euler(0, 180, 0);
		menuGetFull.transform.localPosition = new Vector3(0, -1.25f, 5.3f);
		menuGetFree.transform.localPosition = new Vector3(0, -1.25f, 5.3f);
		// Puts the cancel button at the screen's bottom-left corner, 6.3 units in front of the
		// camera, then shifts it 2.7 right and 1.9 up in local space.
		Vector3 menuNaviCancelPosition = camera.ScreenToWorldPoint(new Vector3(0, 0, 6.3f));
		menuNaviCancel.transform.position = menuNaviCancelPosition;
		menuNaviCancelPosition = menuNaviCancel.transform.localPosition;
		menuNaviCancelPosition.x += 2.7f;
		menuNaviCancelPosition.y += 1.9f;
		menuNaviCancel.transform.localPosition = menuNaviCancelPosition;
		
		menuNaviCancel.buttonTag = "NaviCancel";
		menuGetFull.buttonTag = "GetFull";
		menuGetFree.buttonTag = "GetFree";
		
		isInitializing = false;
	}
	
	private IEnumerator SetLanguage()
	{
		isSettingLanguage = true;
		
		yield return null;
		
		string currentLanguage = PlayerPrefs.GetString("Language");
		string resourcesPath;
		
		// Picks the text folder by language and screen width: language X on an 800-pixel-wide
		// screen reads Translation/XHD/hudmsg.
		if (Screen.width < 500) {
			resourcesPath = "Translation/" + currentLanguage + "/";
		} else {
			resourcesPath = "Translation/" + currentLanguage + "HD/";
		}
		
		message.spriteRenderer.material.mainTexture = Resources.Load(resourcesPath + "hudmsg") as Texture2D;
		
		yield return Resources.UnloadUnusedAssets();
		
		isSettingLanguage = false;
	}
	
	private IEnumerator LoadTexturesHD()
	{
		isLoadingTexturesHD = true;
		
		yield return null;
		
		menuNaviCancel.buttonRenderer.material.mainTexture = Resources.Load("Menu/HD/navi") as Texture2D;
		hand.handRenderer.material.mainTexture = Resources.Load("LevelSelector/HD/hand") as Texture2D;
		// One texture is loaded and shared by both purchase buttons, which also share one local
		// position.
		Texture2D newTexture = Resources.Load("Menu/HD/EN_buynow") as Texture2D;
		menuGetFull.buttonRenderer.material.mainTexture = newTexture;
		menuGetFree.buttonRenderer.material.mainTexture = newTexture;
		
		yield return Resources.UnloadUnusedAssets();
		
		isLoadingTexturesHD = false;
	}
	
	void StartActivity()
	{
		waitingTime = 0;
		
		currentState = State.Active;
		
		message.Appear();
		menuNaviCancel.Appear();
		menuGetFull.Appear();
		
		// The free button appears only while the plugin reports locked.
		if (!PluginManager.IsUnlocked) {
			menuGetFree.Appear();
		}
		
		// Mirrors the end of LevelSelector.StartGame, so whichever of the two becomes active last
		// enters the selector; the loading page stays up during a forced start.
		if (LevelSelector.Instance.IsReady) {
			CameraFollower.Instance.EnterSelector();
			if (LoadingPage.Instance != null && !LevelSelector.Instance.ForceStart) {
				LoadingPage.Instance.Hide();
			}
		}
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{					
		// Reparents the loading page under this camera, 5.66 units in front of it, so it follows
		// the view.
		if (LoadingPage.Instance != null) {
			LoadingPage.Instance.transform.parent = transform;
			LoadingPage.Instance.transform.localRotation = Quaternion.Euler(-90, 180, 0);
			LoadingPage.Instance.transform.localPosition = new Vector3(0, 0, 5.66f);
		}
		
		instance = this;
	}
	
	void Start()
	{
		StartCoroutine(Initialize());
		currentState = State.Initializing;
	}
	
	/// <summary>
	/// A touch that begins, moves or ends, or mouse button 0 pressed, held or released, resets the
	/// idle timer and stops the hand; stationary and cancelled touches do not.
	/// </summary>
	void CheckInput()
	{
		foreach(Touch _touch in Input.touches)
		{
			switch(_touch.phase)
			{
				case TouchPhase.Began:
					waitingTime = 0;
					hand.StopAnimation();
					break ;
				case TouchPhase.Moved:
					waitingTime = 0;
					hand.StopAnimation();
					break ;
				case TouchPhase.Ended:
					waitingTime = 0;
					hand.StopAnimation();
					break ;
			}
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			waitingTime = 0;
			hand.StopAnimation();
		}
		if (Input.GetMouseButton(0))
		{
			waitingTime = 0;
			hand.StopAnimation();
		}
		if (Input.GetMouseButtonUp(0))
		{
			waitingTime = 0;
			hand.StopAnimation();
		}
	}
	
	void Update()
	{
		switch (currentState) {
		case State.Initializing:
			if (!isInitializing) {
				currentState = State.LanguageSetting;
				StartCoroutine(SetLanguage());
			}
			break;
			
		case State.LanguageSetting:
			if (!isSettingLanguage) {
				if (Screen.width >= 500) {
					currentState = State.LoadingTextureHD;
					StartCoroutine(LoadTexturesHD());
				} else {
					StartActivity();	
				}
			}
			break;
	
		case State.LoadingTextureHD:
			if (!isLoadingTexturesHD) {
				StartActivity();
			}
			break;
			
		case State.Active:
			// Time and input are counted only while the hand is idle, so this method never stops a
			// hint once it has started. With timeToWait at 3, the hint starts just over 3 seconds
			// after the last input, and the timer restarts.
			if (hand.IsReady) {
				waitingTime += Time.deltaTime;
				CheckInput();
				if (waitingTime > timeToWait) {
					hand.StartAnimation();
					waitingTime = 0;
				}
			}
			break;
		}
	}
	
	#endregion
}
