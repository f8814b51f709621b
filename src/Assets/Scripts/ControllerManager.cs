/*
 * Drives a bouncing player character: each frame it reads tilt or keyboard input, integrates
 * gravity, starts a new jump whenever the character is grounded, moves the CharacterController and
 * makes the main camera and a ground shadow follow it. Update is the hub and calls, in order,
 * UpdateDirection, ApplyGravity, ApplyJumping, a state-specific Move, then UpdateGroundHeight and
 * UpdateShadowHeight. Per-frame behaviour comes from PlayerStatus.Instance.State, read in each of
 * ApplyGravity, ApplyJumping, UpdateShadowHeight, UpdateCameraPosition and Update. Collisions,
 * blow forces and jump factors change the shared velocity fields between frames. Nothing runs
 * until the Initialize coroutine started in Awake has built the shadow, the model and its
 * animation table.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Both components are required because the class calls GetComponent&lt;CharacterController&gt;()
/// in Awake and uses the inherited audio property for every sound.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]

public class ControllerManager : MonoBehaviour {
  // Camera transform to orient controls accordingly
  private bool mIsMoving;
  /// <summary>
  /// Camera forward flattened onto the horizontal plane and normalized once in Awake; the camera's
  /// later moves do not update it.
  /// </summary>
  private Vector3 mForwardVector;
  private Vector3 mRightVector;
  /// <summary>
  /// Moved every frame by UpdateCameraPosition.
  /// </summary>
  private Transform mMainCameraTransform;

  // Value for lerping control direction
  private Vector3 mCurrentDirection;
  /// <summary>
  /// Target speed is in the range 0..1 and is multiplied by step when moving.
  /// </summary>
  private float mTargetSpeed;
  private float mCurrentSpeed;

  // Values for different effects
  private int mGroundLayerMask;
  /// <summary>
  /// Set in Awake, so if several instances exist the last one to wake is returned by Instance.
  /// </summary>
  private static ControllerManager mInstance;
  /// <summary>
  /// Rebuilt on each UpdateCameraPosition call from the ground height, then possibly raised
  /// depending on the branch taken.
  /// </summary>
  private float mCameraTargetHeight;
  private CharacterController mController;
  private Transform mShadowTransform;
  private Renderer mShadowRenderer;
  private Animation mAnimation;
  /// <summary>
  /// The shadow's world up captured once at creation, used as the "from" vector when tilting the
  /// shadow onto the ground normal.
  /// </summary>
  private Vector3 mShadowUp;
  /// <summary>
  /// Set when vertical speed turns non-positive during a jump; together with mJumping it picks
  /// which animation of a group of four plays.
  /// </summary>
  private bool mJumpingReachedApex;
  private bool mJumping;
  private Vector3 mGravitySpeed;
  /// <summary>
  /// Horizontal push from AddBlowForce, added to the move only in the BLOWED state and cleared on
  /// landing or pause.
  /// </summary>
  private Vector3 mExternalForce;
  /// <summary>
  /// Extra velocity from a blow that decays each frame in the BLOWED state.
  /// </summary>
  private Vector3 mJumpModificator;
  /// <summary>
  /// Grouped in fours (take-off, ascent, apex, descent), so a group's base index plus 0..3 selects
  /// the phase.
  /// </summary>
  private AnimationState[] mJumpAnimationList;
  private AnimationState[] mWindJumpAnimation;
  private AnimationState[] mBigJumpAnimation;
  private AnimationState mStartAnimation;
  private AnimationState mEndAnimation;

  /// <summary>
  /// Public so other scripts can read it but hidden from the Inspector; refreshed by the downward
  /// raycast in UpdateGroundHeight.
  /// </summary>
  [HideInInspector]
  public float mGroundHeight;
  [HideInInspector]
  public Vector3 mGroundNormal;

  /// <summary>
  /// Added to the player position to place the camera; its y part is also used as the reference
  /// height in the camera's vertical logic.
  /// </summary>
  public Vector3 cameraOffset;
  /// <summary>
  /// Only gravity.y feeds the jump speed, but the whole vector is subtracted from the velocity each
  /// airborne frame, so gravity.y must be positive to pull downward.
  /// </summary>
  public Vector3 gravity;
  /// <summary>
  /// Ground type saved before a collapsing tile overrides it, restored on the next landing.
  /// </summary>
  private int mLastGroundType;

  public AudioClip[] normalJump;
  public AudioClip[] woodJump;
  public AudioClip[] superJump;
  public AudioClip[] fallingWoodJump;
  public AudioClip[] saltoJump;
  public AudioClip audioEnd;
  public AudioClip windJump;

  /// <summary>
  /// Lerp factor per frame, clamped to 0..1 in Awake; 1 makes speed follow input instantly, 0
  /// freezes it.
  /// </summary>
  public float speedSmoothing = 1.0f;
  public float cameraSmoothing = 2.0f;
  public float jumpHeight = 3.0f;
  /// <summary>
  /// World units per second at full input speed.
  /// </summary>
  public float step = 8.0f;
  /// <summary>
  /// Heights above ground below this shrink the shadow; between this and softShadowLimit it grows
  /// again; above softShadowLimit it is hidden.
  /// </summary>
  public float blackShadowLimit = 10.0f;
  public float softShadowLimit = 100.0f;
  /// <summary>
  /// Either 0 or 1, chosen in AddBlowForce; selects the wind animation and the jump group at 12 +
  /// mBlowAnimation * 4.
  /// </summary>
  private int mBlowAnimation;
  /// <summary>
  /// Height of the last landing that differed from the previous one by more than 0.2; drives the
  /// camera's vertical smoothing.
  /// </summary>
  private float mLastHeight;
  /// <summary>
  /// Per-axis multiplier of the jump speed for special and big jumps, set by SetJumpFactor or by a
  /// BigJumper on collision.
  /// </summary>
  private Vector3 mJumpFactor;

  /// <summary>
  /// True until the first Update after everything is ready, which hides the loading page and plays
  /// the start effect once.
  /// </summary>
  private bool loading;
  /// <summary>
  /// Set on reaching the crow at the end; from then on input is ignored and the character is pinned
  /// at height 3.
  /// </summary>
  private bool willEnd;

  public ParticleEmitter finalSushi;
  public Transform bulba;
  public Transform shadow;
  public Transform particlesStart;
  public Transform particlesEnd;

  private bool isInitializing;

  // Transform for controls on touchPad
  public Transform touchPadPrefab;

  // accelerometer
  private bool isInverted;
  /// <summary>
  /// Inverse of the rotation from the reference tilt to the tilt measured at calibration.
  /// </summary>
  private Quaternion calibrationQuaternion;

  /// <summary>
  /// Reads the current accelerometer vector and stores the rotation that maps it back to (0,0,-1),
  /// the reading Unity reports for a device lying flat face up.
  /// </summary>
  public void CalibrateAccelerometer() {
    Vector3 accelerationSnapshot = Input.acceleration;
    Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), accelerationSnapshot);
    // A positive z reading means the device faced away from the reference orientation, so
    // FixAcceleration flips y to keep its sign consistent.
    if (accelerationSnapshot.z > 0) {
      isInverted = true;
    } else {
      isInverted = false;
    }
    calibrationQuaternion = Quaternion.Inverse(rotateQuaternion);
  }

  /// <summary>
  /// Rotates a raw accelerometer reading by the stored calibration, so a reading equal to the
  /// calibration snapshot comes out along (0,0,-1).
  /// </summary>
  private Vector3 FixAcceleration(Vector3 acceleration) {
    Vector3 fixed_acceleration = calibrationQuaternion * acceleration;
    if (isInverted) {
      fixed_acceleration.y *= -1;
    }
    return fixed_acceleration;
  }

  // Flag for knowing whether the controller has been fully initialized
  public bool IsReady {
    get {
      return !isInitializing;
    }
  }

  // Asynchronous initialization actions
  private IEnumerator Initialize() {
    // IsReady reports false from here until the end of this coroutine, and Update returns early in
    // that time.
    isInitializing = true;
    // Waits one frame before instantiating, so Awake finishes first.
    yield return null;
    // The shadow becomes a child of the player, so its localPosition is relative to the player and
    // UpdateShadowHeight offsets it down to the ground.
    mShadowTransform = Instantiate(shadow) as Transform;
    
    mShadowTransform.parent = transform;
    mShadowTransform.localPosition = new Vector3(0, 0.01f, 0);
    mShadowTransform.localRotation = Quaternion.identity;
    mShadowRenderer = null;
    // The renderer may sit on the shadow root or on a child, so both are tried.
    if (mShadowTransform != null) {
      mShadowRenderer = mShadowTransform.renderer;
      if (mShadowRenderer == null) {
        mShadowRenderer = mShadowTransform.GetComponentInChildren<Renderer>();
      }
    }
    // Taken while localRotation is identity, so this equals the player's up at creation.
    mShadowUp = mShadowTransform.up;

    Transform bulbaTransform = Instantiate(bulba) as Transform;
    bulbaTransform.parent = transform;
    bulbaTransform.localPosition = Vector3.zero;
    bulbaTransform.localRotation = Quaternion.identity;

    // The animation is looked up on the instantiated model first, then anywhere under this object.
    mAnimation = bulbaTransform.animation;
    if (mAnimation == null) {
      mAnimation = GetComponentInChildren<Animation>();
    }
    if (mAnimation == null) {
      Debug.LogError("PlayerStatus : Can't find any Animation Component");
    }	
    // Thirty-two states in eight groups of four: normal, two salto, two vrille, two lateral and
    // death; ApplyGravity indexes them as group base plus phase.
    mJumpAnimationList = new AnimationState[32];
    mJumpAnimationList[0] = mAnimation["normal1"];
    mJumpAnimationList[1] = mAnimation["normal2"];
    mJumpAnimationList[2] = mAnimation["normal3"];
    mJumpAnimationList[3] = mAnimation["normal4"];
    mJumpAnimationList[4] = mAnimation["salto11"];
    mJumpAnimationList[5] = mAnimation["salto12"];
    mJumpAnimationList[6] = mAnimation["salto13"];
    mJumpAnimationList[7] = mAnimation["salto14"];
    mJumpAnimationList[8] = mAnimation["salto21"];
    mJumpAnimationList[9] = mAnimation["salto22"];
    mJumpAnimationList[10] = mAnimation["salto23"];
    mJumpAnimationList[11] = mAnimation["salto24"];
    mJumpAnimationList[12] = mAnimation["vrilleg1"];
    mJumpAnimationList[13] = mAnimation["vrilleg2"];
    mJumpAnimationList[14] = mAnimation["vrilleg3"];
    mJumpAnimationList[15] = mAnimation["vrilleg4"];
    mJumpAnimationList[16] = mAnimation["vrilled1"];
    mJumpAnimationList[17] = mAnimation["vrilled2"];
    mJumpAnimationList[18] = mAnimation["vrilled3"];
    mJumpAnimationList[19] = mAnimation["vrilled4"];
    mJumpAnimationList[20] = mAnimation["lateralg1"];
    mJumpAnimationList[21] = mAnimation["lateralg2"];
    mJumpAnimationList[22] = mAnimation["lateralg3"];
    mJumpAnimationList[23] = mAnimation["lateralg4"];
    mJumpAnimationList[24] = mAnimation["laterald1"];
    mJumpAnimationList[25] = mAnimation["laterald2"];
    mJumpAnimationList[26] = mAnimation["laterald3"];
    mJumpAnimationList[27] = mAnimation["laterald4"];
    mJumpAnimationList[28] = mAnimation["death1"];
    mJumpAnimationList[29] = mAnimation["death2"];
    mJumpAnimationList[30] = mAnimation["death3"];
    mJumpAnimationList[31] = mAnimation["death4"];

    // Two alternatives picked at random: wind rolls by AddBlowForce, big-jump rolls by
    // ApplyJumping.
    mWindJumpAnimation = new AnimationState[2];
    mWindJumpAnimation[0] = mAnimation["rollvg"];
    mWindJumpAnimation[1] = mAnimation["rollvd"];

    mBigJumpAnimation = new AnimationState[2];
    mBigJumpAnimation[0] = mAnimation["rollav"];
    mBigJumpAnimation[1] = mAnimation["rollar"];

    mStartAnimation = mAnimation["begin"];
    mEndAnimation = mAnimation["end"];

    // Loop is the default for every clip; the roll clips below hold their last frame and the start
    // clip plays once.
    mAnimation.wrapMode = WrapMode.Loop;
    mWindJumpAnimation[0].wrapMode = WrapMode.ClampForever;
    mWindJumpAnimation[1].wrapMode = WrapMode.ClampForever;
    mBigJumpAnimation[0].wrapMode = WrapMode.ClampForever;
    mBigJumpAnimation[1].wrapMode = WrapMode.ClampForever;
    mStartAnimation.wrapMode = WrapMode.Once;

    // In each of the first seven groups, phases 0 and 2 play once and phases 1 and 3 go to layer
    // -1.
    for(int i = 0; i < 28; ++i) {
      if (i%2 == 0) {
        mJumpAnimationList[i].wrapMode = WrapMode.Once;
      } else {
        mJumpAnimationList[i].layer = -1;
      }
    }
    // The death group differs: phases 0 and 2 follow the odd/even rule reversed, phase 3 loops,
    // and all four run at 0.3 speed.
    mJumpAnimationList[28].layer = -1;
    mJumpAnimationList[29].wrapMode = WrapMode.Once;
    mJumpAnimationList[30].layer = -1;
    mJumpAnimationList[31].wrapMode = WrapMode.Loop;
    mJumpAnimationList[28].speed = 0.3f;
    mJumpAnimationList[29].speed = 0.3f;
    mJumpAnimationList[30].speed = 0.3f;
    mJumpAnimationList[31].speed = 0.3f;
    // The path relies on the instantiated model keeping Unity's "(Clone)" suffix and this bone
    // hierarchy; both particle prefabs are attached to that node.
    Transform node = transform.Find("Bulba(Clone)/bulba_armature/move_controller/COG/bulba_0");
    Transform newObject = Instantiate(particlesStart) as Transform;
    newObject.parent = node;
    newObject.localPosition = Vector3.zero;
    newObject.localRotation = Quaternion.identity;
    newObject = Instantiate(particlesEnd) as Transform;
    newObject.parent = node;
    newObject.localPosition = Vector3.zero;
    newObject.localRotation = Quaternion.identity;
    // Called while isInitializing is still true, so the guard inside ResetAnimation skips it here.
    ResetAnimation();
    isInitializing = false;
    yield break;
  }

  /// <summary>
  /// Static access to the most recently awoken controller.
  /// </summary>
  public static ControllerManager Instance {
    get {
      return mInstance;
    }
  }

  /// <summary>
  /// Reflects only the collision flags of the most recent CharacterController.Move call, so it lags
  /// one move behind.
  /// </summary>
  public bool IsGrounded {
    get {
      return (mController.collisionFlags & CollisionFlags.Below) != 0;
    }
  }

  public Vector3 GravitySpeed {
    get {
      return mGravitySpeed;
    }
  }

  /// <summary>
  /// Stops all clips and samples the first frame of "normal1" to put the model in a neutral pose;
  /// does nothing before initialization ends.
  /// </summary>
  public void ResetAnimation() {
    if (!isInitializing) {
      mAnimation.Stop();
      mAnimation.clip = mAnimation["normal1"].clip;
      mAnimation.gameObject.SampleAnimation (mAnimation.clip, 0.0f);
    }
  }

  /// <summary>
  /// Sets up state that needs no other object to be initialized, then hands the slow setup to the
  /// Initialize coroutine.
  /// </summary>
  private void Awake()
  {
    willEnd = false;
    loading = true;
    mInstance = this;
    mIsMoving = false;

    // Requires a camera tagged MainCamera in the scene.
    mMainCameraTransform = Camera.main.transform;
    mForwardVector = mMainCameraTransform.TransformDirection(Vector3.forward);
    mForwardVector.y = 0.0f;
    mForwardVector = mForwardVector.normalized;
    // Perpendicular to forward in the horizontal plane: forward (0,0,1) gives right (1,0,0).
    mRightVector = new Vector3(mForwardVector.z, 0, -mForwardVector.x);
    // The character starts facing the camera.
    mCurrentDirection = -mForwardVector;
    mTargetSpeed = 0.0f;
    mCurrentSpeed = 0.0f;
    speedSmoothing = Mathf.Clamp(speedSmoothing, 0.0f, 1.0f);
    mGroundHeight = transform.position.y;

    // Bitmask that limits the ground raycast to the "Ground" and "Water" layers.
    mGroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
    mGroundLayerMask |= 1 << LayerMask.NameToLayer("Water");
    mGroundNormal = Vector3.zero;
    mJumpingReachedApex = false;
    mJumping = false;
    mGravitySpeed = Vector3.zero;
    mExternalForce = Vector3.zero;
    mJumpModificator = Vector3.zero;
    mController = GetComponent<CharacterController>();

    // Initialize yields one frame, so the shadow and animations do not exist yet when Awake
    // returns.
    StartCoroutine(Initialize());
  }

  private void Start() {
  }

  // Lerps or initializes the direction of travel
  private void UpdateDirection()
  {
    // Any nonzero accelerometer reading wins; keyboard axes are used only when the reading is
    // exactly zero.
    Vector3 input = Input.acceleration;
    if (input != Vector3.zero) {
      // Clamp made to avoid reaching angle limit
      // Offset of 0.33f made in order to calibrate the screen.
      input.x = Mathf.Clamp(input.x, -0.83f, 0.17f) + 0.33f;
      // After clamping, shifting and doubling, both axes lie in -1..1: x = -0.5 becomes -0.17,
      // then -0.34.
      input.y = Mathf.Clamp(input.y, -0.5f, 0.5f);
      input *= 2;
    } else {
      // Keyboard vertical maps to forward and horizontal to the negated y, matching the tilt
      // mapping below.
      input = new Vector3(Input.GetAxis("Vertical"), -Input.GetAxis("Horizontal"), 0);
    }
    input.z = 0.0f;

    // Dead zone of 0.1 on each axis; below it the character slows to a stop and keeps its last
    // facing.
    mIsMoving = Mathf.Abs(input.x) > 0.1f || Mathf.Abs(input.y) > 0.1f;

    if (mIsMoving) {
      // x moves along camera forward and negative y along camera right, so input (1,-1) yields
      // forward + right.
      Vector3 direction = -input.y * mRightVector + input.x * mForwardVector;
      mCurrentDirection = direction.normalized;
      // Magnitude is capped at 1, so diagonal input (1,1), length about 1.41, moves no faster than
      // straight input.
      mTargetSpeed = Mathf.Min(direction.magnitude, 1.0f);
    } else {
      mTargetSpeed = 0.0f;
    }

    // Exponential approach to the target: with speedSmoothing 0.5, going from 0 to 1 takes 0.5,
    // 0.75, 0.875 over three frames.
    mCurrentSpeed = Mathf.Lerp(mCurrentSpeed, mTargetSpeed, speedSmoothing);
  }

  /// <summary>
  /// Casts from 2 units above the player straight down up to 1000 units on the ground mask; on a
  /// miss the previous height and normal are kept.
  /// </summary>
  private void UpdateGroundHeight() {
    RaycastHit hit = new RaycastHit();
    Vector3 pos = transform.position;
    // Starting above the feet lets the ray still find ground the controller has sunk slightly
    // into.
    pos.y += 2.0f;

    // Check if raycast intersects any surface
    if (Physics.Raycast(pos, -Vector3.up, out hit, 1000.0f, mGroundLayerMask))
    {
      mGroundHeight = hit.point.y;
      mGroundNormal = hit.normal;
    }
  }

  /// <summary>
  /// Camera x and z always follow the player plus offset; only y is smoothed, using the ground
  /// height from the previous frame and the last landing height.
  /// </summary>
  private void UpdateCameraPosition() {
    var pos = transform.position;
    pos += cameraOffset;

    // Default target: ground height plus offset, possibly raised by the branches below.
    mCameraTargetHeight = mGroundHeight + cameraOffset.y;

    // When dead or in water the camera snaps to ground level plus offset with no smoothing.
    if (PlayerStatus.Instance.State == PlayerState.DEAD || PlayerStatus.Instance.State == PlayerState.IN_WATER) {
      pos.y = mGroundHeight + cameraOffset.y;
    } else {
      // Player is higher above the ground than the camera offset, as during a tall jump.
      if (transform.position.y > mGroundHeight + cameraOffset.y) {
        // Rising past the last landing height plus offset: the camera moves halfway to the
        // player-plus-offset height each frame.
        if (transform.position.y > mLastHeight + cameraOffset.y) {
          if (pos.y - transform.position.y < cameraOffset.y / 2.0f) {
            pos.y = transform.position.y + cameraOffset.y / 2.0f;
            mCameraTargetHeight = transform.position.y + cameraOffset.y / 2.0f;
          } else {
            mCameraTargetHeight = transform.position.y + cameraOffset.y;
            // A fixed factor of 0.5 per frame, so this catch-up depends on frame rate.
            pos.y = Mathf.Lerp(mMainCameraTransform.position.y, mCameraTargetHeight, 0.5f);
          }
        } else {
          // Player is still near the last landing height (within 0.2 below or anywhere above it)
          // and that landing was above the current ground, for example over a gap: the camera
          // holds at that landing height plus offset.
          if (transform.position.y + 0.2f > mLastHeight && mLastHeight > mGroundHeight) {
            mCameraTargetHeight = mLastHeight + cameraOffset.y;
            // Frame-rate-scaled smoothing: with cameraSmoothing 2 at 60 fps the factor is about
            // 0.067, so each frame covers about 7% of the remaining gap.
            pos.y = Mathf.Lerp(mMainCameraTransform.position.y, mCameraTargetHeight, Time.deltaTime * cameraSmoothing*2);
          } else {
            // Target is only raised, never lowered, here: ground 0, offset 6, player at 1 gives 1
            // + 2 = 3, which does not exceed 6, so the target stays 6.
            if (transform.position.y + cameraOffset.y / 3.0f > mCameraTargetHeight) {
              mCameraTargetHeight = transform.position.y + cameraOffset.y / 3.0f;
            }
            pos.y = Mathf.Lerp(mMainCameraTransform.position.y, mCameraTargetHeight, Time.deltaTime * cameraSmoothing*2);
          }
        }
      } else {
        // Same two cases as above for a player within the offset height of the ground.
        if (transform.position.y + 0.2f > mLastHeight && mLastHeight > mGroundHeight) {
          mCameraTargetHeight = mLastHeight + cameraOffset.y;
          pos.y = Mathf.Lerp(mMainCameraTransform.position.y, mCameraTargetHeight, Time.deltaTime * cameraSmoothing*2);
        } else {
          if (transform.position.y + cameraOffset.y / 3.0f > mCameraTargetHeight) {
            mCameraTargetHeight = transform.position.y + cameraOffset.y / 3.0f;
          }
          pos.y = Mathf.Lerp(mMainCameraTransform.position.y, mCameraTargetHeight, Time.deltaTime * cameraSmoothing*2);
        }
      }
    }
    // Writes the full position each frame, overriding any other movement of the camera.
    mMainCameraTransform.position = pos;
  }

  /// <summary>
  /// Chooses the airborne animation from apex flag and state each frame, detects the apex, handles
  /// landing with sounds and effects, and otherwise integrates gravity.
  /// </summary>
  private void ApplyGravity() {
    // After the apex the descent phase (+3) of the state's group plays; before it the ascent phase
    // (+1) plays.
    if (mJumpingReachedApex) {
      switch (PlayerStatus.Instance.State) {
      case PlayerState.ENNEMI_HIT:
        if (mJumpAnimationList[30].normalizedTime < 1.0f) {
          mAnimation.Play(mJumpAnimationList[30].name);
        }
        break;
      case PlayerState.BLOWED:
        break;
      case PlayerState.BLOWED_END:
        mAnimation.Play(mJumpAnimationList[12 + mBlowAnimation * 4 + 3].name);
        break;
      case PlayerState.SPECIAL_JUMP_ANIMATION:
        mAnimation.Play(mJumpAnimationList[7].name);
        break;
      case PlayerState.SPECIAL_JUMP_END:
        mAnimation.Play(mJumpAnimationList[7].name);
        break;
      case PlayerState.BIG_JUMP:
        break;
      default:
        // Default states use the normal group: 3 is its descent clip.
        mAnimation.Play(mJumpAnimationList[3].name);
        break;
      }
    } else {
      // BLOWED and BIG_JUMP play nothing here, keeping the roll clip started by AddBlowForce or
      // ApplyJumping.
      switch (PlayerStatus.Instance.State) {
      case PlayerState.ENNEMI_HIT:
        if (mJumpAnimationList[30].normalizedTime < 1.0f) {
          mAnimation.Play(mJumpAnimationList[28].name);
        }
        break;
      case PlayerState.BLOWED:
        break;
      case PlayerState.BLOWED_END:
        // mBlowAnimation 0 gives index 13 and 1 gives 17, the ascent clips of the two vrille
        // groups.
        mAnimation.Play(mJumpAnimationList[12 + mBlowAnimation * 4 + 1].name);
        break;
      case PlayerState.SPECIAL_JUMP_ANIMATION:
        mAnimation.Play(mJumpAnimationList[5].name);
        break;
      case PlayerState.SPECIAL_JUMP_END:
        mAnimation.Play(mJumpAnimationList[5].name);
        break;
      case PlayerState.BIG_JUMP:
        break;
      default:
        mAnimation.Play(mJumpAnimationList[1].name);
        break;
      }
    }

    // Apex is the first frame of a jump where vertical speed is no longer positive; the apex clip
    // (+2) plays once there.
    if (mJumping && !mJumpingReachedApex && mGravitySpeed.y <= 0) {
      mJumpingReachedApex = true;
      switch(PlayerStatus.Instance.State) {
      case PlayerState.ENNEMI_HIT:
        mAnimation.Play(mJumpAnimationList[29].name);
        break;
      case PlayerState.BLOWED:
        break;
      case PlayerState.BLOWED_END:
        mAnimation.Play(mJumpAnimationList[12 + mBlowAnimation * 4 + 2].name);
        break;
      case PlayerState.SPECIAL_JUMP_ANIMATION:
        mAnimation.Play(mJumpAnimationList[6].name);
        break;
        case PlayerState.SPECIAL_JUMP_END:
        mAnimation.Play(mJumpAnimationList[6].name);
        break;
      case PlayerState.BIG_JUMP:
        // A big jump reaching its apex starts the TimeFading effect, set to run the opposite way
        // from the one started at take-off in OnControllerColliderHit.
        TimeFading.Instance.startingTime = 0.2f;
        TimeFading.Instance.changeWay = true;
        TimeFading.Instance.Play();
        break;
      default:
        mAnimation.Play(mJumpAnimationList[2].name);
        break;
      }

    }

    // Landing needs all four: touching ground, in a jump, past the apex and not moving up; the
    // take-off frame therefore never counts as landing.
    if (IsGrounded && mJumping && mJumpingReachedApex && mGravitySpeed.y <= 0) {
      // Small height changes under 0.2 are ignored so the camera's reference height stays steady
      // on nearly flat ground.
      if (Mathf.Abs(transform.position.y - mLastHeight) > 0.2f) {
        mLastHeight = transform.position.y;
      }
      // Clears all velocity, including horizontal parts from special jumps or blows, before
      // ApplyJumping sets the next take-off speed in the same frame.
      mGravitySpeed = Vector3.zero;      
      mJumping = false;


      switch (PlayerStatus.Instance.State) {
        case PlayerState.LEVEL_FINISHED:
          break;
      case PlayerState.ENNEMI_HIT:
        mAnimation.Play(mJumpAnimationList[31].name);
        BulbaEffectManager.Instance.PlayDeath();
        PlayerStatus.Instance.Kill();
        break;
      case PlayerState.BLOWED:
        mAnimation.Stop();
        // Landing from a blow plays the take-off clip (+0) of the chosen vrille group and clears
        // the blow forces.
        mAnimation.Play(mJumpAnimationList[12 + mBlowAnimation * 4].name);
        PlayerStatus.Instance.EndBlowEffect();
        mExternalForce = Vector3.zero;
        mJumpModificator = Vector3.zero;
        // The landing sound depends on ground type; types not listed play no sound and keep the
        // ground type unchanged.
        switch (PlayerStatus.Instance.mGroundType) {

          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            // Sounds play only when the "FX" preference is 1; the clip is still assigned
            // otherwise.
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            // A collapsing tile affects a single landing: the ground type saved in
            // OnControllerColliderHit is restored here.
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      case PlayerState.BLOWED_END:
        mAnimation.Play(mJumpAnimationList[12 + mBlowAnimation * 4].name);
        PlayerStatus.Instance.EndEffect();
        BulbaEffectManager.Instance.PlayJump();
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      case PlayerState.SPECIAL_JUMP_ANIMATION:
        mAnimation.Play(mJumpAnimationList[4].name);
        BulbaEffectManager.Instance.PlayJump();
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      case PlayerState.SPECIAL_JUMP_END:
        mAnimation.Play(mJumpAnimationList[4].name);
        BulbaEffectManager.Instance.PlayJump();
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      case PlayerState.BIG_JUMP:
        BulbaEffectManager.Instance.PlayJump();
        SuperJumpParticles.Instance.Emit(transform.position);
        PlayerStatus.Instance.EndEffect();
        mAnimation.Play(mJumpAnimationList[0].name);
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      case PlayerState.SPECIAL_JUMP:
        mAnimation.Play(mJumpAnimationList[0].name);
        BulbaEffectManager.Instance.PlayJump();
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            // A special jump on normal ground uses the salto sounds instead of the normal ones.
            audio.clip = saltoJump[Random.Range(0,saltoJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      default:
        mAnimation.Play(mJumpAnimationList[0].name);
        BulbaEffectManager.Instance.PlayJump();
        switch (PlayerStatus.Instance.mGroundType) {
          case (int)GROUND_TYPE.NORMAL:
            audio.clip = normalJump[Random.Range(0,normalJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD:
            audio.clip = woodJump[Random.Range(0,woodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            break;
          case (int)GROUND_TYPE.WOOD_COLLAPSE:
            audio.clip = fallingWoodJump[Random.Range(0,fallingWoodJump.Length)];
            if (PlayerPrefs.GetInt("FX") == 1) {
              audio.Play();
            }
            PlayerStatus.Instance.mGroundType = mLastGroundType;
            break;
        }
        break;
      }
    } else {
      // Runs on every frame that is not a landing, including grounded frames before a jump starts,
      // so vertical speed keeps growing more negative until ApplyJumping resets it.
      mGravitySpeed -= gravity * Time.deltaTime;
    }
  }

  /// <summary>
  /// No button is read: every grounded frame outside ENNEMI_HIT, DEAD and IN_WATER starts a jump,
  /// so the character bounces continuously.
  /// </summary>
  private void ApplyJumping() {
    if (IsGrounded && PlayerStatus.Instance.State != PlayerState.ENNEMI_HIT && PlayerStatus.Instance.State != PlayerState.DEAD && PlayerStatus.Instance.State != PlayerState.IN_WATER) {
      // Special and big jumps launch along mJumpFactor scaled by the jump speed; ordinary jumps
      // only set vertical speed and keep the horizontal velocity left by the landing reset.
      if (PlayerStatus.Instance.State == PlayerState.SPECIAL_JUMP || PlayerStatus.Instance.State == PlayerState.SPECIAL_JUMP_ANIMATION || PlayerStatus.Instance.State == PlayerState.NEED_BIG_JUMP) {
        if (PlayerStatus.Instance.State != PlayerState.NEED_BIG_JUMP) {
          PlayerStatus.Instance.JumpAnimation();
        } else {
          PlayerStatus.Instance.MakeBigJump();
          mAnimation.Play(mBigJumpAnimation[Random.Range(0,2)].name);
          audio.clip = superJump[Random.Range(0,superJump.Length)];
          if (PlayerPrefs.GetInt("FX") == 1) {
            audio.Play();
          }
        }
        // With mJumpFactor (0,2,1) and jump speed 7.67 the launch velocity is (0, 15.3, 7.67).
        float jumpSpeed = CalculateJumpSpeed();
        mGravitySpeed.x = mJumpFactor.x * jumpSpeed;
        mGravitySpeed.y = mJumpFactor.y * jumpSpeed;
        mGravitySpeed.z = mJumpFactor.z * jumpSpeed;
      } else {
        if (PlayerStatus.Instance.State == PlayerState.SPECIAL_JUMP_END) {
          PlayerStatus.Instance.EndEffect();
        }
        // Only y is replaced, so x and z keep whatever ApplyGravity left, zero after a normal
        // landing.
        mGravitySpeed.y = CalculateJumpSpeed();
      }
      // Counts every take-off, including bounces that happen automatically.
      LevelStatus.Instance.jumpCount++;
      mJumpingReachedApex = false;
      mJumping = true;
    }
  }

  /// <summary>
  /// Initial speed that reaches jumpHeight under gravity.y, from v = sqrt(2gh): jumpHeight 3 and
  /// gravity.y 9.81 give about 7.67; gravity.y must be positive or the result is NaN.
  /// </summary>
  private float CalculateJumpSpeed() {
    return Mathf.Sqrt(2 * jumpHeight * gravity.y);
  }

  /// <summary>
  /// Keeps the shadow on the ground under the player, scales it by height and tilts it to the
  /// ground normal.
  /// </summary>
  private void UpdateShadowHeight() {
    // Gets only the height, discarding any other variation
    float deltaHeight = transform.position.y - Instance.mGroundHeight;

    Vector3 shadowPosition = Vector3.zero;
    // The shadow is a child, so this local offset puts it 0.01 above the ground regardless of the
    // player's height.
    shadowPosition.y = Instance.mGroundHeight + 0.01f - transform.position.y;

    Vector3 shadowScale = Vector3.one;
    // Below blackShadowLimit the shadow shrinks linearly: limit 10 and height 5 give scale 0.5,
    // and height 0 gives full size 1.
    if (deltaHeight < blackShadowLimit && PlayerStatus.Instance.State != PlayerState.IN_WATER) {
      mShadowRenderer.enabled = true;
      shadowScale *= Mathf.Lerp(1.0f, 0.0f, deltaHeight / blackShadowLimit);
    } else if (deltaHeight < softShadowLimit && PlayerStatus.Instance.State != PlayerState.IN_WATER) {
      mShadowRenderer.enabled = true;
      // Between the limits the shadow grows from 0 to 2: limits 10 and 100 and height 55 give 45 /
      // 90 = 0.5, so scale 1.
      shadowScale *= Mathf.Lerp(0.0f, 2.0f, (deltaHeight - blackShadowLimit) / (softShadowLimit - blackShadowLimit));
    } else {
      // Hidden at or above softShadowLimit and whenever the player is in water.
      mShadowRenderer.enabled = false;
    }

    // Forces the shadow off in water and once the level is finished, whatever the height branch
    // chose.
    switch (PlayerStatus.Instance.State) {
    case PlayerState.IN_WATER:
      mShadowRenderer.enabled = false;
      break;
    case PlayerState.LEVEL_FINISHED:
      mShadowRenderer.enabled = false;
      break;
    default:
      break;
    }
  
    mShadowTransform.localPosition = shadowPosition;
    mShadowTransform.localScale = shadowScale;
    // Rotates the captured up vector onto the surface normal so the shadow lies flat on slopes.
    mShadowTransform.rotation = Quaternion.FromToRotation(mShadowUp, mGroundNormal);
  }

  /// <summary>
  /// Launches the character in a blow: half a jump's vertical speed, a horizontal push scaled by
  /// power and jump speed, and a decaying extra term.
  /// </summary>
  public void AddBlowForce(Vector3 blowDirection, float power, Vector3 distanceFromCenter) {
    // Up/2 times jump speed: with jump speed 7.67 the vertical launch is about 3.8.
    mGravitySpeed = Vector3.up/2.0f;
    mGravitySpeed *= CalculateJumpSpeed();
    // Direction times power times jump speed: direction (1,0,0) and power 2 give (15.3,0,0).
    mExternalForce = blowDirection * power;
    mExternalForce *= CalculateJumpSpeed();
    // Decays in Update's BLOWED case by its own size times deltaTime per frame.
    mJumpModificator = distanceFromCenter;
    mJumpingReachedApex = false;
    mJumping = true;
    // Random.Range with integers excludes the upper bound, so this is 0 or 1.
    mBlowAnimation = Random.Range(0,2);
    // The wind roll plays faster for stronger blows.
    mWindJumpAnimation[mBlowAnimation].speed = power;
    mAnimation.Stop();
    mAnimation.Play(mWindJumpAnimation[mBlowAnimation].name);
    audio.clip = windJump;
    if (PlayerPrefs.GetInt("FX") == 1) {
      audio.Play();
    }
  }

  /// <summary>
  /// Sets the multiplier used by the next special or big jump in ApplyJumping.
  /// </summary>
  public void SetJumpFactor(Vector3 jumpFactor) {
    mJumpFactor = jumpFactor;
  }

  /// <summary>
  /// Called by the CharacterController during Move for each collider it touches; the tag decides
  /// the reaction.
  /// </summary>
  public void OnControllerColliderHit(ControllerColliderHit hit) {
    // An enemy knocks the character straight away from the enemy's origin at jump speed, and the
    // method returns so no other tag is checked.
    if (hit.gameObject.CompareTag("Ennemi")) {
      // The direction includes height, so an enemy lower than the player also pushes upward.
      mGravitySpeed = transform.position - hit.gameObject.transform.position;
      mGravitySpeed.Normalize();
      mGravitySpeed *= CalculateJumpSpeed();
      PlayerStatus.Instance.EnnemiHit();
      Bang.Instance.Play(hit.gameObject.transform.position, transform.position.y + 1f);
      BangParticles.Instance.Emit(hit.gameObject.transform.position, transform.position.y + 0.5f);
      audio.clip = woodJump[Random.Range(0,woodJump.Length)];
      if (PlayerPrefs.GetInt("FX") == 1) {
        audio.Play();
      }
      return;
    } else if (hit.gameObject.CompareTag("Respawn")) {
      hit.gameObject.GetComponent<PlayAndHide>().Play();
      // Saves the current ground type so ApplyGravity can restore it on the landing after the
      // collapse.
      mLastGroundType = PlayerStatus.Instance.mGroundType;
      PlayerStatus.Instance.mGroundType = (int)GROUND_TYPE.WOOD_COLLAPSE;
    }
    if (hit.gameObject.CompareTag("Jumper")) {
      // Counts only hits more than 0.5 above the jumper's origin, on a surface whose normal has y
      // above 0.3 (slopes under about 72.5 degrees), while falling.
      if (hit.point.y > hit.transform.position.y + 0.5 ) {
        if (hit.normal.y > 0.3 && mGravitySpeed.y < 0 ) {
          // The BigJumper returns the launch multiplier that ApplyJumping uses on the next
          // grounded frame.
          mJumpFactor = hit.gameObject.GetComponent<BigJumper>().Play();
          PlayerStatus.Instance.BigJump();
          TimeFading.Instance.startingTime = 0;
          TimeFading.Instance.Play();
          TimeFading.Instance.changeWay = false;
          BlueFilter.Instance.Play();
        }
      }
    }
    if (hit.gameObject.CompareTag("MobilePlatform")) {
      hit.gameObject.GetComponent<PlateformMovement>().IsWaiting = false;
    }
    // Crow hits are ignored until CrowManager reports it is at the end.
    if (hit.gameObject.CompareTag("Crow")) {
      if (!CrowManager.Instance.IsAtEnd) {
        return;
      }
      CrowParticles.Instance.Emit(transform.position);
      CrowManager.Instance.ColliderHit(hit.collider);
      // From here Update stops reading input and keeps the character at height 3.
      willEnd = true;
      mAnimation.Play("final");
      Vector3 newPosition = transform.position;
      // Snapped to height 3 with identity rotation and no shadow for the final clip.
      newPosition.y = 3f;
      transform.position = newPosition;
      transform.rotation = Quaternion.identity;
      mShadowRenderer.enabled = false;
    }
  }

  /// <summary>
  /// Plays the start particles, clip and sound, and sets the camera's reference height to the spawn
  /// height.
  /// </summary>
  public void StartingEffect() {
    StartParticles.Instance.Emit();
    mAnimation.Play(mStartAnimation.name);
    JumpEffectManager.Instance.PlayStart();
    mLastHeight = transform.position.y;
  }

  /// <summary>
  /// Runs the per-frame pipeline once every manager is ready; state decides how velocity turns into
  /// movement.
  /// </summary>
  private void Update()
  {
    // Waits for the HUD, this controller's coroutine and the pause manager before doing anything.
    if (!GameHUD.Instance.IsReady || !IsReady || !PauseManager.Instance.IsReady) {
      
      return;
    }
    // The first ready frame hides the loading page and plays the start effect exactly once.
    if (loading) {
      if (LoadingPage.Instance != null) {
        LoadingPage.Instance.Hide();
      }
      loading = false;
      StartingEffect ();

    }

    // After the crow is reached but before the level is marked finished, only the height pin runs.
    if(willEnd && PlayerStatus.Instance.State != PlayerState.LEVEL_FINISHED) {
      Vector3 newPosition = transform.position;
      newPosition.y = 3f;
      transform.position = newPosition;
      return;
    }


    // While the level waits, the shadow is hidden and nothing moves.
    if (LevelStatus.Instance.IsWaiting) {
      mShadowRenderer.enabled = false;
      return;
    } else if (LevelStatus.Instance.IsPaused) {
      // Pausing drops all velocity and jump state, so play resumes from a standstill.
      mJumpingReachedApex = false;
      mJumping = false;
      mGravitySpeed = Vector3.zero;
      mExternalForce = Vector3.zero;
      mJumpModificator = Vector3.zero;
      return;
    } else if (!willEnd) {
      // Order matters: ApplyGravity clears velocity on landing before ApplyJumping sets the new
      // take-off speed in the same frame.
      UpdateDirection();
      ApplyGravity();
      ApplyJumping();
    } else {
      mShadowRenderer.enabled = false;
      Vector3 newPosition = transform.position;
      newPosition.y = 3f;
      transform.position = newPosition;
    }

    // States without a case here do not move the controller this frame.
    switch (PlayerStatus.Instance.State) {
    case PlayerState.ENNEMI_HIT:
      mController.Move(mGravitySpeed * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.IN_WATER:
      mController.Move(mGravitySpeed * Time.deltaTime);
      break;
    case PlayerState.DEAD:
      mController.Move(mGravitySpeed * Time.deltaTime);
      break;
    case PlayerState.BLOWED:
      // A blow adds push, velocity and decaying term; input steering is ignored until BLOWED_END.
      mController.Move((mExternalForce+mGravitySpeed+mJumpModificator) * Time.deltaTime);
      // Multiplicative decay: at 60 fps about 1.7% of the term is removed per frame, leaving
      // roughly 37% after one second.
      mJumpModificator -= mJumpModificator * Time.deltaTime;
      UpdateCameraPosition();
      break;
    case PlayerState.BLOWED_END:
      // Steering resumes but facing is not rotated toward the direction of travel.
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.WAITING_START:
      // Turns 20% of the remaining angle toward the travel direction each frame, so turning speed
      // depends on frame rate.
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.NORMAL:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.PAUSED:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.LEVEL_FINISHED:
      if (!willEnd) {
        mController.transform.rotation =
            Quaternion.Slerp(mController.transform.rotation,
                             Quaternion.LookRotation(mCurrentDirection), 0.2f);
        mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
        UpdateCameraPosition();
      }
      // EndGame is called every frame until LevelStatus reports finished; the end clip and sound
      // play only when not ending at the crow.
      if (!LevelStatus.Instance.IsFinished) {
        if (!willEnd) {
          mAnimation.Play(mEndAnimation.name);
          EndParticles.Instance.Emit();
          JumpEffectManager.Instance.PlayEnd();
          audio.clip = audioEnd;
          if (PlayerPrefs.GetInt("FX") == 1) {
            audio.Play();
          }
        }
        LevelStatus.Instance.EndGame();
      }
      break;
    case PlayerState.SPECIAL_JUMP:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.SPECIAL_JUMP_ANIMATION:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.SPECIAL_JUMP_END:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      UpdateCameraPosition();
      break;
    case PlayerState.BIG_JUMP:
      mController.transform.rotation =
          Quaternion.Slerp(mController.transform.rotation,
                           Quaternion.LookRotation(mCurrentDirection), 0.2f);
      mController.Move((mCurrentSpeed * step * mCurrentDirection + mGravitySpeed) * Time.deltaTime);
      // Roll speed follows vertical speed: 12 units per second plays the roll clips at twice
      // normal speed.
      mAnimation["rollav"].speed = Mathf.Abs(mGravitySpeed.y)/6.0f;
      mAnimation["rollar"].speed = Mathf.Abs(mGravitySpeed.y)/6.0f;
      UpdateCameraPosition();
      break;
    }
    // Ground and shadow are updated after the move, so the camera's next update uses this frame's
    // ground height.
    if (!willEnd) {
      UpdateGroundHeight();
      if (mShadowTransform != null) {
        UpdateShadowHeight();
      }
    }
  }
}
