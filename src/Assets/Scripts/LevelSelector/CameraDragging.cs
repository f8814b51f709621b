/*
 * Lets the player drag the level-selector camera sideways with touch or mouse and fling it so it
 * keeps drifting after release. Each frame, CheckInput reads one input event and raycasts it
 * against the "Active" layer to find buttons or level signs. Update then moves the camera,
 * clamping it to LevelSelector's MinimumX–MaximumX range, and copies its x into CameraFollower's
 * target so the character walks after it. Buttons and signs act on release only when the release
 * lands on the same tag that was under the pointer at press time. lastInputInformation carries the
 * previous frame's position and sign ID, which drag deltas and change detection need.
 */
using UnityEngine;

public class CameraDragging : MonoBehaviour
{
    private struct InputInformation
    {
        public CameraDragging.InputType type;

        public Vector2 screenPosition;

        public string tag;

        public int pancarteID;
    }

    private enum InputType
    {
        Began,
        Moved,
        Ended,
        Idle
    }

    /// <summary>
    /// Seconds after the last captured drag movement beyond which a release no longer flings the
    /// camera. If the pointer is held still for longer before lifting, there is no drift.
    /// </summary>
    private const float touchSensibilityDelay = 0.15f;

    public float cameraSpeed = 1f;

    public float cameraSmoothing = 1f;

    /// <summary>
    /// Rate at which the fling speed decays toward zero while no input is present.
    /// </summary>
    public float speedSmothing = 10f;

    private float currentSpeed;

    private CameraFollower mainPlayer;

    /// <summary>
    /// Fling speed applied per Idle frame. It is set from the last significant drag delta and
    /// zeroed at the bounds or after the delay.
    /// </summary>
    private float xMovement;

    /// <summary>
    /// When true, currentTime counts up every frame. A press start clears it and stops the count.
    /// </summary>
    private bool xMovementCaptured;

    private float currentTime;

    private static CameraDragging instance;

    /// <summary>
    /// Tag under the pointer when the current press began. Release actions compare against it, and
    /// it is emptied after every release.
    /// </summary>
    private string lastTagHitted;

    private CameraDragging.InputInformation lastInputInformation;

    public static CameraDragging Instance
    {
        get
        {
            return CameraDragging.instance;
        }
    }

