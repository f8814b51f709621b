/*
 * Builds and drives the in-game HUD for a level: level-start and level-end messages, result stars,
 * best score, item counter and the navigation buttons. Start launches the Initialize coroutine,
 * and Update then runs a state machine that chains SetLanguage and, on screens at least 500 pixels
 * wide, LoadHDTextures before settling in Idle. From Idle, Update waits for the level to be paused
 * and reads PlayerStatus to run either the start flow (ready message, then resume) or the end flow
 * (results, then navigation). Input is polled through CheckInput and CastRayButton only while a
 * flow is waiting for a tap, with lastTagHitted shared between them.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Exposes itself through the static Instance and reports readiness through IsReady once the
/// loading states have finished.
/// </summary>
public class GameHUD : MonoBehaviour {

	public Transform startMessage01Prefab;
	public Transform startMessage02Prefab;
	public Transform startMessage03Prefab;
	public Transform startMessage04Prefab;

	public Transform endMessage01Prefab;
	public Transform endMessage02Prefab;
	public Transform endMessage03Prefab;
	public Transform endMessage04Prefab;
	public Transform endMessage05Prefab;

	/// <summary>
	/// The same star prefab is cloned three times in Initialize for the three result stars.
	/// </summary>
	public Transform resultTabPrefab;
	public Transform resultStartPrefab;

	public Transform readyMessagePrefab;

	public Transform naviMenuPrefab;
	public Transform naviRetryPrefab;
	public Transform naviNextPrefab;

	/// <summary>
	/// Cloned twice in Initialize, giving two help lines that share one texture and differ only by
	/// texture offset.
	/// </summary>
	public Transform helpMessagePrefab;

	/// <summary>
	/// Only instantiated when the level has a non-zero maxItemCount.
	/// </summary>
	public Transform sushiCountPrefab;

	/// <summary>
	/// The prefabs from here through cloudsPrefab are spawned once in Initialize and no reference
	/// to them is kept here.
	/// </summary>
	public Transform waterPrefab;
	public Transform ploufPrefab;
	public Transform ploufPlusPrefab;
	public Transform MusicPlayerPrefab;
	public Transform JumpEffectPrefab;
	public Transform BulbaEffectPrefab;
	public Transform PauseMenuPrefab;
	public Transform SplashPrefab;
	public Transform BangPrefab;

	public Transform BangParticlesPrefab;
	public Transform superJumpParticlesPrefab;
	public Transform superJumpEffectPrefab;

	public Transform cloudsPrefab;

	/// <summary>
	/// Each field below is filled in Initialize, so none can be used before the Initialization
	/// state has passed.
	/// </summary>
	private SpriteInAndOut startMessage01;
	private SpriteInAndOut startMessage02;
	private SpriteInAndOut startMessage03;
	private SpriteInAndOut startMessage04;

	private SpriteInAndOut endMessage01;
	private SpriteInAndOut endMessage02;
	private SpriteInAndOut endMessage03;
	private SpriteInAndOut endMessage04;
	private SpriteInAndOut endMessage05;

	private SpriteInAndOut resultTab;
	private SpriteInAndOut resultStar1;
	private SpriteInAndOut resultStar2;
	private SpriteInAndOut resultStar3;

	private FadingSpriteInAndOut readyMessage;

	private FadingSpriteInAndOut helpMessage1;
	private FadingSpriteInAndOut helpMessage2;

	/// <summary>
	/// Stay null when the level has no items, which is why every use checks maxItemCount or
	/// sushiCount first.
	/// </summary>
	private Renderer sushiCount;
	private Renderer sushiCountNum1;
	private Renderer sushiCountNum2;

	private Button naviMenu;
	private Button naviRetry;
	private Button naviNext;

	/// <summary>
	/// Advanced only by Update; the three loading states are each left when their coroutine clears
	/// its busy flag.
	/// </summary>
	private MenuState currentState;
	/// <summary>
	/// Each flag is true while its coroutine runs, and Update polls it to know when to move on.
	/// </summary>
	private bool isInitializing;
	private bool isSettingLanguage;
	private bool isLoadingHDTextures;

	/// <summary>
	/// Tag of the button under the pointer at the last Began or Moved event in the end flow; it
	/// also stops CastRayButton from re-pressing the same button while dragging.
	/// </summary>
	private string lastTagHitted;
	/// <summary>
	/// Seconds spent in the end flow of level index 61, reset to zero in BeginEndLevel.
	/// </summary>
	private float currentTime;
	/// <summary>
	/// Delay in seconds before level index 61 moves on to the next level by itself.
	/// </summary>
	public float timeToEndLevel = 3f;

	/// <summary>
	/// The order matters: IsReady treats Idle and every later value as ready.
	/// </summary>
	private enum MenuState
	{
		Initialization,
		LanguageSetting,
		LoadHDTextures,
		Idle,
		StartLevel,
		EndLevel
	};

	/// <summary>
	/// Set in Awake, so the most recently awakened HUD is the one returned.
	/// </summary>
	private static GameHUD instance;
	public static GameHUD Instance {
		get {
			return instance;
		}
	}

	public bool IsReady {
		get {
			// Relies on enum order, so it is true for Idle, StartLevel and EndLevel.
			return (currentState >= MenuState.Idle);
		}
	}

	/// <summary>
	/// Clones every HUD prefab, parents most of them to this object, sets their rotations,
	/// positions and digit offsets, and assigns the button tags.
	/// </summary>
	private IEnumerator Initialize()
	{
		// Set before the first yield: StartCoroutine runs up to that yield at once, so Update
		// cannot see the flag false before the work is done.
		isInitializing = true;

		// Waits one frame before instantiating.
		yield return null;

		Transform newObject = Instantiate(startMessage01Prefab) as Transform;
		startMessage01 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(startMessage02Prefab) as Transform;
		startMessage02 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(startMessage03Prefab) as Transform;
		startMessage03 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(startMessage04Prefab) as Transform;
		startMessage04 = newObject.GetComponent<SpriteInAndOut>();

		newObject = Instantiate(endMessage01Prefab) as Transform;
		endMessage01 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(endMessage02Prefab) as Transform;
		endMessage02 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(endMessage03Prefab) as Transform;
		endMessage03 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(endMessage04Prefab) as Transform;
		endMessage04 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(endMessage05Prefab) as Transform;
		endMessage05 = newObject.GetComponent<SpriteInAndOut>();

		newObject = Instantiate(readyMessagePrefab) as Transform;
		readyMessage = newObject.GetComponent<FadingSpriteInAndOut>();

		// Both help messages come from one prefab; BeginStartLevel and ShowTips tell them apart
		// with vertical texture offsets.
		newObject = Instantiate(helpMessagePrefab) as Transform;
		helpMessage1 = newObject.GetComponent<FadingSpriteInAndOut>();
		newObject = Instantiate(helpMessagePrefab) as Transform;
		helpMessage2 = newObject.GetComponent<FadingSpriteInAndOut>();

		newObject = Instantiate(resultTabPrefab) as Transform;
		resultTab = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(resultStartPrefab) as Transform;
		resultStar1 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(resultStartPrefab) as Transform;
		resultStar2 = newObject.GetComponent<SpriteInAndOut>();
		newObject = Instantiate(resultStartPrefab) as Transform;
		resultStar3 = newObject.GetComponent<SpriteInAndOut>();
		// These effects and music objects stay at the scene root, unlike the pause menu, splash
		// and super-jump effect below, which follow this HUD.
		Instantiate(waterPrefab, Vector3.zero, Quaternion.identity);
		Instantiate(ploufPrefab, Vector3.zero, Quaternion.identity);
		Instantiate(ploufPlusPrefab, Vector3.zero, Quaternion.identity);
		Instantiate(MusicPlayerPrefab, Vector3.zero, Quaternion.identity);
		Instantiate(JumpEffectPrefab, Vector3.zero, Quaternion.Euler(0, 180, 0));
		Instantiate(BulbaEffectPrefab, Vector3.zero, Quaternion.Euler(0, 180, 0));

		// Parented and positioned right away, so it is placed at this HUD's origin.
		newObject = Instantiate(PauseMenuPrefab) as Transform;
		newObject.parent = transform;
		newObject.localPosition = Vector3.zero;
		newObject.localRotation = Quaternion.identity;

		newObject = Instantiate(SplashPrefab) as Transform;
		newObject.parent = transform;
		newObject.localPosition = new Vector3(0, 0.5f, 2);
		newObject.localRotation = Quaternion.identity;
		Instantiate(BangPrefab);

		Instantiate(BangParticlesPrefab);
		Instantiate(superJumpParticlesPrefab);
		newObject = Instantiate(superJumpEffectPrefab) as Transform;
		newObject.parent = transform;
		newObject.localPosition = Vector3.zero;

		Instantiate(cloudsPrefab);

		// The counter's child renderers are found by their names; if a name is missing, the
		// matching field stays null.
		Transform sushiCountTransform = null;
		if(LevelStatus.Instance.maxItemCount!=0)
		{
			sushiCountTransform = Instantiate(sushiCountPrefab) as Transform;
			Renderer[] renderers = sushiCountTransform.GetComponentsInChildren<Renderer>();
			foreach(Renderer currentRenderer in renderers)
			{
				if(currentRenderer.name == "message_pause_num_a")
				{
					sushiCountNum1 = currentRenderer;
				}
				else if(currentRenderer.name == "message_pause_num_b")
				{
					sushiCountNum2 = currentRenderer;
				}
				else if(currentRenderer.name == "sushicount")
				{
					sushiCount = currentRenderer;
				}
			}
		}

		newObject = Instantiate(naviMenuPrefab) as Transform;
		naviMenu = newObject.GetComponent<Button>();
		newObject = Instantiate(naviRetryPrefab) as Transform;
		naviRetry = newObject.GetComponent<Button>();
		newObject = Instantiate(naviNextPrefab) as Transform;
		naviNext = newObject.GetComponent<Button>();

		// set parents
		startMessage01.transform.parent = transform;
		// Parenting comes before the rotation and position steps below, so those local values are
		// relative to this HUD.
		startMessage02.transform.parent = transform;
		startMessage03.transform.parent = transform;
		startMessage04.transform.parent = transform;

		endMessage01.transform.parent = transform;
		endMessage02.transform.parent = transform;
		endMessage03.transform.parent = transform;
		endMessage04.transform.parent = transform;
		endMessage05.transform.parent = transform;

		readyMessage.transform.parent = transform;

		helpMessage1.transform.parent = transform;
		helpMessage2.transform.parent = transform;

		resultTab.transform.parent = transform;
		resultStar1.transform.parent = transform;
		resultStar2.transform.parent = transform;
		resultStar3.transform.parent = transform;

		// Repeated guard: sushiCountTransform is null when the level has no items.
		if(LevelStatus.Instance.maxItemCount!=0)
		{
			sushiCountTransform.parent = transform;
		}

		naviMenu.transform.parent = transform;
		naviRetry.transform.parent = transform;
		naviNext.transform.parent = transform;

		// set rotations
		startMessage01.transform.localRotation = Quaternion.Euler(0, 180, 0);
		startMessage02.transform.localRotation = Quaternion.Euler(0, 180, 0);
		startMessage03.transform.localRotation = Quaternion.Euler(0, 180, 0);
		startMessage04.transform.localRotation = Quaternion.Euler(0, 180, 0);

		endMessage01.transform.localRotation = Quaternion.Euler(0, 180, 0);
		endMessage02.transform.localRotation = Quaternion.Euler(0, 180, 0);
		endMessage03.transform.localRotation = Quaternion.Euler(0, 180, 0);
		endMessage04.transform.localRotation = Quaternion.Euler(0, 180, 0);
		endMessage05.transform.localRotation = Quaternion.Euler(0, 180, 0);

		readyMessage.transform.localRotation = Quaternion.Euler(0, 180, 0);

		// Help messages are turned an extra -90 degrees on X compared with the other sprites.
		helpMessage1.transform.localRotation = Quaternion.Euler(-90, 180, 0);
		helpMessage2.transform.localRotation = Quaternion.Euler(-90, 180, 0);

		resultTab.transform.localRotation = Quaternion.Euler(0, 180, 0);
		resultStar1.transform.localRotation = Quaternion.Euler(0, 180, 0);
		resultStar2.transform.localRotation = Quaternion.Euler(0, 180, 0);
		resultStar3.transform.localRotation = Quaternion.Euler(0, 180, 0);

		if(LevelStatus.Instance.maxItemCount!=0)
		{
			sushiCountTransform.localRotation = Quaternion.Euler(0, 180, 0);
		}


		naviMenu.transform.localRotation = Quaternion.Euler(0, 180, 0);
		naviRetry.transform.localRotation = Quaternion.Euler(0, 180, 0);
		naviNext.transform.localRotation = Quaternion.Euler(0, 180, 0);

		// set positions
		startMessage01.transform.localPosition = new Vector3(-0.4f, 0.6f, 3);
		startMessage02.transform.localPosition = new Vector3(1.37f, 0.6f, 3);
		startMessage03.transform.localPosition = new Vector3(1.6f, 0.6f, 3);
		startMessage04.transform.localPosition = new Vector3(1.9f, 0.6f, 3);

		endMessage01.transform.localPosition = new Vector3(-1.4f, 1.25f, 3);
		endMessage02.transform.localPosition = new Vector3(1.2f, 1.25f, 3);
		endMessage03.transform.localPosition = new Vector3(0f, 0.75f, 3);
		endMessage04.transform.localPosition = new Vector3(-0.25f, 1.25f, 3);
		endMessage05.transform.localPosition = new Vector3(0f, 1.25f, 3);

		resultTab.transform.localPosition = new Vector3(0f, 0f, 3);
		resultStar1.transform.localPosition = new Vector3(0.2f, 0f, 3);
		resultStar2.transform.localPosition = new Vector3(0.9f, 0f, 3);
		resultStar3.transform.localPosition = new Vector3(1.6f, 0f, 3);

		readyMessage.transform.localPosition = new Vector3(0f, 0.2f, 3);

		helpMessage1.transform.localPosition = new Vector3(0f, 1f, 3);
		helpMessage2.transform.localPosition = new Vector3(0f, 0.75f, 3);

		if(LevelStatus.Instance.maxItemCount!=0)
		{
			// Places the counter at the screen's bottom-left corner, 3 units in front of this
			// object's camera, then reads the HUD-relative position back and shifts it by 0.5
			// right and 0.2 up.
			Vector3 sushiCountPosition = camera.ScreenToWorldPoint(new Vector3(0, 0, 3));
			sushiCountTransform.position = sushiCountPosition;
			sushiCountPosition = sushiCountTransform.localPosition;
			sushiCountPosition.x += 0.5f;
			sushiCountPosition.y += 0.2f;
			sushiCountTransform.localPosition = sushiCountPosition;
		}

		naviMenu.transform.localPosition = new Vector3(0f, -0.1f, 4);
		// naviMenu and naviNext get the same local position; naviRetry sits 1.64 units to the
		// side.
		naviRetry.transform.localPosition = new Vector3(1.64f, -0.1f, 4);
		naviNext.transform.localPosition = new Vector3(0f, -0.1f, 4);

		// set texts
		startMessage02.spriteRenderer.material.mainTextureOffset = new Vector2((Application.loadedLevel - 1) / 10 * 0.1f, 0);	//decine
		// The line above gives the tens digit by integer division, so level index 24 gives 23 / 10
		// = 2 and an offset of 0.2 on a strip of ten 0.1-wide cells; this line gives 23 * 0.1 =
		// 2.3 and is not reduced modulo 10.
		startMessage03.spriteRenderer.material.mainTextureOffset = new Vector2((Application.loadedLevel - 1) * 0.1f, 0);	//unite
		// Same tens and units offsets for the level number in the end message.
		endMessage04.spriteRenderer.material.mainTextureOffset = new Vector2((Application.loadedLevel - 1) / 10 * 0.1f, 0);	//decine
		endMessage05.spriteRenderer.material.mainTextureOffset = new Vector2((Application.loadedLevel - 1) * 0.1f, 0);	//unite
		readyMessage.spriteRenderer.material.mainTextureOffset = new Vector2(0, 0.5f);

		// Offset 0.5 is used as the unlit star and 0 as the lit one; resultStar1's offset is never
		// changed in this class.
		resultStar2.spriteRenderer.material.mainTextureOffset = new Vector2(0.5f, 0);
		resultStar3.spriteRenderer.material.mainTextureOffset = new Vector2(0.5f, 0);

		if(LevelStatus.Instance.maxItemCount!=0)
		{
			// Counts the objects tagged Item at level start to show the total, which sits beside
			// the live count written each frame in Update.
			GameObject[] itemObjects = GameObject.FindGameObjectsWithTag("Item");
			sushiCountNum2.material.mainTextureOffset = new Vector2(itemObjects.Length*0.1f, 0);
		}

		// Low-resolution tags; LoadHDTextures replaces them, and the end flow compares against
		// each button's current tag, so both sets work.
		naviMenu.buttonTag = "Menu";
		naviNext.buttonTag = "Next";
		naviRetry.buttonTag = "Retry";

		isInitializing = false;
	}

	/// <summary>
	/// Loads the per-language message, button and help textures, choosing the HD folder on screens
	/// at least 500 pixels wide.
	/// </summary>
	private IEnumerator SetLanguage()
	{
		isSettingLanguage = true;

		// Yields a plain value, which makes the coroutine continue on a later frame.
		yield return true;

		// Writes back the value just read, so the Language key exists afterwards.
		string currentLanguage = PlayerPrefs.GetString("Language");
		PlayerPrefs.SetString("Language", currentLanguage);

		string resourcesPath;
		// The same 500-pixel threshold in Update decides whether LoadHDTextures runs.
		if(Screen.width < 500)
			resourcesPath = "Translation/" + currentLanguage + "/";
		else
			resourcesPath = "Translation/" + currentLanguage + "HD/";

		// One shared messages texture serves the start and end messages whose content does not
		// depend on the level number.
		Texture2D messages = Resources.Load(resourcesPath + "messages") as Texture2D;
		startMessage01.spriteRenderer.material.mainTexture = messages;
		startMessage04.spriteRenderer.material.mainTexture = messages;
		endMessage01.spriteRenderer.material.mainTexture = messages;
		endMessage02.spriteRenderer.material.mainTexture = messages;
		endMessage03.spriteRenderer.material.mainTexture = messages;

		Texture2D buttons = Resources.Load(resourcesPath + "buttons") as Texture2D;
		readyMessage.spriteRenderer.material.mainTexture = buttons;

		Texture2D help = Resources.Load(resourcesPath + "help") as Texture2D;
		helpMessage1.spriteRenderer.material.mainTexture = help;
		helpMessage2.spriteRenderer.material.mainTexture = help;

		// Waits for unused assets, such as the textures just replaced, to be released before
		// clearing the flag.
		yield return Resources.UnloadUnusedAssets();

		isSettingLanguage = false;
	}

	/// <summary>
	/// Swaps in the number, counter, result and navigation textures and then switches the buttons
	/// to their HD tags.
	/// </summary>
	private IEnumerator LoadHDTextures()
	{
		isLoadingHDTextures = true;

		yield return null;

		// The numbers strip replaces the texture on every digit sprite; the offsets set in
		// Initialize still select the digits.
		Texture2D numbers = Resources.Load("Game/numbers") as Texture2D;
		startMessage02.spriteRenderer.material.mainTexture = numbers;
		startMessage03.spriteRenderer.material.mainTexture = numbers;
		endMessage04.spriteRenderer.material.mainTexture = numbers;
		endMessage05.spriteRenderer.material.mainTexture = numbers;

		if(LevelStatus.Instance.maxItemCount!=0)
		{
			sushiCountNum1.material.mainTexture = numbers;
			sushiCountNum2.material.mainTexture = numbers;
			Texture2D sushiCountTexture = Resources.Load("Game/sushicount") as Texture2D;
			sushiCount.material.mainTexture = sushiCountTexture;
		}

		Texture2D tabTexture = Resources.Load("Game/resultbox") as Texture2D;
		resultTab.spriteRenderer.material.mainTexture = tabTexture;

		Texture2D starTexture = Resources.Load("Game/resultstars") as Texture2D;
		resultStar1.spriteRenderer.material.mainTexture = starTexture;
		resultStar2.spriteRenderer.material.mainTexture = starTexture;
		resultStar3.spriteRenderer.material.mainTexture = starTexture;

		// All three navigation buttons share one atlas texture.
		Texture2D naviTexture = Resources.Load("Menu/HD/navi") as Texture2D;
		naviMenu.buttonRenderer.material.mainTexture = naviTexture;
		naviRetry.buttonRenderer.material.mainTexture = naviTexture;
		naviNext.buttonRenderer.material.mainTexture = naviTexture;

		yield return Resources.UnloadUnusedAssets();

		isLoadingHDTextures = false;

		// The tags change only after unloading finishes.
		naviMenu.buttonTag = "NaviMenu";
		naviNext.buttonTag = "NaviNext";
		naviRetry.buttonTag = "NaviRetry";
	}

	/// <summary>
	/// Simplified pointer phase shared by touch and mouse input.
	/// </summary>
	private enum InputType
	{
		Began,
		Moved,
		Ended,
		Idle
	}

	/// <summary>
	/// One polled input: its phase, its screen position and the tag of the button under it, or an
	/// empty tag.
	/// </summary>
	private struct InputInformation
	{
		public InputType type;
		public Vector2 screenPosition;
		public string tag;
	}

	/// <summary>
	/// Casts a ray into the Active layer from the near-plane point under the pointer and returns
	/// the hit Button's tag or an empty string, pressing the button on the way.
	/// </summary>
	private string CastRayButton(Vector2 position, InputType inputType)
	{
		RaycastHit hit = new RaycastHit();
		// Only colliders on the Active layer can be hit.
		int layerMask = 1 << LayerMask.NameToLayer("Active");

		Vector3 positionWorldSpace = Camera.main.ScreenToWorldPoint(
			new Vector3(position.x, position.y, Camera.main.nearClipPlane));

		// The ray points from this object's position through the touched point, so it runs outward
		// into the scene.
		Vector3 direction = positionWorldSpace - transform.position;
		if(Debug.isDebugBuild)
			Debug.DrawRay(positionWorldSpace, direction.normalized * 9.7f, Color.red);
		// Hits farther than 20 units are ignored.
		if (Physics.Raycast(positionWorldSpace, direction, out hit, 20, layerMask)) {
			Button button = hit.collider.GetComponent<Button>();
			if(button!=null)
			{
				// Presses on any Began and on a Moved that reaches a different button than
				// lastTagHitted; a release never presses, so dragging across one button presses it
				// once.
				if(inputType!=InputType.Ended && (button.buttonTag != lastTagHitted || inputType == InputType.Began))
					button.Press();

				return button.buttonTag;
			}
		}

		// Empty when nothing on the layer was hit or the hit collider has no Button.
		return string.Empty;
	}

	/// <summary>
	/// Returns the first touch in the Began, Moved or Ended phase; touches in other phases are
	/// skipped. With no such touch it reads the left mouse button, and otherwise reports Idle.
	/// </summary>
	private InputInformation CheckInput()
	{
		InputInformation result = new InputInformation();

		// Returns at the first matching touch, so with several fingers only one is handled per
		// frame.
		foreach(Touch touch in Input.touches)
		{
			switch(touch.phase)
			{
				case TouchPhase.Began:
					result.type = InputType.Began;
					result.screenPosition = touch.position;
					result.tag = CastRayButton(touch.position, InputType.Began);
					return result;
				case TouchPhase.Moved:
					result.type = InputType.Moved;
					result.screenPosition = touch.position;
					result.tag = CastRayButton(touch.position, InputType.Moved);
					return result;
				case TouchPhase.Ended:
					result.type = InputType.Ended;
					result.screenPosition = touch.position;
					result.tag = CastRayButton(touch.position, InputType.Ended);
					return result;
			}
		}

		// GetMouseButtonDown is checked before GetMouseButton because both are true on the press
		// frame and the press must be reported as Began.
		if(Input.GetMouseButtonDown(0))
		{
			result.type = InputType.Began;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, InputType.Began);
			return result;
		}
		else if(Input.GetMouseButton(0))
		{
			result.type = InputType.Moved;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, InputType.Moved);
			return result;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			result.type = InputType.Ended;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, InputType.Ended);
			return result;
		}

		// An Idle result keeps a default null tag and screen position.
		result.type = InputType.Idle;
		return result;
	}

	/// <summary>
	/// Moves an existing loading page under this HUD so it stays in front of its camera, and
	/// registers the singleton.
	/// </summary>
	void Awake() {
		if(LoadingPage.Instance!=null)
		{
			LoadingPage.Instance.transform.parent = transform;
			LoadingPage.Instance.transform.localRotation = Quaternion.Euler(-90, 180, 0);
			LoadingPage.Instance.transform.localPosition = new Vector3(0, 0, 3.355f);
		}

		instance = this;

		// Clears both unlock-animation flags on every level load; BeginEndLevel sets them again
		// when a result newly unlocks something.
		PlayerPrefs.SetInt("animatePontlevis", 0);
		PlayerPrefs.SetInt("animateEnd", 0);
	}

	// Use this for initialization
	void Start () {
		// The coroutine has already set isInitializing to true when this state is assigned.
		StartCoroutine(Initialize());
		currentState = MenuState.Initialization;
	}

	/// <summary>
	/// Shows the level number at every level index except 2, where the first two help lines are
	/// shown instead; the ready message appears in both cases.
	/// </summary>
	private void BeginStartLevel()
	{
		if(Application.loadedLevel!= 2)
		{
			startMessage01.Appear();
			startMessage02.Appear();
			startMessage03.Appear();
			startMessage04.Appear();
		}
		else
		{
			// Help rows sit 0.0625 apart vertically; offsets 1 and 0.9375 select the first pair.
			Vector2 texturePosition = Vector2.zero;
			texturePosition.y = 1f;
			helpMessage1.spriteRenderer.material.mainTextureOffset = texturePosition;
			texturePosition.y = 0.9375f;
			helpMessage2.spriteRenderer.material.mainTextureOffset = texturePosition;
			helpMessage1.Appear();
			helpMessage2.Appear();
		}

		readyMessage.Appear();
	}

	/// <summary>
	/// Mirrors BeginStartLevel, hiding the same set of sprites.
	/// </summary>
	private void EndStartLevel()
	{
		if(Application.loadedLevel!= 2)
		{
			startMessage01.Disappear();
			startMessage02.Disappear();
			startMessage03.Disappear();
			startMessage04.Disappear();
		}
		else
		{
			helpMessage1.Disappear();
			helpMessage2.Disappear();
		}
		
		readyMessage.Disappear();
	}

	/// <summary>
	/// Shows the next help pair (offsets 0.875 and 0.8125) on level indices up to 6 only.
	/// </summary>
	public void ShowTips()
	{
		if(Application.loadedLevel>6)
			return;

		Vector2 texturePosition = Vector2.zero;
		texturePosition.y = 0.875f;
		helpMessage1.spriteRenderer.material.mainTextureOffset = texturePosition;
		texturePosition.y = 0.8125f;
		helpMessage2.spriteRenderer.material.mainTextureOffset = texturePosition;
		helpMessage1.Appear();
		helpMessage2.Appear();		
	}

	/// <summary>
	/// Matches the level limit in ShowTips, so it hides only what ShowTips could have shown.
	/// </summary>
	public void HideTips()
	{
		if(Application.loadedLevel>6)
			return;

		helpMessage1.Disappear();
		helpMessage2.Disappear();
	}

	/// <summary>
	/// Shows stars, score and best score, saves the level result, sets the unlock-animation flags
	/// and, except on level index 61, reveals the navigation buttons.
	/// </summary>
	private void BeginEndLevel()
	{
		// Stars use save index loadedLevel - 2, while best scores and analytics use loadedLevel -
		// 1.
		int starCount = SaveManager.Instance.GetStar(Application.loadedLevel-2, 
			LevelStatus.Instance.jumpCount);

		// Three stars light star 3, two or more light star 2; with one or fewer, the else branch
		// darkens both.
		if(starCount>2)
		{
			resultStar3.spriteRenderer.material.mainTextureOffset = new Vector2(0f, 0f);
		}
		else
		{
			resultStar3.spriteRenderer.material.mainTextureOffset = new Vector2(0.5f, 0f);
		}
		if(starCount>1)
		{
			resultStar2.spriteRenderer.material.mainTextureOffset = new Vector2(0f, 0f);
		}
		else
		{
			resultStar2.spriteRenderer.material.mainTextureOffset = new Vector2(0.5f, 0f);
			resultStar3.spriteRenderer.material.mainTextureOffset = new Vector2(0.5f, 0f);
		}

		// Stars follow the panel 0.3 seconds apart (0.5, 0.8, 1.1), after the messages and panel
		// at 0.2.
		endMessage01.AppearAfterDelay(0.2f);
		endMessage02.AppearAfterDelay(0.2f);
		endMessage03.AppearAfterDelay(0.2f);
		endMessage04.AppearAfterDelay(0.2f);
		endMessage05.AppearAfterDelay(0.2f);
		resultTab.AppearAfterDelay(0.2f);
		resultStar1.AppearAfterDelay(0.5f);
		resultStar2.AppearAfterDelay(0.8f);
		resultStar3.AppearAfterDelay(1.1f);

		// Score label prefix depends on the stored language code, with English text as the
		// fallback.
		Transform score = resultTab.transform.Find("Score");
		string bouncesString = "BOUNCES : ";
		string bestString = "BEST : ";
		if(PlayerPrefs.GetString("Language") == "FR")
		{
			bouncesString = "BONDS : ";
			bestString = "MEILLEUR : ";
		}
		else if(PlayerPrefs.GetString("Language") == "ES")
		{
			bouncesString = "BRINCOS : ";
			bestString = "MEJOR : ";
		}
		else if(PlayerPrefs.GetString("Language") == "DE")
		{
			bouncesString = "SPRÜNG : ";
			bestString = "BESTE : ";
		}
		score.GetComponent<TextMesh>().text = bouncesString + LevelStatus.Instance.jumpCount;

		// Fewer bounces is better; 999 stands in when no best is saved, so any first result
		// becomes a new best.
		int lowerScore = 999;
		if(PlayerPrefs.HasKey("BestScoreLevel" + (Application.loadedLevel - 1)))
		{
			lowerScore = PlayerPrefs.GetInt("BestScoreLevel" + (Application.loadedLevel - 1));
		}
		Transform bestScore = resultTab.transform.Find("BestScore");
		if(LevelStatus.Instance.jumpCount < lowerScore)
		{
			lowerScore = LevelStatus.Instance.jumpCount;
			bestScore.GetComponent<TextMesh>().text = bestString + lowerScore + " new";
			PlayerPrefs.SetInt("BestScoreLevel" + (Application.loadedLevel - 1), lowerScore);
		}
		else
		{
			bestScore.GetComponent<TextMesh>().text = bestString + lowerScore;
		}

		// Unlock states are read before and after saving this result, so a false-to-true change
		// shows that this finish unlocked something.
		bool isFirstPartUnlocked = SaveManager.Instance.IsFirstPartUnlocked;
		bool isLastLevelUnlocked = SaveManager.Instance.IsLastLevelUnlocked;
		// The star count saved is computed from the best score, not from this run.
		PlayerPrefs.SetInt("Level"+(Application.loadedLevel - 2)+"Done",
			SaveManager.Instance.GetStar(Application.loadedLevel - 2, lowerScore));

        // Event number is loadedLevel - 1, the same number used for best scores.
        FlurryAndroid.logEvent("FinishLevel" + (Application.loadedLevel - 1));

		if(!isFirstPartUnlocked && SaveManager.Instance.IsFirstPartUnlocked)
		{
			PlayerPrefs.SetInt("animatePontlevis", 1);
		}
		else
		{
			PlayerPrefs.SetInt("animatePontlevis", 0);
		}
		if(!isLastLevelUnlocked && SaveManager.Instance.IsLastLevelUnlocked)
		{
			PlayerPrefs.SetInt("animateEnd", 1);
		}
		else
		{
			PlayerPrefs.SetInt("animateEnd", 0);
		}

		// Level index 61 shows no navigation buttons and instead starts the timer that Update uses
		// to advance by itself.
		if(Application.loadedLevel != 61)
		{
			naviMenu.AppearAfterDelay(0.8f);
			naviRetry.AppearAfterDelay(0.9f);
			naviNext.AppearAfterDelay(1f);
			HideSushiCount();
		}
		else
		{
			currentTime = 0f;
		}

		// The background stays until CleanEndLevel hides it on retry.
		PauseManager.Instance.ShowBackground();
	}

	/// <summary>
	/// Only the navigation buttons leave; Update waits for all three to become inactive before
	/// acting on lastTagHitted.
	/// </summary>
	private void EndEndLevel()
	{
		naviMenu.Disappear();
		naviRetry.Disappear();
		naviNext.Disappear();
	}

	/// <summary>
	/// Removes the result panel and stars and restores the item counter for a retry of the same
	/// level.
	/// </summary>
	private void CleanEndLevel()
	{
		endMessage01.Disappear();
		endMessage02.Disappear();
		endMessage03.Disappear();
		endMessage04.Disappear();
		endMessage05.Disappear();
		resultTab.Disappear();
		resultStar1.DisappearAfterDelay(0f);
		resultStar2.DisappearAfterDelay(0f);
		resultStar3.DisappearAfterDelay(0f);

		PauseManager.Instance.HideBackground();

		ShowSushiCount();
	}

	/// <summary>
	/// Ends the pause only if the level is still paused.
	/// </summary>
	private void ReleaseEffect()
	{
		if(LevelStatus.Instance.IsPaused)
			LevelStatus.Instance.Resume();
	}

	/// <summary>
	/// Checked on sushiCount only, since the three renderers are set together when the level has
	/// items.
	/// </summary>
	public void ShowSushiCount()
	{
		if(sushiCount!=null)
		{
			sushiCount.renderer.enabled = true;
			sushiCountNum1.renderer.enabled = true;
			sushiCountNum2.renderer.enabled = true;
		}
	}

	public void HideSushiCount()
	{
		if(sushiCount!=null)
		{
			sushiCount.renderer.enabled = false;
			sushiCountNum1.renderer.enabled = false;
			sushiCountNum2.renderer.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		// Loading states each wait for their coroutine flag; every other state falls to the
		// default branch.
		switch(currentState)
		{
			case MenuState.Initialization: // loading gui
				if(!isInitializing)
				{
					StartCoroutine(SetLanguage());
					currentState = MenuState.LanguageSetting;
				}
				break;
			case MenuState.LanguageSetting: // languageSelect done
				if(!isSettingLanguage)
				{
					// Narrow screens keep the low-resolution textures and go straight to Idle.
					if(UnityEngine.Screen.width >= 500)
					{
						StartCoroutine(LoadHDTextures());
						currentState = MenuState.LoadHDTextures;
					}
					else
					{
						currentState = MenuState.Idle;
					}
				}
				break;
			case MenuState.LoadHDTextures: // textures HD loaded
				if(!isLoadingHDTextures)
				{
					currentState = MenuState.Idle;
				}
				break;
			// Reached in Idle, StartLevel and EndLevel.
			default:
				if(LevelStatus.Instance.maxItemCount!=0)
				{
					// Collected count picks the first digit cell each frame; like the units digit
					// of the level number, the offset is not reduced modulo 10.
					sushiCountNum1.material.mainTextureOffset = new Vector2(PlayerStatus.Instance.ItemCount*0.1f, 0);
				}
				// Both flows act only while the level is paused.
				if(LevelStatus.Instance.IsPaused)
				{
					switch(PlayerStatus.Instance.State)
					{
						case PlayerState.WAITING_START:
						case PlayerState.PAUSED:
							switch(currentState)
							{
								case MenuState.Idle:
									// Entering StartLevel from Idle shows the start messages
									// exactly once.
									currentState = MenuState.StartLevel;
									BeginStartLevel();
									break;
								case MenuState.StartLevel:
									// Any release while the ready message is fully shown dismisses
									// it; the else branch waits until it has fully faded out.
									if(readyMessage.IsActive)
									{
										InputInformation input = CheckInput();
										if(input.type == InputType.Ended)
										{
											EndStartLevel();
										}
									}
									else if(readyMessage.IsInactive)
									{
										// Resumes play, resets the controller animation and
										// recalibrates the accelerometer before returning to Idle.
										ReleaseEffect();
										ControllerManager.Instance.ResetAnimation();
										ControllerManager.Instance.CalibrateAccelerometer();
										currentState = MenuState.Idle;
									}
									break;
							}
							break;
						case PlayerState.LEVEL_FINISHED:
							switch(currentState)
							{
								case MenuState.Idle:
									// Entering EndLevel from Idle runs BeginEndLevel exactly once
									// per finish.
									currentState = MenuState.EndLevel;
									BeginEndLevel();
									break;
								case MenuState.EndLevel:
									// This level index skips the buttons and loads the next scene
									// once timeToEndLevel seconds have passed.
									if(Application.loadedLevel == 61)
									{
										if(currentTime>timeToEndLevel)
										{
											Application.LoadLevel(Application.loadedLevel + 1);
											FlurryAndroid.logEvent("StartLevel" + Application.loadedLevel);
											PlayerPrefs.SetInt("Level" + Application.loadedLevel + "Played", 1);
										}
										else
										{
											currentTime += Time.deltaTime;
										}
									}
									else
									{
										// Input is accepted only once the first end message, the
										// last star and the menu button have all appeared.
										if(endMessage01.IsActive && resultStar3.IsActive && naviMenu.IsVisible)
										{
											InputInformation input = CheckInput();
											switch(input.type)
											{
												case InputType.Began:
													lastTagHitted = input.tag;
													break;
												case InputType.Moved:
													lastTagHitted = input.tag;
													break;
												// A release counts only when it lands on the same
												// non-empty tag that the last press or drag hit.
												case InputType.Ended:
													if(lastTagHitted != string.Empty && lastTagHitted == input.tag)
													{
														EndEndLevel();
													}
													break;
												default:
													break;
											}
										}
									}
									// All three buttons must have finished disappearing before the
									// chosen action runs.
									if(naviMenu.IsInactive && naviNext.IsInactive && naviRetry.IsInactive)
									{
										if(lastTagHitted == naviNext.buttonTag)
										{
											if(LoadingPage.Instance!=null)
											{
												LoadingPage.Instance.Show();
											}
											// Level indices below 61 go on; from 61 the branch
											// below loads scene 62.
											if(Application.loadedLevel < 61)
											{
												// On an unlock, or on level index 6 or 60 while that
												// part is still locked, scene 1 loads instead of the
												// next level.
												if((Application.loadedLevel <= 6 && PlayerPrefs.GetInt("animatePontlevis") == 1) ||
													(!SaveManager.Instance.IsFirstPartUnlocked && Application.loadedLevel == 6))
												{
													Application.LoadLevel(1);
												}
												else if((Application.loadedLevel <= 60 && PlayerPrefs.GetInt("animateEnd") == 1) ||
													(!SaveManager.Instance.IsLastLevelUnlocked && Application.loadedLevel == 60))
												{
													Application.LoadLevel(1);
												}
												else
												{
													// Application.LoadLevel takes effect later in the
													// frame, so loadedLevel here still holds the current
													// index, which matches the next level's number under
													// the loadedLevel - 1 numbering.
													Application.LoadLevel(Application.loadedLevel + 1);
													FlurryAndroid.logEvent("StartLevel" + Application.loadedLevel);
													PlayerPrefs.SetInt("Level" + Application.loadedLevel + "Played", 1);
												}
											}
											else
											{
												// From level index 61 onward, the next scene is
												// always index 62.
												Application.LoadLevel(62);
												FlurryAndroid.logEvent("StartLevel" + 61);
											}
										}
										else if(lastTagHitted == naviRetry.buttonTag)
										{
											// Retry stays in this scene: the results are hidden,
											// the state goes back to Idle and the player is
											// killed.
											CleanEndLevel();
											currentState = MenuState.Idle;
											PlayerStatus.Instance.ForceKill();
										}
										else if(lastTagHitted == naviMenu.buttonTag)
										{
											// Menu button always goes to scene 1.
											if(LoadingPage.Instance!=null)
											{
												LoadingPage.Instance.Show();
											}
											Application.LoadLevel(1);
										}
									}
									break;
							}
							break;
						default:
							break;
					}
				}
				break;
		}
	}
}
