/*
 * Runs the in-level pause menu as a state machine driven from Update. Start launches Initialize,
 * which instantiates and places the menu sprites, the buttons and the pause button. Update then
 * starts SetLanguage and, on screens at least 500 pixels wide, LoadHDTextures, each only after the
 * previous coroutine has cleared its busy flag. In Idle, a tap released on the pause button,
 * Escape, or the application being paused opens the menu. In Menu, a release on any button makes
 * the menu disappear, and once it is gone the last tag hit chooses between resume, retry and
 * loading scene 1.
 */
using UnityEngine;
using System.Collections;

public class PauseManager : MonoBehaviour {

    /// <summary>
    /// Phase of the first touch or the left mouse button for one frame; Idle means there was no
    /// relevant input.
    /// </summary>
    private enum InputType
    {
        Began,
        Moved,
        Ended,
        Idle
    }

    private struct InputInformation
    {
        public InputType type;
        public Vector2 screenPosition;
        public string tag;
    }

    /// <summary>
    /// The loading states run Initialization, LanguageSetting, LoadingHDTextures in that order,
    /// whatever their numeric values.
    /// </summary>
    private enum MenuState
    {
        Initialization = -2,
        LanguageSetting = -1,
        LoadingHDTextures = -3,
        Idle = 0,
        Menu = 1
    }

    /// <summary>
    /// Tag under the pointer at the last Began or Moved input. A release counts as a click only
    /// when it lands on the same tag, so dragging off a button cancels it.
    /// </summary>
    private string lastTagHitted;

    private static PauseManager instance;

    public Transform buttonPrefab;
    private Button buttonResume;
    private Button buttonRetry;
    private Button buttonQuit;

    public Transform pauseButtonPrefab;
    private ButtonOffset pauseButtonOffset;

    private bool isPaused;
    private MenuState currentState;
    private int mMenuSelect;
    private Texture2D menus;
    private Texture2D messages;

    public Transform pauseMessage01Prefab;
    public Transform pauseMessage02Prefab;
    public Transform pauseMessage03Prefab;
    public Transform pauseBackgroundPrefab;
    private SpriteInAndOut pauseMessage01;
    private SpriteInAndOut pauseMessage02;
    private SpriteInAndOut pauseMessage03;
    private SpriteInAndOut pauseBackground;

    bool isSettingLanguage;
    bool isInitializing;
    bool isLoadingHDTextures;

    public static PauseManager Instance
    {
        get { return instance; }
    }

    public bool IsReady
    {
        get
        {
            // False while any of the loading states is still in progress.
            return currentState == MenuState.Idle || currentState == MenuState.Menu;
        }
    }

