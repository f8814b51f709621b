/*
 * Switches an object between a solid "Ground" state and a trigger-only "Extra" state while playing
 * or rewinding its animation. Awake finds the Animation and Collider on the object or in its
 * children.
 */
using UnityEngine;

public class PlayAndHide : MonoBehaviour
{
    private Animation mAnimation;
    private Collider mCollider;

    // Use this for initialization
    void Awake()
    {
        mAnimation = animation;
        if (mAnimation == null)
            mAnimation = gameObject.GetComponentInChildren<Animation>();

        mCollider = collider;
        if (mCollider == null)
            mCollider = gameObject.GetComponentInChildren<Collider>();
    }

    public void Reset()
    {
        mAnimation.Stop();
        // Samples the clip at time 0 so the object shows its first frame again.
        mAnimation.gameObject.SampleAnimation(mAnimation.clip, 0);

        mCollider.isTrigger = false;
        gameObject.layer = LayerMask.NameToLayer("Ground");
    }

    public void Play()
    {
        mAnimation.Play();

        mCollider.isTrigger = true;
        gameObject.layer = LayerMask.NameToLayer("Extra");
    }

    void Update()
    {
    }
}
