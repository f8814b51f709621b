/*
 * Moves the level-selector character along x toward mTargetPositionX, which CameraDragging
 * updates, using a state machine whose steps advance when a one-shot animation finishes. Idle
 * waits until the target is more than 0.05 away, then goes through StartMove, a looping Move, and
 * EndMove, choosing left or right clips from the movement direction. EnterSelector starts the
 * entry animation and leaves Start, and StartLevel plays the exit animation and raises
 * readyToStart when it ends. Sounds play only when the "FX" preference is 1.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    private enum State
    {
        /// <summary>
        /// The character stays inert in Start until EnterSelector is called.
        /// </summary>
        Start = -1,
        Begin,
        Idle,
        StartMove,
        Move,
        EndMove,
        End
    }

    [HideInInspector]
    public float mTargetPositionX;

    public float speed = 2f;

    public Animation BulbaAnimation;

    public bool firstLaunch;

    public bool readyToStart;

    private bool isRight;

    public AudioClip BulbaLevelEnterSound;

    public AudioClip BulbaLevelQuitSound;

    private CameraFollower.State currentState;

    private static CameraFollower mInstance;

    /// <summary>
    /// Uses the instance set in Awake, or searches the scene for one if none has been set.
    /// </summary>
    public static CameraFollower Instance
    {
        get
        {
            if (CameraFollower.mInstance == null)
            {
                CameraFollower.mInstance = FindObjectOfType(typeof(CameraFollower)) as CameraFollower;
            }
            return CameraFollower.mInstance;
        }
    }

    private void Awake()
    {
        // The target starts at the current x, so Idle sees no distance and does not begin walking.
        this.mTargetPositionX = base.transform.position.x;
        CameraFollower.mInstance = this;
        this.firstLaunch = true;
        this.isRight = true;
        if (this.BulbaAnimation == null)
        {
            Debug.LogError("CameraFollower : No bulba animation set");
        }
    }

    private void Start()
    {
        this.currentState = CameraFollower.State.Start;
        this.readyToStart = false;
    }

    /// <summary>
    /// Moves the target and the transform together, so Idle sees no gap and no walk is triggered.
    /// </summary>
    public void ForcePositionX(float xPosition)
    {
        this.mTargetPositionX = xPosition;
        Vector3 position = base.transform.position;
        position.x = xPosition;
        base.transform.position = position;
    }

    public void EnterSelector()
    {
        this.currentState = CameraFollower.State.Begin;
        this.BulbaAnimation.wrapMode = WrapMode.Once;
        this.BulbaAnimation.Play("begin");
        base.audio.clip = this.BulbaLevelEnterSound;
        if (PlayerPrefs.GetInt("FX") == 1)
        {
            base.audio.Play();
        }
        JumpEffectManager.Instance.PlayStart();
        StartParticles.Instance.Emit();
        this.readyToStart = false;
    }

    public void StartLevel()
    {
        this.readyToStart = false;
        this.currentState = CameraFollower.State.End;
        this.BulbaAnimation.wrapMode = WrapMode.Once;
        this.BulbaAnimation.Play("end");
        base.audio.clip = this.BulbaLevelQuitSound;
        if (PlayerPrefs.GetInt("FX") == 1)
        {
            base.audio.Play();
        }
        JumpEffectManager.Instance.PlayEnd();
        EndParticles.Instance.Emit();
    }

    /// <summary>
    /// True only while idle, that is, with no entry, exit or walk animation in progress.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            return this.currentState == CameraFollower.State.Idle;
        }
    }

    private void Update()
    {
        switch (this.currentState)
        {
            case CameraFollower.State.Start:
                break;
            case CameraFollower.State.Begin:
                if (!this.BulbaAnimation.isPlaying)
                {
                    this.currentState = CameraFollower.State.Idle;
                    this.BulbaAnimation.wrapMode = WrapMode.Loop;
                    if (this.isRight)
                    {
                        this.BulbaAnimation.Play("idle");
                    }
                    else
                    {
                        this.BulbaAnimation.Play("idleLeft");
                    }
                }
                break;
            case CameraFollower.State.Idle:
                // Beyond 0.05 units from the target, a walk starts, facing left if the target is
                // at a lower x.
                if (Mathf.Abs(base.transform.position.x - this.mTargetPositionX) > 0.05)
                {
                    if (base.transform.position.x - this.mTargetPositionX > 0f)
                    {
                        this.isRight = false;
                    }
                    else
                    {
                        this.isRight = true;
                    }
                    this.currentState = CameraFollower.State.StartMove;
                    this.BulbaAnimation.wrapMode = WrapMode.Once;
                    if (this.isRight)
                    {
                        this.BulbaAnimation.Play("startMove");
                    }
                    else
                    {
                        this.BulbaAnimation.Play("startMoveLeft");
                    }
                }
                break;
            case CameraFollower.State.StartMove:
                if (!this.BulbaAnimation.isPlaying)
                {
                    this.currentState = CameraFollower.State.Move;
                    this.BulbaAnimation.wrapMode = WrapMode.Loop;
                    this.BulbaAnimation.Play("move");
                }
                break;
            case CameraFollower.State.Move:
                // Walking continues while the target is more than 0.05 away or the loop is
                // mid-cycle (fractional phase between 0.02 and 0.98; for example, 3.5 gives 0.5).
                // Once close and near a cycle boundary, wrapMode becomes Once so the clip stops at
                // the end of the cycle and EndMove follows.
                if (Mathf.Abs(base.transform.position.x - this.mTargetPositionX) > 0.05 || (this.BulbaAnimation["move"].normalizedTime - Mathf.Floor(this.BulbaAnimation["move"].normalizedTime) >= 0.02 && this.BulbaAnimation["move"].normalizedTime - Mathf.Floor(this.BulbaAnimation["move"].normalizedTime) <= 0.98))
                {
                    if (base.transform.position.x - this.mTargetPositionX > 0f)
                    {
                        this.isRight = false;
                    }
                    else
                    {
                        this.isRight = true;
                    }
                }
                else
                {
                    this.BulbaAnimation.wrapMode = WrapMode.Once;
                }
                if (!this.BulbaAnimation.isPlaying)
                {
                    this.currentState = CameraFollower.State.EndMove;
                    this.BulbaAnimation.wrapMode = WrapMode.Once;
                    if (this.isRight)
                    {
                        this.BulbaAnimation.Play("endMove");
                    }
                    else
                    {
                        this.BulbaAnimation.Play("endMoveLeft");
                    }
                }
                // The character faces +x (90°) when the target lies ahead to the right, or while
                // firstLaunch is set; otherwise it faces 270°.
                if (base.transform.position.x < this.mTargetPositionX || this.firstLaunch)
                {
                    base.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
                }
                else
                {
                    base.transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
                }
                {
                    Vector3 position = base.transform.position;
                    // Each frame closes the fraction deltaTime·speed of the remaining gap. With
                    // speed 2 at 60 fps that is about 3.3%, so x only approaches the target, and
                    // the 0.05 threshold decides when the walk counts as arrived.
                    position.x = Mathf.Lerp(position.x, this.mTargetPositionX, Time.deltaTime * this.speed);
                    base.transform.position = position;
                }
                break;
            case CameraFollower.State.EndMove:
                if (!this.BulbaAnimation.isPlaying)
                {
                    this.currentState = CameraFollower.State.Idle;
                    this.BulbaAnimation.wrapMode = WrapMode.Loop;
                    if (this.isRight)
                    {
                        this.BulbaAnimation.Play("idle");
                    }
                    else
                    {
                        this.BulbaAnimation.Play("idleLeft");
                    }
                }
                break;
            case CameraFollower.State.End:
                // readyToStart becomes true only after the exit animation finishes. StartLevel
                // cleared it beforehand.
                if (!this.BulbaAnimation.isPlaying)
                {
                    this.readyToStart = true;
                }
                break;
        }
    }
}
