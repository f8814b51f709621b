/*
 * Runs a title menu as a state machine that Update polls every frame, switching on currentState.
 * Awake starts InitializeMenu, which builds every button, sprite and flag from prefabs. Update
 * then waits through HD texture loading (only when the screen is at least 500 pixels wide),
 * language texture loading, an optional first-launch flag picker, and the title, main, options,
 * language, help and credits screens. Each section has a Start method that sets currentState and
 * shows its elements, and an End method that hides them; the next section starts only once Update
 * sees those elements inactive, and lastTagHitted decides which section that is. Coroutines raise
 * busy flags that Update waits on, and CheckInput turns touch or mouse input into the tag of the
 * button under the pointer.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {
	#region Classes and enums
	// Input
	private enum InputType {
		/// <summary>
		/// Began, Moved and Ended follow touch phases or mouse down, held and up; Idle means
		/// nothing relevant happened this frame.
		/// </summary>
		Began = 0,
		Moved = 1,
		Ended = 2,
		Idle = 3
	};
	/// <summary>
	/// Result of one CheckInput call; tag is the buttonTag under the pointer, empty when nothing
	/// clickable was hit, and left null for Idle.
	/// </summary>
	private struct InputInformation
	{
		public InputType type;
		public Vector2 screenPosition;
		public string tag;
	};
	
	// Game states
	private enum MenuState
	{
		/// <summary>
		/// Intialization is 0, so a fresh component starts in it because currentState defaults to
		/// 0; the first three states are loading steps gated by coroutine flags.
		/// </summary>
		Intialization = 0,
		LoadingTexture,
		SettingLanguage,
		FirstLaunch,
		
		Menu,
		MainMenu,
		OptionMenu,
		LanguageMenu,
		
		HelpMenu,
		CreditsMenu,
		
		LaunchGame
	};
	#endregion
	
	#region Constantes
	// Menu buttons Position
	private const float FIRSTBUTTONY 	= 1f;
	/// <summary>
	/// Vertical gap between stacked menu buttons; starting from FIRSTBUTTONY 1 the main menu rows
	/// land at y 1, 0.42, -0.16 and -0.74.
	/// </summary>
	private const float BUTTONOFFSETY 	= 0.58f;
	// Flags Position
	private const float FIRSTFLAGX 		= 1.5f;
	/// <summary>
	/// Flags are laid out four per row from x 1.5 leftwards (1.5, 0.5, -0.5, -1.5), with the first
	/// row at y 0.4 and the second at 0.4 - 0.65 = -0.25.
	/// </summary>
	private const float FIRSTFLAGY 		= 0.4f;
	private const float FLAGOFFSETX 	= 1f;
	private const float FLAGOFFSETY 	= 0.65f;
	#endregion
	
	#region Variables
	// Display elements
	// - Menu buttons (4 buttons)
	public Transform MenuButtonPrefab;
	/// <summary>
	/// The same four buttons serve both the main menu and the options menu; each Start method
	/// rewrites their texture offsets and positions.
	/// </summary>
	private Button MenuButton01;
	private Button MenuButton02;
	private Button MenuButton03;
	private Button MenuButton04;
	// - Background screen
	public Transform MenuBackgroundPrefab;
	private SpriteInAndOut menuBackground;
	// - Bulba element
	public Transform MenuBulbaPrebaf;
	private SpriteInAndOut menuBulba;
	// - Title screen
	public Transform MenuTitlePrefab;
	private SpriteInAndOut menuTitle;
	// - Touch screen message
	public Transform MenuTouchScreenPrefab;
	private FadingSpriteInAndOut menuTouchScreen;
	// - White context (help, credits)
	public Transform MenuWhiteScreenPrefab;
	private FadingSpriteInAndOut menuWhiteScreen;
	// - Language selection message
	public Transform MenuSelectLanguagePrefab;
	private FadingSpriteInAndOut menuSelectLanguage;
	// - Flags (8 flags correspondig to languages)
	public Transform MenuFlagPrefab;
	private Button menuFlagEN;
	private Button menuFlagFR;
	private Button menuFlagES;
	private Button menuFlagDE;
	private Button menuFlagJP;
	private Button menuFlagKR;
	private Button menuFlagCH;
	private Button menuFlagCT;
	// - Message panel (2 panel above and below the white screen, credits)
	public Transform MenuHelpMessagePrefab;
	private FadingSpriteInAndOut menuHelpMessage01;
	private FadingSpriteInAndOut menuHelpMessage02;
	// - Navigation buttons (next, back, menu)
	public Transform MenuNaviNextPrefab;
	private Button menuNaviNext;
	public Transform MenuNaviBackPrefab;
	private Button menuNaviBack;
	public Transform MenuNaviMenuPrefab;
	private Button menuNaviMenu;
	// - Logo button
	public Transform MenuEVDENIXPrefab;
	private Button menuEVDENIX;
	// - Get the full game
	public Transform MenuGetFullPrefab;
	private Button menuGetFull;
	public Transform MenuGetFreePrefab;
	private Button menuGetFree;
	
	// Current game state
	private MenuState currentState;
	
	// The planed initialization is done
	private bool isInitializing;
	// Hd textures are loaded
	private bool isLoadingTextures;
	// Selected language UI is loaded
	private bool isSettingLanguage;
	
	/// <summary>
	/// Tag seen at the last Began or Moved input; a tap counts only if the release reports the same
	/// tag, and after a section ends this value picks the next section.
	/// </summary>
	private string lastTagHitted;
	
	// Need language initialization (first time that the game is launched)
	private bool needLanguageInitialization;
	
	// The audio source that play the sound
	public AudioSource musicPlayer;

	// The language that has been selected when the options menu was open
	private string lastLanguage;
	
	// Establish if the help page is currently loading
	private bool isLoadingHelpPage;
	// The current displayed help page
	private int currentHelpPage;
	// Audio source to play sound
	public AudioSource audioSource;
	/// <summary>
	/// Played on each help page change, but only when audioSource is set and the FX preference is
	/// 1.
	/// </summary>
	public AudioClip changeHelpPageSound;
	
	// Establish if the credit page is currently loading
	private bool isLoadingCreditPage;
	// Establish if an introduction is currently loading
	private bool isLoadingIntroduction;
	#endregion
	
	/// <summary>
	/// Projects the screen point onto the near clip plane and casts along the camera's forward axis
	/// for up to 20 units, hitting only colliders on the Active layer. Button is checked before
	/// ButtonOffset. Press fires on Began, or on Moved when the pointer slides onto a different
	/// button than lastTagHitted, so holding on one button presses it only once; Ended presses
	/// nothing and only reports the tag.
	/// </summary>
	private string CastRayButton(Vector2 position, InputType inputType) {
		RaycastHit hit = new RaycastHit();
		// LayerMask.NameToLayer gives a layer index, and shifting 1 by it makes the bitmask
		// Physics.Raycast expects.
		int layerMask = (1 << LayerMask.NameToLayer("Active"));
		
		Vector3 rayOrigin = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.nearClipPlane));
		Vector3 rayDirection = Camera.main.transform.forward;
		
		// The drawn ray is 9.7 units long and is only a debug-build visual; the actual cast
		// reaches 20 units.
		if(Debug.isDebugBuild)
			Debug.DrawRay(rayOrigin, rayDirection.normalized*9.7f, Color.red);
		if(Physics.Raycast(rayOrigin, rayDirection, out hit, 20.0f, layerMask)) {
			Button button = hit.collider.GetComponent<Button>();
			if(button != null) {
				if(inputType != InputType.Ended) {
					// The extra Began test re-presses a button touched again after a release, even
					// though lastTagHitted still holds its tag.
					if(button.buttonTag != lastTagHitted || inputType == InputType.Began) {
						button.Press();
					}
				}
				return button.buttonTag;
			}
			
			ButtonOffset buttonOffset = hit.collider.GetComponent<ButtonOffset>();
			if(buttonOffset != null) {
				if(inputType != InputType.Ended) {
					if(buttonOffset.buttonTag != lastTagHitted || inputType == InputType.Began) {
						buttonOffset.Press();
					}
				}
				return buttonOffset.buttonTag;
			}
		}
		
		return string.Empty;
	}
	/// <summary>
	/// Returns on the first touch whose phase is Began, Moved or Ended; touches in other phases are
	/// skipped. Without such a touch it falls back to the left mouse button, testing down before
	/// held so that the first frame of a click reports Began rather than Moved.
	/// </summary>
	private InputInformation CheckInput() {
		InputInformation result = new InputInformation();
		foreach(Touch touch in Input.touches) {
			switch(touch.phase) {
				case TouchPhase.Began:
				result.type = InputType.Began;
				result.screenPosition = touch.position;
				result.tag = CastRayButton(touch.position, result.type);
				return result;
				
				case TouchPhase.Moved:
				result.type = InputType.Moved;
				result.screenPosition = touch.position;
				result.tag = CastRayButton(touch.position, result.type);
				return result;
				
				case TouchPhase.Ended:
				result.type = InputType.Ended;
				result.screenPosition = touch.position;
				result.tag = CastRayButton(touch.position, result.type);
				return result;
			}
		}
		
		// Mouse input is only considered when no touch produced a result this frame.
		if(Input.GetMouseButtonDown(0)) {
			result.type = InputType.Began;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, result.type);
			return result;
		}
		if(Input.GetMouseButton(0)) {
			result.type = InputType.Moved;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, result.type);
			return result;
		}
		if(Input.GetMouseButtonUp(0)) {
			result.type = InputType.Ended;
			result.screenPosition = Input.mousePosition;
			result.tag = CastRayButton(Input.mousePosition, result.type);
			return result;
		}
		
		result.type = InputType.Idle;
		return result;
	}
	
	/// <summary>
	/// The coroutine runs synchronously up to its first yield, so isInitializing is already true
	/// before the first Update; the yield moves the instantiation to the next frame. Update stays
	/// in Intialization until the flag clears, so no other coroutine touches these fields while
	/// they are still null.
	/// </summary>
	private IEnumerator InitializeMenu() {
		isInitializing = true;
		yield return null;
		
		// Buttons are instancied
		Transform newButton = Instantiate(MenuButtonPrefab) as Transform;
		MenuButton01 = newButton.GetComponent<Button>();
		newButton = Instantiate(MenuButtonPrefab) as Transform;
		MenuButton02 = newButton.GetComponent<Button>();
		newButton = Instantiate(MenuButtonPrefab) as Transform;
		MenuButton03 = newButton.GetComponent<Button>();
		newButton = Instantiate(MenuButtonPrefab) as Transform;
		MenuButton04 = newButton.GetComponent<Button>();
		// Menu next button
		newButton = Instantiate(MenuNaviNextPrefab) as Transform;
		menuNaviNext = newButton.GetComponent<Button>();
		// Menu back button
		newButton = Instantiate(MenuNaviBackPrefab) as Transform;
		menuNaviBack = newButton.GetComponent<Button>();
		// Main menu button
		newButton = Instantiate(MenuNaviMenuPrefab) as Transform;
		menuNaviMenu = newButton.GetComponent<Button>();
		// Logo button
		newButton = Instantiate(MenuEVDENIXPrefab) as Transform;
		menuEVDENIX = newButton.GetComponent<Button>();
		// Get Free
		newButton = Instantiate(MenuGetFreePrefab) as Transform;
		menuGetFree = newButton.GetComponent<Button>();
		// Get Full
		newButton = Instantiate(MenuGetFullPrefab) as Transform;
		menuGetFull = newButton.GetComponent<Button>();
		
		// Buttons tag are created
		MenuButton01.buttonTag = "MenuButton01";
		MenuButton02.buttonTag = "MenuButton02";
		MenuButton03.buttonTag = "MenuButton03";
		MenuButton04.buttonTag = "MenuButton04";
		menuNaviNext.buttonTag = "Next";
		menuNaviBack.buttonTag = "Back";
		menuNaviMenu.buttonTag = "Menu";
		menuEVDENIX.buttonTag = "EVDENIX";
		menuGetFree.buttonTag = "GetFree";
		menuGetFull.buttonTag = "GetFull";
		
		// Buttons Position
		menuGetFree.transform.position = new Vector3(+2.0f, -1.3f, 0.1f);
		menuGetFull.transform.position = new Vector3(-0.7f, -1.3f, 0.1f);
		menuEVDENIX.transform.position = new Vector3(-1.4f, -1.3f, 0.1f);
		
		// SpriteInAndOut are instancied
		Transform newElement = Instantiate(MenuBackgroundPrefab) as Transform;
		menuBackground = newElement.GetComponent<SpriteInAndOut>();
		newElement = Instantiate(MenuBulbaPrebaf) as Transform;
		menuBulba = newElement.GetComponent<SpriteInAndOut>();
		newElement = Instantiate(MenuTitlePrefab) as Transform;
		menuTitle = newElement.GetComponent<SpriteInAndOut>();
		newElement = Instantiate(MenuTouchScreenPrefab) as Transform;
		menuTouchScreen = newElement.GetComponent<FadingSpriteInAndOut>();
		newElement = Instantiate(MenuSelectLanguagePrefab) as Transform;
		menuSelectLanguage = newElement.GetComponent<FadingSpriteInAndOut>();
		newElement = Instantiate(MenuWhiteScreenPrefab) as Transform;
		menuWhiteScreen = newElement.GetComponent<FadingSpriteInAndOut>();
		newElement = Instantiate(MenuHelpMessagePrefab) as Transform;
		menuHelpMessage01 = newElement.GetComponent<FadingSpriteInAndOut>();
		newElement = Instantiate(MenuHelpMessagePrefab) as Transform;
		menuHelpMessage02 = newElement.GetComponent<FadingSpriteInAndOut>();
		
		// SpriteInAndOut computation
		menuSelectLanguage.spriteRenderer.material.mainTextureOffset = new Vector2(0, 0.5f);
		menuSelectLanguage.transform.position = new Vector2(0.0f, 1.16f);
		// - Message above and below the white context (help, credits)
		menuHelpMessage01.transform.position = new Vector2(0, 1.35f);
		menuHelpMessage02.transform.position = new Vector2(0, 1.075f);
		// Shifts the touch-screen message 0.7 units up from the prefab's own position.
		Vector3 tempVector3Position = menuTouchScreen.transform.position;
		tempVector3Position.y += 0.7f;
		menuTouchScreen.transform.position = tempVector3Position;
		
		// Navigation buttons
		// - Back is left
		Vector3 menuNaviPosition = camera.ScreenToWorldPoint(new Vector3(0, 0, 10));
		menuNaviPosition.x -= 2.2f;
		menuNaviPosition.y = 0;
		menuNaviBack.transform.position = menuNaviPosition;
		// - Next is right
		menuNaviPosition = camera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 10));
		menuNaviPosition.x += 2.2f;
		menuNaviPosition.y = 0;
		menuNaviNext.transform.position = menuNaviPosition;
		// - Main menu is center
		menuNaviMenu.transform.position = new Vector3(-1.6f, 0.0f, 0.0f);
		
		// Flags are created
		Transform newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagEN = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagFR = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagES = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagDE = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagJP = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagKR = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagCH = newFlag.GetComponent<Button>();
		newFlag = Instantiate(MenuFlagPrefab) as Transform;
		menuFlagCT = newFlag.GetComponent<Button>();
		
		// Set flag offset
		menuFlagEN.buttonRenderer.material.mainTextureOffset = new Vector2(0.000f, 0.000f); //en
		menuFlagFR.buttonRenderer.material.mainTextureOffset = new Vector2(0.250f, 0.000f); //fr
		menuFlagES.buttonRenderer.material.mainTextureOffset = new Vector2(0.500f, 0.000f); //es
		menuFlagDE.buttonRenderer.material.mainTextureOffset = new Vector2(0.750f, 0.000f); //de
		menuFlagJP.buttonRenderer.material.mainTextureOffset = new Vector2(0.000f, 0.500f); //jp
		menuFlagKR.buttonRenderer.material.mainTextureOffset = new Vector2(0.250f, 0.500f); //kr
		menuFlagCH.buttonRenderer.material.mainTextureOffset = new Vector2(0.500f, 0.500f); //ch
		menuFlagCT.buttonRenderer.material.mainTextureOffset = new Vector2(0.750f, 0.500f); //ct
		
		// Flags position
		Vector2 tempPosition = new Vector2(FIRSTFLAGX, FIRSTFLAGY);
		menuFlagEN.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagFR.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagES.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagDE.transform.position = tempPosition;
		tempPosition.x = FIRSTFLAGX;
		tempPosition.y -= FLAGOFFSETY;
		menuFlagJP.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagKR.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagCH.transform.position = tempPosition;
		tempPosition.x -= FLAGOFFSETX;
		menuFlagCT.transform.position = tempPosition;
		
		// Flags tag
		menuFlagEN.buttonTag = "EN";
		menuFlagFR.buttonTag = "FR";
		menuFlagES.buttonTag = "ES";
		menuFlagDE.buttonTag = "DE";
		menuFlagJP.buttonTag = "JP";
		menuFlagKR.buttonTag = "KR";
		// This flag's tag is "CN", so picking it loads textures from Translation/CN or
		// Translation/CNHD.
		menuFlagCH.buttonTag = "CN";
		menuFlagCT.buttonTag = "CT";
		
		isInitializing = false;
	}
	/// <summary>
	/// Only reached when the screen is at least 500 pixels wide. It swaps the bulba, flag,
	/// navigation, background and purchase-button textures for the Menu/HD versions. Reading
	/// .material gives each renderer its own material copy, so every flag is assigned separately
	/// while keeping the atlas offset set earlier. UnloadUnusedAssets then frees textures that no
	/// object references any more, and isLoadingTextures clears only after it finishes.
	/// </summary>
	private IEnumerator LoadHDTextures() {
		isLoadingTextures = true;
		yield return null;
		
		string resourcesPath = "Menu/HD/";
		Texture2D bulbaTexture = Resources.Load(resourcesPath + "bulba") as Texture2D;
		Texture2D flagTexture = Resources.Load(resourcesPath + "flags") as Texture2D;
		Texture2D naviTexture = Resources.Load(resourcesPath + "navi") as Texture2D;
		Texture2D backgroundTexture = Resources.Load(resourcesPath + "background") as Texture2D;
		
		menuBulba.spriteRenderer.material.mainTexture = bulbaTexture;
		menuFlagEN.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagFR.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagES.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagDE.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagJP.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagKR.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagCH.buttonRenderer.material.mainTexture = flagTexture;
		menuFlagCT.buttonRenderer.material.mainTexture = flagTexture;
		menuNaviNext.buttonRenderer.material.mainTexture = naviTexture;
		menuNaviBack.buttonRenderer.material.mainTexture = naviTexture;
		menuNaviMenu.buttonRenderer.material.mainTexture = naviTexture;
		menuBackground.spriteRenderer.material.mainTexture = backgroundTexture;
		// Both purchase buttons show the same EN_buynow texture.
		Texture2D tempTexture = Resources.Load("Menu/HD/EN_buynow") as Texture2D;
		menuGetFull.buttonRenderer.material.mainTexture = tempTexture;
		menuGetFree.buttonRenderer.material.mainTexture = tempTexture;
		
		// Unload all HD textures
		yield return Resources.UnloadUnusedAssets();
		
		isLoadingTextures = false;
	}
	/// <summary>
	/// Music preference 1 selects offset v 0.5 on button 01 and starts the music if it is stopped;
	/// any other value selects v 0.375 and stops it. FX 1 selects v 0.25 on button 02, otherwise v
	/// 0.125. Called on entering options and after each toggle.
	/// </summary>
	private void UpdateOptionsMenu() {
		if(PlayerPrefs.GetInt("Music") == 1) {
			MenuButton01.buttonRenderer.material.mainTextureOffset = new Vector2(0, 0.5f);
			if(!musicPlayer.isPlaying)
				musicPlayer.Play();
		}
		else {
			MenuButton01.buttonRenderer.material.mainTextureOffset = new Vector2(0, 0.375f);
			musicPlayer.Stop();
		}
		
		if(PlayerPrefs.GetInt("FX") == 1)
			MenuButton02.buttonRenderer.material.mainTextureOffset = new Vector2(0, 0.25f);
		else
			MenuButton02.buttonRenderer.material.mainTextureOffset = new Vector2(0, 0.125f);
	}
	/// <summary>
	/// Picks the LD or HD folder by screen width and loads help_slides_0 followed by the page
	/// number, so pages 0 to 7 use help_slides_00 to help_slides_07. The two message strips move in
	/// 0.0625 steps: page 2 gives v 1 - 0.25 = 0.75 for the upper one and v 1 - 5 × 0.0625 = 0.6875
	/// for the lower one. Update ignores help input while isLoadingHelpPage is set.
	/// </summary>
	private IEnumerator UpdateHelpScreen(int helpPageID) {
		isLoadingHelpPage = true;
		yield return null;
		
		string resourcesPath;
		
		// Select texture directory
		if(Screen.width >= 500)
			resourcesPath = "Menu/HD/";
		else
			resourcesPath = "Menu/LD/";
		
		// Play SFX
		if(audioSource != null && PlayerPrefs.GetInt("FX") == 1)
			audioSource.PlayOneShot(changeHelpPageSound);
		
		// Change textures
		menuWhiteScreen.spriteRenderer.material.mainTexture = Resources.Load(resourcesPath + "help_slides_0" + helpPageID) as Texture2D;
		
		// Change help messages UV offset
		Vector2 temp = Vector2.zero;
		// Page N puts the upper message at v 1 - 0.125N and the lower one at v 1 - 0.0625(2N+1),
		// one step below it.
		temp.y = 1 - helpPageID*0.0625f*2;
		menuHelpMessage01.spriteRenderer.material.mainTextureOffset = temp;
		temp = Vector2.zero;
		temp.y = 1 - (helpPageID*2 + 1)*0.0625f;
		menuHelpMessage02.spriteRenderer.material.mainTextureOffset = temp;
		
		yield return Resources.UnloadUnusedAssets();
		isLoadingHelpPage = false;
	}
	/// <summary>
	/// Same folder choice as the help screen. Update accepts no credits input until
	/// isLoadingCreditPage clears.
	/// </summary>
	private IEnumerator UpdateCreditsPage() {
		isLoadingCreditPage = true;
		yield return null;
		
		// Select texture directory
		string resourcesPath;
		if(Screen.width >= 500)
			resourcesPath = "Menu/HD/";
		else
			resourcesPath = "Menu/LD/";
		
		// Change texture
		menuWhiteScreen.spriteRenderer.material.mainTexture = Resources.Load(resourcesPath + "credits") as Texture2D;
		yield return Resources.UnloadUnusedAssets();
		
		isLoadingCreditPage = false;
	}
	
	// Translation
	private IEnumerator SetLanguage(string currentLanguage) {
		PlayerPrefs.SetString("Language", currentLanguage);
		isSettingLanguage = true;
		yield return null;
		
		// Select texture directories
		string resourcesPath;
		if(Screen.width < 500)
			resourcesPath = "Translation/" + currentLanguage + "/";
		else
			resourcesPath = "Translation/" + currentLanguage + "HD/";
		
		// Load new textures
		Texture2D buttons = Resources.Load(resourcesPath + "buttons") as Texture2D;
		Texture2D menus = Resources.Load(resourcesPath + "mainmenu") as Texture2D;
		Texture2D messages = Resources.Load(resourcesPath + "hudmsg") as Texture2D;
		Texture2D help = Resources.Load(resourcesPath + "help") as Texture2D;
		
		// Set textures to display elements
		MenuButton01.buttonRenderer.material.mainTexture = menus;
		MenuButton02.buttonRenderer.material.mainTexture = menus;
		MenuButton03.buttonRenderer.material.mainTexture = menus;
		MenuButton04.buttonRenderer.material.mainTexture = menus;
		menuTouchScreen.spriteRenderer.material.mainTexture = buttons;
		menuSelectLanguage.spriteRenderer.material.mainTexture = messages;
		// The help messages take the texture through sharedMaterial, so the change applies to
		// whatever material each renderer currently uses without creating a new per-renderer copy.
		menuHelpMessage01.spriteRenderer.sharedMaterial.mainTexture = help;
		menuHelpMessage02.spriteRenderer.sharedMaterial.mainTexture = help;
		
		yield return Resources.UnloadUnusedAssets();
		isSettingLanguage = false;
	}
	
	// Start menu sections
	private void StartFirstLaunch() {
		currentState = MenuState.FirstLaunch;
		
		menuSelectLanguage.Appear();
		menuFlagEN.Appear();
		menuFlagFR.Appear();
		menuFlagES.Appear();
		menuFlagDE.Appear();
		menuFlagJP.Appear();
		menuFlagKR.Appear();
		menuFlagCH.Appear();
		menuFlagCT.Appear();
	}
	private void EndFirstLaunch() {
		menuSelectLanguage.Disappear();
		menuFlagEN.Disappear();
		menuFlagFR.Disappear();
		menuFlagES.Disappear();
		menuFlagDE.Disappear();
		menuFlagJP.Disappear();
		menuFlagKR.Disappear();
		menuFlagCH.Disappear();
		menuFlagCT.Disappear();
	}
	/// <summary>
	/// The touch-screen message appears one second after the other elements, and taps are ignored
	/// until all four are active.
	/// </summary>
	private void StartMenu() {
		currentState = MenuState.Menu;
		
		menuBackground.Appear();
		menuBulba.Appear();
		menuTitle.Appear();
		menuTouchScreen.AppearAfterDelay(1.0f);
	}
	/// <summary>
	/// The background stays on screen and remains visible behind every later section.
	/// </summary>
	private void EndMenu() {
		menuBulba.Disappear();
		menuTitle.Disappear();
		menuTouchScreen.Disappear();
	}
	/// <summary>
	/// Offsets pick the Play, Help, Options and Credits labels and stack the buttons from y 1
	/// downwards. Buttons appear 0.05 seconds apart, and Update reads input only once button 04,
	/// the last to appear, is visible. GetFree is shown only while PluginManager.IsUnlocked is
	/// false.
	/// </summary>
	private void StartMainMenu() {
		// Set textures offset
		MenuButton01.buttonRenderer.material.mainTextureOffset = new Vector2(0.0f, 0.000f); //Play
		MenuButton02.buttonRenderer.material.mainTextureOffset = new Vector2(0.0f, 0.875f); //Help
		MenuButton03.buttonRenderer.material.mainTextureOffset = new Vector2(0.0f, 0.750f); //Options
		MenuButton04.buttonRenderer.material.mainTextureOffset = new Vector2(0.0f, 0.625f); //Credits
		
		// Set buttons position
		Vector2 tempPosition = new Vector2(0, FIRSTBUTTONY);
		MenuButton01.transform.position = tempPosition;
		tempPosition.y -= BUTTONOFFSETY;
		MenuButton02.transform.position = tempPosition;
		tempPosition.y -= BUTTONOFFSETY;
		MenuButton03.transform.position = tempPosition;
		tempPosition.y -= BUTTONOFFSETY;
		MenuButton04.transform.position = tempPosition;
		
		currentState = MenuState.MainMenu;
		MenuButton01.Appear();
		MenuButton02.AppearAfterDelay(0.05f);
		MenuButton03.AppearAfterDelay(0.10f);
		MenuButton04.AppearAfterDelay(0.15f);
		menuEVDENIX.Appear();
		if(!PluginManager.IsUnlocked) {
			menuGetFree.Appear();
		}
		menuGetFull.Appear();
	}
	private void EndMainMenu() {
		MenuButton01.Disappear();
		MenuButton02.Disappear();
		MenuButton03.Disappear();
		MenuButton04.Disappear();
		menuEVDENIX.Disappear();
		// Disappear is called on GetFree even when it was not shown because the game is unlocked.
		menuGetFree.Disappear();
		menuGetFull.Disappear();
	}
	/// <summary>
	/// The three buttons start at y 1 - 0.29 = 0.71, then 0.13 and -0.45, so they are centred on
	/// the span the four main buttons use. Button 04 stays hidden, and button 03 is retextured with
	/// offset (0.5, 0.5).
	/// </summary>
	private void StartOptionsMenu() {
		UpdateOptionsMenu();
		
		// Set textures offset
		MenuButton03.buttonRenderer.material.mainTextureOffset = new Vector2(0.50f, 0.5f); //Back
		
		// Set buttons position
		Vector2 tempPosition = new Vector2(0, FIRSTBUTTONY - BUTTONOFFSETY*0.5f);
		MenuButton01.transform.position = tempPosition;
		tempPosition.y -= BUTTONOFFSETY;
		MenuButton02.transform.position = tempPosition;
		tempPosition.y -= BUTTONOFFSETY;
		MenuButton03.transform.position = tempPosition;
	
		currentState = MenuState.OptionMenu;
		MenuButton01.Appear();
		MenuButton02.AppearAfterDelay(0.05f);
		MenuButton03.AppearAfterDelay(0.10f);
		menuNaviBack.Appear();
	}
	private void EndOptionsMenu() {
		MenuButton01.Disappear();
		MenuButton02.Disappear();
		MenuButton03.Disappear();
		menuNaviBack.Disappear();
	}
	/// <summary>
	/// Stores the current language before any flag is tapped so that it can be restored later.
	/// </summary>
	private void StartLanguagesMenu() {
		currentState = MenuState.LanguageMenu;
		menuSelectLanguage.Appear();
		menuFlagEN.Appear();
		menuFlagFR.Appear();
		menuFlagES.Appear();
		menuFlagDE.Appear();
		menuFlagJP.Appear();
		menuFlagKR.Appear();
		menuFlagCH.Appear();
		menuFlagCT.Appear();
		menuNaviBack.Appear();
		lastLanguage = PlayerPrefs.GetString("Language");
	}
	private void EndLanguagesMenu() {
		menuSelectLanguage.Disappear();
		menuFlagEN.Disappear();
		menuFlagFR.Disappear();
		menuFlagES.Disappear();
		menuFlagDE.Disappear();
		menuFlagJP.Disappear();
		menuFlagKR.Disappear();
		menuFlagCH.Disappear();
		menuFlagCT.Disappear();
		menuNaviBack.Disappear();
		// Next exists here only after a flag has been tapped in this session, so it is hidden only
		// if it became visible.
		if(menuNaviNext.IsVisible)
			menuNaviNext.Disappear();
	}
	/// <summary>
	/// Resets to page 0, so Back starts hidden while Next and Menu are shown.
	/// </summary>
	private void StartHelpMenu() {
		currentState = MenuState.HelpMenu;
		
		currentHelpPage = 0;
		StartCoroutine(UpdateHelpScreen(currentHelpPage));
		menuWhiteScreen.Appear();
		menuHelpMessage01.Appear();
		menuHelpMessage02.Appear();
		menuNaviNext.Appear();
		menuNaviMenu.Appear();
	}
	private void EndHelpMenu() {
		menuWhiteScreen.Disappear();
		menuHelpMessage01.Disappear();
		menuHelpMessage02.Disappear();
		menuNaviNext.Disappear();
		menuNaviBack.Disappear();
		menuNaviMenu.Disappear();
	}
	/// <summary>
	/// Clears the white screen's texture first so the previous help slide does not show while the
	/// credits texture loads.
	/// </summary>
	private void StartCreditsMenu() {
		currentState = MenuState.CreditsMenu;
		
		menuWhiteScreen.spriteRenderer.material.mainTexture = null;
		StartCoroutine(UpdateCreditsPage());
		menuWhiteScreen.Appear();
		menuNaviBack.Appear();
	}
	private void EndCreditsMenu() {
		menuWhiteScreen.Disappear();
		menuNaviBack.Disappear();
	}
	/// <summary>
	/// Switches to LaunchGame before yielding, so Update stops handling menu input at once and
	/// loads the next scene only after the introduction image is shown and isLoadingIntroduction
	/// clears.
	/// </summary>
	private IEnumerator StartGame() {
		currentState = MenuState.LaunchGame;
		isLoadingIntroduction = true;
		yield return null;
		
		string resourcesPath;
		
		// Select texture directory
		if(Screen.width >= 500)
			resourcesPath = "Menu/HD/";
		else
			resourcesPath = "Menu/LD/";
		
		Texture2D introductionTexture = Resources.Load(resourcesPath + "introduction") as Texture2D;
		LoadingPage.Instance.ChangeImage(introductionTexture);
		LoadingPage.Instance.Show();
		yield return Resources.UnloadUnusedAssets();
		
		isLoadingIntroduction = false;
	}
	
	// MonoBehaviour
	private void Awake() {
		// Initialize the menu
		StartCoroutine(InitializeMenu());
		// Reset sound and music option
		if(!PlayerPrefs.HasKey("Music"))
			PlayerPrefs.SetInt("Music", 1);
		if(!PlayerPrefs.HasKey("FX"))
			PlayerPrefs.SetInt("FX", 1);
		// Update Level sate
		if(PlayerPrefs.HasKey("LastLevelDone") && !PlayerPrefs.HasKey("Level0Done")) {
			// Unlock all level
			PlayerPrefs.SetInt("Level0Done", 1);
			PlayerPrefs.SetInt("Level1Done", 1);
			PlayerPrefs.SetInt("Level2Done", 1);
			PlayerPrefs.SetInt("Level3Done", 1);
			PlayerPrefs.SetInt("Level4Done", 1);
		}
	}
	/// <summary>
	/// Stops the music player when the Music preference is 0.
	/// </summary>
	private void Start() {
		if(PlayerPrefs.GetInt("Music") == 0)
			musicPlayer.Stop();
	}
	/// <summary>
	/// Each case either waits on a coroutine flag or on element visibility, or reads one input per
	/// frame.
	/// </summary>
	private void Update() {
		switch(currentState) {
			// Wide screens load HD textures first and then the language; narrow screens go
			// straight to the language textures.
			case MenuState.Intialization:
				if(!isInitializing) {
					if(Screen.width >= 500) {
						StartCoroutine(LoadHDTextures());
						currentState = MenuState.LoadingTexture;
					} else {
						if(PlayerPrefs.HasKey("Language")) {
							StartCoroutine(SetLanguage(PlayerPrefs.GetString("Language")));
							needLanguageInitialization = false;
						} else {
							StartCoroutine(SetLanguage("EN"));
							needLanguageInitialization = true;
						}
						currentState = MenuState.SettingLanguage;
					}
				}
				break;
			case MenuState.LoadingTexture:
				if(!isLoadingTextures) {
					if(PlayerPrefs.HasKey("Language")) {
						StartCoroutine(SetLanguage(PlayerPrefs.GetString("Language")));
						needLanguageInitialization = false;
					} else {
						StartCoroutine(SetLanguage("EN"));
						needLanguageInitialization = true;
					}
					currentState = MenuState.SettingLanguage;
				}
				break;
			// Hides the loading page and then opens the flag picker or the title screen, depending
			// on whether a language was already saved.
			case MenuState.SettingLanguage:
				if(!isSettingLanguage) {
					LoadingPage.Instance.Hide();
					if(needLanguageInitialization) {
						StartFirstLaunch();
					} else {
						StartMenu();
					}
				}
				break;
				
			// Any release while all four title elements are active dismisses them; once bulba,
			// title and message are inactive the main menu starts. Escape quits from this state at
			// any time.
			case MenuState.Menu:
				if(menuBackground.IsActive && menuBulba.IsActive && menuTitle.IsActive && menuTouchScreen.IsActive) {
					if(CheckInput().type == InputType.Ended) {
						EndMenu();
					}
				} else if(menuBulba.IsInactive && menuTitle.IsInactive && menuTouchScreen.IsInactive) {
					StartMainMenu();
				}
				if(Input.GetKey(KeyCode.Escape)) {
					Application.Quit();
				}
				break;
			// A tap must begin and end on the same button. The logo and purchase buttons act
			// without leaving the menu, while any other tag hides the menu and is kept in
			// lastTagHitted. Escape clears the tag, which makes the later empty-tag check quit the
			// application.
			case MenuState.MainMenu:
				if(MenuButton04.IsVisible) {
					InputInformation inputInformation = CheckInput();
					if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
						lastTagHitted = inputInformation.tag;
					} else if(inputInformation.type == InputType.Ended) {
						if(lastTagHitted != string.Empty) {
							if(lastTagHitted == inputInformation.tag) {
								if(lastTagHitted == menuEVDENIX.buttonTag) {
									Application.OpenURL("http://studio.example/mobile");
								} else if(lastTagHitted == menuGetFree.buttonTag) {
									PluginManager.TapjoyShowVirtualGoods();
								} else if(lastTagHitted == menuGetFull.buttonTag) {
									Application.OpenURL("https://play.google.com/store/apps/details?id=com.pelmevel.BulbaTheCatfull");
								} else {
									EndMainMenu();
								}
							}
						}
					} else if(Input.GetKey(KeyCode.Escape)) {
						lastTagHitted = string.Empty;
						EndMainMenu();
					}
				} else if(MenuButton01.IsInactive && MenuButton02.IsInactive && MenuButton03.IsInactive && MenuButton04.IsInactive) {
					if(lastTagHitted == MenuButton01.buttonTag) {
						StartCoroutine(StartGame());
					} else if(lastTagHitted == MenuButton02.buttonTag) {
						StartHelpMenu();
					} else if(lastTagHitted == MenuButton03.buttonTag) {
						StartOptionsMenu();
					} else if(lastTagHitted == MenuButton04.buttonTag) {
						StartCreditsMenu();
					} else if(lastTagHitted == string.Empty) {
						Application.Quit();
					} else {
						StartMainMenu();
					}
				}
				break;
			
			// Releasing on a flag saves and loads that language and hides the picker; the title
			// screen starts once the EN flag is inactive.
			case MenuState.FirstLaunch:
				if(menuFlagEN.IsVisible) {
					InputInformation inputInformation = CheckInput();
					if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
						lastTagHitted = inputInformation.tag;
					} else if(inputInformation.type == InputType.Ended) {
						if(lastTagHitted != string.Empty && lastTagHitted == inputInformation.tag) {
							StartCoroutine(SetLanguage(lastTagHitted));
							EndFirstLaunch();
						}
					}
				} else if(menuFlagEN.IsInactive) {
					StartMenu();
				}
				break;
				
			// Music and FX toggle between 0 and 1 with XOR 1, and the tag is cleared so that no
			// section change follows. Any other matched tag, meaning button 03 or the Back
			// navigation button, closes the options.
			case MenuState.OptionMenu:
				if(MenuButton03.IsVisible) {
					InputInformation inputInformation = CheckInput();
					if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
						lastTagHitted = inputInformation.tag;
					} else if(inputInformation.type == InputType.Ended) {
						if(lastTagHitted != string.Empty && lastTagHitted == inputInformation.tag) {
							if(lastTagHitted == MenuButton01.buttonTag) {
								PlayerPrefs.SetInt("Music", PlayerPrefs.GetInt("Music") ^ 1);
								lastTagHitted = string.Empty;
								UpdateOptionsMenu();
							} else if(lastTagHitted == MenuButton02.buttonTag) {
								PlayerPrefs.SetInt("FX", PlayerPrefs.GetInt("FX") ^ 1);
								lastTagHitted = string.Empty;
								UpdateOptionsMenu();
							} else {
								EndOptionsMenu();
							}
						}
					} else if(Input.GetKey(KeyCode.Escape)) {
						lastTagHitted = string.Empty;
						EndOptionsMenu();
					}
				} else if(MenuButton03.IsInactive) {
					if(lastTagHitted == MenuButton03.buttonTag) {
						StartLanguagesMenu();
					} else {
						StartMainMenu();
					}
				}
				break;
			// Tapping a flag loads that language at once as a preview and shows Next. Next keeps
			// the preview, while Back or Escape restores lastLanguage. Options reopen only after
			// isSettingLanguage clears, so the menu buttons get the new textures.
			case MenuState.LanguageMenu:
				if(menuFlagEN.IsVisible) {
					InputInformation inputInformation = CheckInput();
					if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
						lastTagHitted = inputInformation.tag;
					} else if(inputInformation.type == InputType.Ended) {
						if(lastTagHitted != string.Empty && lastTagHitted == inputInformation.tag) {
							if(lastTagHitted != menuNaviNext.buttonTag && lastTagHitted != menuNaviBack.buttonTag) {
								StartCoroutine(SetLanguage(lastTagHitted));
								if(menuNaviNext.IsInactive)
									menuNaviNext.Appear();
							} else {
								if(lastTagHitted == menuNaviBack.buttonTag)
									StartCoroutine(SetLanguage(lastLanguage));
								EndLanguagesMenu();
							}
						}
					} else if(Input.GetKey(KeyCode.Escape)) {
						lastTagHitted = menuNaviBack.buttonTag;
						StartCoroutine(SetLanguage(lastLanguage));
						EndLanguagesMenu();
					}
				} else if(menuFlagEN.IsInactive && menuNaviNext.IsInactive && menuNaviBack.IsInactive &&
				 (!isSettingLanguage)) {
					StartOptionsMenu();
				}
				break;
				
			// Input is read only while the white screen is active, no navigation button is
			// mid-transition and no page is loading; the break skips the exit check below.
			case MenuState.HelpMenu:
				if(menuWhiteScreen.IsActive) {
					if(menuNaviBack.IsVisible || menuNaviBack.IsInactive) {
						if(menuNaviNext.IsVisible || menuNaviNext.IsInactive) {
							if(menuNaviMenu.IsVisible || menuNaviMenu.IsInactive) {
								if(!isLoadingHelpPage) {
									InputInformation inputInformation = CheckInput();
									if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
										lastTagHitted = inputInformation.tag;
									} else if(inputInformation.type == InputType.Ended) {
										if(lastTagHitted != string.Empty && lastTagHitted == inputInformation.tag) {
											if(lastTagHitted == menuNaviNext.buttonTag) {
												// Pages run from 0 to 7: reaching page 1 shows Back
												// and reaching page 7 hides Next.
												currentHelpPage++;
												if(currentHelpPage == 1)
													menuNaviBack.Appear();
												if(currentHelpPage == 7)
													menuNaviNext.Disappear();
												StartCoroutine(UpdateHelpScreen(currentHelpPage));
											} else if(lastTagHitted == menuNaviBack.buttonTag) {
												// Going back to page 0 hides Back, and returning to
												// page 6 shows Next again.
												currentHelpPage--;
												if(currentHelpPage == 0)
													menuNaviBack.Disappear();
												if(currentHelpPage == 6)
													menuNaviNext.Appear();
												StartCoroutine(UpdateHelpScreen(currentHelpPage));
											} else if(lastTagHitted == menuNaviMenu.buttonTag) {
												EndHelpMenu();
											}
										}
									} else if(Input.GetKey(KeyCode.Escape)) {
										lastTagHitted = menuNaviMenu.buttonTag;
										EndHelpMenu();
									}
									break;
								}
							}
						}
					}
				}
				// All three navigation buttons are inactive only after EndHelpMenu has finished
				// hiding them.
				if(menuNaviBack.IsInactive && menuNaviMenu.IsInactive && menuNaviNext.IsInactive) {
					StartMainMenu();
				}
				break;
			case MenuState.CreditsMenu:
				// Only the Back navigation button closes the credits, and only once the page
				// texture has loaded.
				if(menuWhiteScreen.IsActive && menuNaviBack.IsVisible && !isLoadingCreditPage) {
					InputInformation inputInformation = CheckInput();
					if(inputInformation.type == InputType.Began || inputInformation.type == InputType.Moved) {
						lastTagHitted = inputInformation.tag;
					} else if(inputInformation.type == InputType.Ended) {
						if(lastTagHitted != string.Empty && lastTagHitted == inputInformation.tag &&
						 lastTagHitted == menuNaviBack.buttonTag) {
							EndCreditsMenu();
						}
					} else if(Input.GetKey(KeyCode.Escape)) {
						EndCreditsMenu();
					}
				} else if(menuNaviBack.IsInactive) {
					StartMainMenu();
				}
				break;
			// Sets IsFromMenu to 1 before loading build index 1, once the introduction image is
			// up.
			case MenuState.LaunchGame:
				if(!isLoadingIntroduction) {
					PlayerPrefs.SetInt("IsFromMenu", 1);
					Application.LoadLevel(1);
				}
				break;
		}
	}
}