    /// <summary>
    /// True only when the camera sits exactly on MaximumX, which the clamping in Update produces
    /// whenever a move would pass it.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            return base.transform.position.x == LevelSelector.Instance.MaximumX;
        }
    }

    private void Awake()
    {
        CameraDragging.instance = this;
        this.currentSpeed = 0f;
    }

    private void Start()
    {
        this.mainPlayer = GameObject.FindWithTag("Player").GetComponentInChildren<CameraFollower>();
    }

    /// <summary>
    /// Returns the buttonTag of a hit Button, "Pancarte" for a hit level sign, or an empty string.
    /// Presses are triggered on Began, or on Moved when the pointer slides onto a different button
    /// or sign, but never on Ended.
    /// </summary>
    private string CastRayButton(Vector2 position, CameraDragging.InputType inputType, ref int pancarteID)
    {
        RaycastHit hitInfo;
        int mask = 1 << LayerMask.NameToLayer("Active");
        // The ray starts at the near-plane point under the pointer and points away from the camera
        // position, so it follows the view ray through that pixel for 30 units.
        Vector3 rayOrigin = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.nearClipPlane));
        Vector3 rayDirection = rayOrigin - Camera.main.transform.position;
        if (Debug.isDebugBuild)
        {
            Debug.DrawRay(rayOrigin, rayDirection.normalized * 30f, Color.red);
        }
        if (Physics.Raycast(rayOrigin, rayDirection, out hitInfo, 30f, mask))
        {
            Button button = hitInfo.collider.GetComponent<Button>();
            if (button != null)
            {
                if (inputType != CameraDragging.InputType.Ended)
                {
                    if (button.buttonTag != this.lastTagHitted || inputType == CameraDragging.InputType.Began)
                    {
                        button.Press();
                    }
                }
                return button.buttonTag;
            }
            PancarteStatus pancarte = hitInfo.collider.GetComponent<PancarteStatus>();
            if (pancarte != null)
            {
                if (inputType != CameraDragging.InputType.Ended)
                {
                    // pancarteID holds the previous frame's sign ID on entry, so a press fires
                    // only when the pointer reaches a new sign or a press starts. Sign 60 reacts
                    // only once the last level is unlocked.
                    if (pancarteID != pancarte.ID || inputType == CameraDragging.InputType.Began)
                    {
                        if (SaveManager.Instance.IsLastLevelUnlocked || pancarte.ID != 60)
                        {
                            LevelSelector.Instance.PressPancarte(pancarte.ID);
                        }
                    }
                }
                // The hit sign's ID is written back through the ref, and Update compares it with
                // the previous frame on release.
                pancarteID = pancarte.ID;
                return "Pancarte";
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Reports one event per frame. The first touch in Began, Moved, Ended or Canceled wins, and
    /// stationary touches are skipped. Canceled counts as Ended. With no such touch, the left mouse
    /// button is checked as down, held, then up; otherwise the result is Idle with default fields.
    /// </summary>
    private CameraDragging.InputInformation CheckInput()
    {
        CameraDragging.InputInformation result = default(CameraDragging.InputInformation);
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; i++)
        {
            Touch touch = touches[i];
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    result.type = CameraDragging.InputType.Began;
                    result.screenPosition = touch.position;
                    // Seeding with last frame's sign ID lets CastRayButton tell whether the
                    // pointer moved onto a different sign.
                    result.pancarteID = this.lastInputInformation.pancarteID;
                    result.tag = this.CastRayButton(touch.position, result.type, ref result.pancarteID);
                    return result;
                case TouchPhase.Moved:
                    result.type = CameraDragging.InputType.Moved;
                    result.screenPosition = touch.position;
                    result.pancarteID = this.lastInputInformation.pancarteID;
                    result.tag = this.CastRayButton(touch.position, result.type, ref result.pancarteID);
                    return result;
                case TouchPhase.Ended:
                    result.type = CameraDragging.InputType.Ended;
                    result.screenPosition = touch.position;
                    result.pancarteID = this.lastInputInformation.pancarteID;
                    result.tag = this.CastRayButton(touch.position, result.type, ref result.pancarteID);
                    return result;
                case TouchPhase.Canceled:
                    result.type = CameraDragging.InputType.Ended;
                    result.screenPosition = touch.position;
                    result.pancarteID = this.lastInputInformation.pancarteID;
                    result.tag = this.CastRayButton(touch.position, result.type, ref result.pancarteID);
                    return result;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            result.type = CameraDragging.InputType.Began;
            result.screenPosition = Input.mousePosition;
            result.pancarteID = this.lastInputInformation.pancarteID;
            result.tag = this.CastRayButton(Input.mousePosition, result.type, ref result.pancarteID);
            return result;
        }
        if (Input.GetMouseButton(0))
        {
            result.type = CameraDragging.InputType.Moved;
            result.screenPosition = Input.mousePosition;
            result.pancarteID = this.lastInputInformation.pancarteID;
            result.tag = this.CastRayButton(Input.mousePosition, result.type, ref result.pancarteID);
            return result;
        }
        if (Input.GetMouseButtonUp(0))
        {
            result.type = CameraDragging.InputType.Ended;
            result.screenPosition = Input.mousePosition;
            result.pancarteID = this.lastInputInformation.pancarteID;
            result.tag = this.CastRayButton(Input.mousePosition, result.type, ref result.pancarteID);
            return result;
        }
        result.type = CameraDragging.InputType.Idle;
        return result;
    }

    private void Update()
    {
        // Input is ignored until both the GUI and the selector report ready. lastInputInformation
        // is not updated during that time either.
        if (!LevelSelectorGui.Instance.IsReady || !LevelSelector.Instance.IsReady)
        {
            return;
        }
        CameraDragging.InputInformation inputInformation = this.CheckInput();
        if (this.xMovementCaptured)
        {
            this.currentTime += Time.deltaTime;
        }
        switch (inputInformation.type)
        {
            case CameraDragging.InputType.Moved:
            {
                Vector3 position = base.transform.position;
                // The camera moves opposite to the finger, with a divisor of 4. For example, a
                // drag from x=200 to x=160 moves the camera +10 units with cameraSpeed 1.
                this.currentSpeed = (this.lastInputInformation.screenPosition.x - inputInformation.screenPosition.x) / 4f * this.cameraSpeed;
                position.x += this.currentSpeed;
                if (position.x < LevelSelector.Instance.MinimumX)
                {
                    position.x = LevelSelector.Instance.MinimumX;
                }
                if (position.x > LevelSelector.Instance.MaximumX)
                {
                    position.x = LevelSelector.Instance.MaximumX;
                }
                base.transform.position = position;
                // Resetting firstLaunch lets CameraFollower choose its facing from the movement
                // direction from now on.
                this.mainPlayer.mTargetPositionX = base.transform.position.x;
                this.mainPlayer.firstLaunch = false;
                // Inside the bounds, deltas beyond ±0.15 are kept as fling speed and restart the
                // timer. At either bound the fling is cleared, so the camera does not drift into
                // the clamp.
                if (this.mainPlayer.mTargetPositionX > LevelSelector.Instance.MinimumX && this.mainPlayer.mTargetPositionX < LevelSelector.Instance.MaximumX)
                {
                    float dragMovement = (this.lastInputInformation.screenPosition.x - inputInformation.screenPosition.x) / 4f;
                    if (dragMovement < -0.15f || dragMovement > 0.15f)
                    {
                        this.xMovement = dragMovement;
                        this.currentTime = 0f;
                        this.xMovementCaptured = true;
                    }
                }
                else
                {
                    this.xMovement = 0f;
                    this.currentTime = 0f;
                    this.xMovementCaptured = true;
                }
                break;
            }
            case CameraDragging.InputType.Ended:
                // A button action fires only if press and release hit the same tag. For signs, the
                // ID must also match the previous frame. Sign 60 loads only once the last level is
                // unlocked.
                if (inputInformation.tag == "NaviCancel" && this.lastTagHitted == inputInformation.tag)
                {
                    LevelSelector.Instance.LoadLevel(0);
                }
                else if (inputInformation.tag == "GetFree" && this.lastTagHitted == inputInformation.tag)
                {
                    PluginManager.TapjoyShowVirtualGoods();
                }
                else if (inputInformation.tag == "GetFull" && this.lastTagHitted == inputInformation.tag)
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.pelmevel.BulbaTheCatfull");
                }
                else if (inputInformation.tag == "Pancarte" && inputInformation.pancarteID == this.lastInputInformation.pancarteID && this.lastTagHitted == inputInformation.tag)
                {
                    if (SaveManager.Instance.IsLastLevelUnlocked || inputInformation.pancarteID != 60)
                    {
                        LevelSelector.Instance.LoadLevel(inputInformation.pancarteID);
                    }
                }
                else if (this.mainPlayer.mTargetPositionX > LevelSelector.Instance.MinimumX && this.mainPlayer.mTargetPositionX < LevelSelector.Instance.MaximumX)
                {
                    float dragMovement = (this.lastInputInformation.screenPosition.x - inputInformation.screenPosition.x) / 4f;
                    if (dragMovement < -0.15f || dragMovement > 0.15f)
                    {
                        this.xMovement = dragMovement;
                        this.currentTime = 0f;
                        this.xMovementCaptured = true;
                    }
                }
                else
                {
                    this.xMovement = 0f;
                    this.currentTime = 0f;
                    this.xMovementCaptured = true;
                }
                // If the last significant movement is older than 0.15 s, the release does not
                // fling.
                if (this.currentTime > touchSensibilityDelay)
                {
                    this.xMovement = 0f;
                }
                this.lastTagHitted = string.Empty;
                break;
            case CameraDragging.InputType.Began:
                this.lastTagHitted = inputInformation.tag;
                // A new press stops any fling timing until the next significant movement.
                this.currentTime = 0f;
                this.xMovementCaptured = false;
                break;
            case CameraDragging.InputType.Idle:
                // A fling continues while its speed exceeds ±0.15. Each frame it is lerped toward
                // 0 by deltaTime·speedSmothing. At 60 fps and the default 10, that is about 17%
                // per frame, so 6 becomes 5, then about 4.2.
                if (this.xMovement < -0.15f || this.xMovement > 0.15f)
                {
                    Vector3 position = base.transform.position;
                    position.x += this.xMovement * this.cameraSpeed;
                    this.xMovement = Mathf.Lerp(this.xMovement, 0f, Time.deltaTime * this.speedSmothing);
                    if (position.x < LevelSelector.Instance.MinimumX)
                    {
                        position.x = LevelSelector.Instance.MinimumX;
                    }
                    if (position.x > LevelSelector.Instance.MaximumX)
                    {
                        position.x = LevelSelector.Instance.MaximumX;
                    }
                    base.transform.position = position;
                    this.mainPlayer.mTargetPositionX = base.transform.position.x;
                    this.mainPlayer.firstLaunch = false;
                }
                break;
        }
        // Escape is polled every frame while held, not just on press.
        if (Input.GetKey(KeyCode.Escape))
        {
            LevelSelector.Instance.LoadLevel(0);
        }
        // Stored last so that the next frame's deltas and sign comparisons use this frame's
        // values.
        this.lastInputInformation = inputInformation;
    }
}