    /// <summary>
    /// Casts from the near-clip point away from the camera, up to 20 units, against the "Active"
    /// layer only. Returns the tag of the Button or ButtonOffset hit, or an empty string.
    /// </summary>
    string CastRayButton(Vector2 position, InputType inputType)
    {
        RaycastHit hit = new RaycastHit();
        int layerMask = 1 << LayerMask.NameToLayer("Active");

        Vector3 nearClip = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y,
                                                    Camera.main.nearClipPlane));
        Vector3 direction = nearClip - Camera.main.transform.position;

        if (Debug.isDebugBuild)
            Debug.DrawRay(nearClip, direction.normalized * 3.85f, Color.red);

        if (Physics.Raycast(nearClip, direction, out hit, 20, layerMask))
        {
            Button button = hit.collider.GetComponent<Button>();
            if (button != null)
            {
                // Presses on Began, or on Moved when the pointer slides onto a different button.
                // Holding still on one button does not press it again each frame, and a release
                // never presses.
                if (inputType != InputType.Ended && (button.buttonTag != lastTagHitted || inputType == InputType.Began))
                    button.Press();

                return button.buttonTag;
            }
            else
            {
                // Checked only when the hit collider has no Button component.
                ButtonOffset buttonOffset = hit.collider.GetComponent<ButtonOffset>();
                if (buttonOffset != null)
                {
                    if (inputType != InputType.Ended && (buttonOffset.buttonTag != lastTagHitted || inputType == InputType.Began))
                        buttonOffset.Press();

                    return buttonOffset.buttonTag;
                }
            }
        }

        return string.Empty;
    }

    private InputInformation CheckInput()
    {
        InputInformation information = new InputInformation();

        // Only the first touch in the Began, Moved or Ended phase is used; stationary and
        // cancelled touches are skipped. Touches take priority over the mouse.
        foreach (Touch touch in Input.touches)
        {
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    information.type = InputType.Began;
                    information.screenPosition = touch.position;
                    information.tag = CastRayButton(touch.position, information.type);
                    return information;
                case TouchPhase.Moved:
                    information.type = InputType.Moved;
                    information.screenPosition = touch.position;
                    information.tag = CastRayButton(touch.position, information.type);
                    return information;
                case TouchPhase.Ended:
                    information.type = InputType.Ended;
                    information.screenPosition = touch.position;
                    information.tag = CastRayButton(touch.position, information.type);
                    return information;
                default: break;
            }
        }

        // GetMouseButton is also true on the press frame, so the button-down check must come first
        // to report Began.
        if (Input.GetMouseButtonDown(0))
        {
            information.type = InputType.Began;
            information.screenPosition = Input.mousePosition;
            information.tag = CastRayButton(Input.mousePosition, information.type);
            return information;
        }
        if (Input.GetMouseButton(0))
        {
            information.type = InputType.Moved;
            information.screenPosition = Input.mousePosition;
            information.tag = CastRayButton(Input.mousePosition, information.type);
            return information;
        }
        if (Input.GetMouseButtonUp(0))
        {
            information.type = InputType.Ended;
            information.screenPosition = Input.mousePosition;
            information.tag = CastRayButton(Input.mousePosition, information.type);
            return information;
        }

        // No tag is set for Idle, so it stays null.
        information.type = InputType.Idle;
        return information;
    }

    /**
     * Chargement des différents assets pour le menu pause
     **/
    IEnumerator Initialize()
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so the flag is already
        // true when Update next checks it.
        isInitializing = true;
        yield return null;

        Transform newObject = Instantiate(pauseMessage01Prefab) as Transform;
        pauseMessage01 = newObject.GetComponent<SpriteInAndOut>();

        newObject = Instantiate(pauseMessage02Prefab) as Transform;
        pauseMessage02 = newObject.GetComponent<SpriteInAndOut>();

        newObject = Instantiate(pauseMessage03Prefab) as Transform;
        pauseMessage03 = newObject.GetComponent<SpriteInAndOut>();

        newObject = Instantiate(buttonPrefab) as Transform;
        buttonResume = newObject.GetComponent<Button>();

        newObject = Instantiate(buttonPrefab) as Transform;
        buttonRetry = newObject.GetComponent<Button>();

        newObject = Instantiate(buttonPrefab) as Transform;
        buttonQuit = newObject.GetComponent<Button>();

        newObject = Instantiate(pauseBackgroundPrefab) as Transform;
        pauseBackground = newObject.GetComponent<SpriteInAndOut>();

        Transform pauseButton = Instantiate(pauseButtonPrefab) as Transform;

        //On demande l'offset du mainTexture pour le différentier
        pauseMessage02.spriteRenderer.material.mainTextureOffset
            = new Vector2(((Application.loadedLevel - 1) / 10) * 0.1f, 0);
        // Because of integer division, the offset above steps once every ten levels while this one
        // steps every level. For example, loadedLevel 13 gives 0.1 above and 1.2 here.
        pauseMessage03.spriteRenderer.material.mainTextureOffset
            = new Vector2((Application.loadedLevel - 1) * 0.1f, 0);

        buttonResume.buttonRenderer.material.mainTextureOffset = new Vector3(0.5f, 0.25f);
        buttonRetry.buttonRenderer.material.mainTextureOffset = new Vector3(0.5f, 3 / 8.0f);
        buttonQuit.buttonRenderer.material.mainTextureOffset = new Vector3(0.5f, 1 / 8.0f);

        // Nothing after this yields, so the placement code below still finishes in this same
        // frame.
        isInitializing = false;

        pauseMessage01.transform.parent = transform;
        // Every menu part is parented to this object at depth 3 and turned 180 degrees about y.
        pauseMessage01.transform.localPosition = new Vector3(-0.5f, 1, 3);
        pauseMessage01.transform.localRotation = Quaternion.Euler(0, 180, 0);

        pauseMessage02.transform.parent = transform;
        pauseMessage02.transform.localPosition = new Vector3(0.5f, 1, 3);
        pauseMessage02.transform.localRotation = Quaternion.Euler(0, 180, 0);

        pauseMessage03.transform.parent = transform;
        pauseMessage03.transform.localPosition = new Vector3(0.725f, 1, 3);
        pauseMessage03.transform.localRotation = Quaternion.Euler(0, 180, 0);

        pauseBackground.transform.parent = transform;
        pauseBackground.transform.localPosition = new Vector3(0, 0, 3);
        pauseBackground.transform.localRotation = Quaternion.Euler(0, 180, 0);

        buttonQuit.transform.parent = transform;
        buttonQuit.transform.localPosition = new Vector3(0, -1, 3);
        buttonQuit.transform.localRotation = Quaternion.Euler(0, 180, 0);

        buttonResume.transform.parent = transform;
        buttonResume.transform.localPosition = new Vector3(0, 0.2f, 3);
        buttonResume.transform.localRotation = Quaternion.Euler(0, 180, 0);

        buttonRetry.transform.parent = transform;
        buttonRetry.transform.localPosition = new Vector3(0, -0.4f, 3);
        buttonRetry.transform.localRotation = Quaternion.Euler(0, 180, 0);

        //Le bouton pause a besoin de réferences à la scene pour être initialisé
        pauseButton.parent = transform;

        // Screen point (width, 0) is the bottom-right corner; at depth 3 it lands 3 units in front
        // of the camera. The lines below then shift it by 0.35 and 0.22 on the parent's local
        // axes.
        Vector3 pauseButtonPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 3));
        pauseButton.position = pauseButtonPosition;

        pauseButtonPosition = pauseButton.localPosition;
        pauseButtonPosition.x -= 0.35f;
        pauseButtonPosition.y += 0.22f;
        pauseButton.localPosition = pauseButtonPosition;
        pauseButton.localRotation = Quaternion.Euler(-90, 180, 0);

        // LoadHDTextures and the Idle state both use this reference, and Update starts them only
        // after this coroutine ends.
        pauseButtonOffset = pauseButton.GetComponentInChildren<ButtonOffset>();
    }

    /**
     * Chargement de la langue précedemment choisi dans le menu principal, à partir
     * de la pref key "Language"
     */
    IEnumerator SetLanguage()
    {
        isSettingLanguage = true;
        yield return null;

        string currentLanguage = PlayerPrefs.GetString("Language");
        string resourcesPath;

        //5" avec résolution petite
        if (Screen.width < 500)
        {
            // Screens narrower than 500 pixels use the plain folder, while wider ones append HD to
            // the language name. This is the same 500-pixel test Update uses to decide on
            // LoadHDTextures.
            resourcesPath = "Translation/" + currentLanguage + "/";
        }
        else
        {
            resourcesPath = "Translation/" + currentLanguage + "HD/";
        }

        menus = Resources.Load(resourcesPath + "mainmenu") as Texture2D;
        pauseMessage01.spriteRenderer.material.mainTexture = Resources.Load(resourcesPath + "messages") as Texture2D;

        buttonQuit.buttonRenderer.material.mainTexture = menus;
        buttonResume.buttonRenderer.material.mainTexture = menus;
        buttonRetry.buttonRenderer.material.mainTexture = menus;

        // The tags are set here, so no menu button can match a click before this state finishes.
        buttonQuit.buttonTag = "ButtonQuit";
        buttonResume.buttonTag = "ButtonResume";
        buttonRetry.buttonTag = "ButtonRetry";

        // Waiting on the unload keeps the state from advancing until unused assets are released.
        yield return Resources.UnloadUnusedAssets();

        isSettingLanguage = false;
    }

    IEnumerator LoadHDTextures()
    {
        isLoadingHDTextures = true;
        yield return null;

        Texture2D texture = Resources.Load("Game/numbers") as Texture2D;
        pauseMessage02.spriteRenderer.material.mainTexture = texture;
        pauseMessage03.spriteRenderer.material.mainTexture = texture;

        Texture2D pauseTexture = Resources.Load("Game/pause") as Texture2D;
        pauseButtonOffset.buttonRenderer.material.mainTexture = pauseTexture;

        yield return Resources.UnloadUnusedAssets();

        isLoadingHDTextures = false;
    }

    /// <summary>
    /// Opens the menu: hides the tips and sushi count, pauses the level and shows the buttons 0.1 s
    /// apart. The pause button is deactivated until resume or retry reactivates it.
    /// </summary>
    private void StartPauseMenu()
    {
        GameHUD.Instance.HideTips();

        // Mettre le jeu en pause
        LevelStatus.Instance.PauseGame();

        isPaused = !isPaused;

        currentState = MenuState.Menu;

        buttonResume.Appear();
        buttonRetry.AppearAfterDelay(0.1f);
        buttonQuit.AppearAfterDelay(0.2f);
        pauseButtonOffset.Inactivate();

        pauseMessage01.Appear();
        pauseMessage02.Appear();
        pauseMessage03.Appear();
        pauseBackground.Appear();

        GameHUD.Instance.HideSushiCount();
    }

    /// <summary>
    /// Only starts the disappear effects; the chosen action runs later in Update, once buttonQuit
    /// reports inactive.
    /// </summary>
    private void EndOptionMenu()
    {
        buttonResume.Disappear();
        buttonRetry.Disappear();
        buttonQuit.Disappear();

        pauseMessage01.Disappear();
        pauseMessage02.Disappear();
        pauseMessage03.Disappear();

        pauseBackground.Disappear();

        GameHUD.Instance.ShowSushiCount();
    }


    /// <summary>
    /// Shows or hides the background sprite alone, without the buttons or messages.
    /// </summary>
    public void ShowBackground()
    {
        pauseBackground.Appear();
    }

    public void HideBackground()
    {
        pauseBackground.Disappear();
    }

    void Awake()
    {
        instance = this;

        isPaused = false;
    }

    void Start()
    {
        currentState = MenuState.Initialization;
        StartCoroutine(Initialize());
    }

    void Update()
    {
        switch (currentState)
        {
            case MenuState.Initialization:
                if (isInitializing)
                    return;

                // Each state starts the next coroutine only after the previous one has cleared its
                // flag. SetLanguage and LoadHDTextures use objects that Initialize creates.
                currentState = MenuState.LanguageSetting;
                StartCoroutine(SetLanguage());

                break;

            case MenuState.LanguageSetting:
                if (isSettingLanguage)
                    return;

                if (Screen.width >= 500)
                {
                    currentState = MenuState.LoadingHDTextures;
                    StartCoroutine(LoadHDTextures());
                }
                else
                {
                    currentState = MenuState.Idle;
                }

                break;

            case MenuState.LoadingHDTextures:
                if (isLoadingHDTextures)
                    return;

                currentState = MenuState.Idle;

                break;

            case MenuState.Idle:
                // While something else has paused the level, the pause button is hidden and input
                // is ignored. The button returns as soon as the level is unpaused.
                if (LevelStatus.Instance.IsPaused)
                {
                    if (pauseButtonOffset.IsVisible)
                    {
                        GameHUD.Instance.HideTips();
                        pauseButtonOffset.Inactivate();
                    }

                    return;
                }
                else if (!pauseButtonOffset.IsVisible)
                {
                    GameHUD.Instance.ShowTips();
                    pauseButtonOffset.Activate();
                }

                // No pause input is read while FallInWaterManager is active.
                if (FallInWaterManager.Instance.IsActive)
                    return;

                InputInformation input = CheckInput();
                if (input.type == InputType.Began || input.type == InputType.Moved)
                {
                    lastTagHitted = input.tag;
                }
                else if (input.type == InputType.Ended)
                {
                    // Opens the menu only when both press and release hit the pause button's tag.
                    if (lastTagHitted != string.Empty && lastTagHitted == input.tag && lastTagHitted == pauseButtonOffset.buttonTag)
                    {
                        StartPauseMenu();
                    }
                }
                else if (Input.GetKey(KeyCode.Escape))
                {
                    // Escape is checked only in frames with no touch or mouse input, and GetKey
                    // stays true while the key is held.
                    StartPauseMenu();
                }

                break;

            case MenuState.Menu:
                // Input is read only while buttonQuit reports IsVisible, so clicks during the
                // appear effect are ignored.
                if (buttonQuit.IsVisible)
                {
                    InputInformation inputOption = CheckInput();
                    if (inputOption.type == InputType.Began || inputOption.type == InputType.Moved)
                    {
                        lastTagHitted = inputOption.tag;
                    }
                    else if (inputOption.type == InputType.Ended)
                    {
                        // Any matched button closes the menu; which one it was stays in
                        // lastTagHitted for the branch below.
                        if (lastTagHitted != string.Empty && lastTagHitted == inputOption.tag)
                        {
                            EndOptionMenu();
                        }
                    }
                    else if (Input.GetKey(KeyCode.Escape))
                    {
                        lastTagHitted = buttonResume.buttonTag; // ça permet de faire comme si on appuyait sur le bouton continuer
                        EndOptionMenu();
                    }
                }
                else if (buttonQuit.IsInactive)
                {
                    GameHUD.Instance.ShowTips();
                    // Runs once buttonQuit reports inactive after disappearing. Resume and retry
                    // both make the same PauseGame call that opening the menu made.
                    if (lastTagHitted == buttonResume.buttonTag)
                    {
                        currentState = MenuState.Idle;

                        pauseButtonOffset.Activate();

                        ControllerManager.Instance.CalibrateAccelerometer();

                        LevelStatus.Instance.PauseGame();
                    }
                    else if (lastTagHitted == buttonRetry.buttonTag)
                    {
                        pauseButtonOffset.Activate();

                        currentState = MenuState.Idle;

                        LevelStatus.Instance.PauseGame();

                        // Retry makes the PauseGame call first, then kills the player.
                        PlayerStatus.Instance.Kill();
                    }
                    else
                    {
                        // Any other tag, including the quit button, shows the loading page if one
                        // exists and loads scene index 1.
                        if (LoadingPage.Instance != null)
                            LoadingPage.Instance.Show();

                        Application.LoadLevel(1);
                    }
                }
                break;
        }
    }

    void OnApplicationPause(bool isPause)
    {
        // Opens the pause menu when the application is paused, unless the level is already paused.
        if (isPause && !LevelStatus.Instance.IsPaused)
        {
            StartPauseMenu();
        }
    }
}
