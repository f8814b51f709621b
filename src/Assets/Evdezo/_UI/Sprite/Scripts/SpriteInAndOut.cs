/*
 * Shows and hides a sprite through a small state machine: Appear and Disappear requests move it
 * out of Idle or Active, and Update waits out any delay before playing the "appear" or "disappear"
 * clip. When the clip stops, Update snaps to its last frame and turns the child MeshRenderers on
 * or off. If there is no clip, the switch happens at once. Awake finds the Animation and
 * AudioSource when they are not assigned, and Start hides everything and sets the state to Idle.
 */
using UnityEngine;

// Useful for separate transition from another by animation issue
public class SpriteInAndOut : MonoBehaviour
{
	/// <summary>
	/// Idle is hidden and only accepts Appear, Active is shown and only accepts Disappear, and the
	/// other two are transitions that Update steps through.
	/// </summary>
	private enum State
	{
		Idle,
		Appear,
		Active,
		Disappear
	}

	public Animation spriteAnimation;
	public AudioClip appearSound;
	public AudioClip disappearSound;
	public AudioSource audioSource;
	
	private State currentState;
	/// <summary>
	/// Seconds to wait before a transition starts. The two plain requests set it to zero.
	/// </summary>
	private float delay;
	/// <summary>
	/// Counts up toward delay while it is zero or more. -1 means the wait is over and a clip may be
	/// playing, so Update then polls isPlaying instead.
	/// </summary>
	private float currentTime;
	public Renderer spriteRenderer;
	public Renderer spriteRendererIcon;
	/// <summary>
	/// When true, spriteRenderer stays enabled even while Idle, and only the child MeshRenderers
	/// are hidden.
	/// </summary>
	public bool mustBeVisible;

	public bool IsActive { get { return currentState == State.Active; } }
    public bool IsInactive { get { return currentState == State.Idle; } }

	private void Awake()
	{
		if (spriteAnimation == null) {
            spriteAnimation = GetComponentInChildren<Animation>();

            if (spriteAnimation == null)
            {
                Transform parentTransform = transform.parent;

                // Walks up the parent chain and takes the first ancestor that has an Animation,
                // stopping at the root.
                do
                {
                    if (parentTransform != null && parentTransform.animation != null)
                    {
                        spriteAnimation = parentTransform.animation;
                        break;
                    }
                    if(parentTransform == null)
                    {
                        break;
                    }
                    parentTransform = parentTransform.parent;

                } while (parentTransform != null);
            }
		}


        if (spriteRenderer == null)
        {
            Debug.LogError("SpriteInAndOut : no renderer was set on \"" + gameObject.name + "\"");
        }

		if (audioSource == null) {
			// Falls back to the AudioSource on this object, then to one on its children.
			audioSource = audio;
			
			if (audioSource == null)
            {
                audioSource = GetComponentInChildren<AudioSource>();
            }
		}
	}
	
    private void Start()
	{
        if (spriteAnimation != null && spriteAnimation["appear"] != null)
        {
            // Samples the appear clip at time 0 so the object starts in its pre-appear pose.
            spriteAnimation.gameObject.SampleAnimation(spriteAnimation["appear"].clip, 0);
        }

        // GetComponentsInChildren also returns this object's own MeshRenderer.
        MeshRenderer[] meshesRenderer = GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer meshesRender in meshesRenderer)
        {
            meshesRender.enabled = false;
        }

        if (mustBeVisible == false)
            spriteRenderer.enabled = false;

        currentState = State.Idle;
	}
    public void Appear()
    {
        // The delay is cleared even when the call is ignored because the state is not Idle.
        delay = 0;

        if (currentState != State.Idle)
            return;

        currentState = State.Appear;

        currentTime = 0;
    }

    public void AppearAfterDelay(float delay)
    {
        // The delay is stored before the state check, so an ignored call still replaces the delay
        // of a transition that is already waiting.
        this.delay = delay;
        if (currentState != State.Idle)
            return;

        currentState = State.Appear;

        currentTime = 00;
    }
	public void Disappear()
	{
        delay = 0;

        if (currentState != State.Active)
			return;
		
		currentState = State.Disappear;
		
		currentTime = 00;
    }

    public void DisappearAfterDelay(float delay)
    {
        this.delay = delay;


        // Unlike Disappear, there is no state check: this starts a disappearance from any state.
        // It also moves the object to the "Inactive" layer.
        currentState = State.Disappear;

        currentTime = 00;
        gameObject.layer = LayerMask.NameToLayer("Inactive");
    }
	
	private void Update()
	{
		switch (currentState) {
		case State.Appear :
                // Example: AppearAfterDelay(0.5) adds deltaTime each frame until currentTime
                // reaches 0.5. Then the sprite is shown, the clip starts and currentTime becomes
                // -1.
                if (currentTime >= 0)
                {
                    if (currentTime < delay)
                    {
                        currentTime += Time.deltaTime;
                    }
                    else
                    {
                        spriteRenderer.enabled = true;
                        currentTime = -1;

                        if (spriteAnimation != null && spriteAnimation["appear"] != null)
                        {
                            spriteAnimation.Play("appear");
                        }
                        else
                        {
                            MeshRenderer[] meshesRenderer = GetComponentsInChildren<MeshRenderer>();

                            foreach (MeshRenderer meshesRender in meshesRenderer)
                            {
                                meshesRender.enabled = true;
                            }

                            // With no appear clip, the meshes are enabled and the state becomes
                            // Active in the same frame.
                            currentState = State.Active;
                        }
                        if (audioSource != null && appearSound != null)
                        {
                            // PlayerPrefs.GetInt returns 0 for a missing key, so no sound plays
                            // until "FX" has been saved as 1.
                            if (PlayerPrefs.GetInt("FX") == 1)
                                audioSource.PlayOneShot(appearSound);
                        }
                    }
                }
                else if(spriteAnimation.isPlaying == false)
				{
                    // Once playback has stopped, samples the clip's final frame so the end pose is
                    // exact before the meshes are shown.
                    if (spriteAnimation != null && spriteAnimation["appear"] != null)
                    {
                        spriteAnimation.gameObject.SampleAnimation(spriteAnimation["appear"].clip, spriteAnimation["appear"].length);
                    }
                    MeshRenderer[] meshesRenderer = GetComponentsInChildren<MeshRenderer>();

                    foreach (MeshRenderer meshesRender in meshesRenderer)
                    {
                        meshesRender.enabled = true;
                    }
                    currentState = State.Active;
				}
			break;

		case State.Disappear :

                if (currentTime >= 0)
                {
                    if (currentTime < delay)
                    {
                        currentTime += Time.deltaTime;
                    }
                    else
                    {
                        currentTime = -1;

                        if (spriteAnimation != null && spriteAnimation["disappear"] != null)
                        {
                            spriteAnimation.Play("disappear");
                        }
                        else
                        {
                            // With no disappear clip, everything is hidden in the same frame.
                            currentState = State.Idle;
                            MeshRenderer[] meshesRenderer = GetComponentsInChildren<MeshRenderer>();

                            foreach (MeshRenderer meshesRender in meshesRenderer)
                            {
                                meshesRender.enabled = false;
                            }
                            if (mustBeVisible == false)
                                spriteRenderer.enabled = false;
                        }
                        if (audioSource != null && disappearSound != null)
                        {
                            if (PlayerPrefs.GetInt("FX") == 1)
                                audioSource.PlayOneShot(disappearSound);
                        }
                    }
                }
                else if (spriteAnimation.isPlaying == false)
				{

                    if (spriteAnimation != null && spriteAnimation["disappear"] != null)
                    {
                        // Snaps to the end of the disappear clip before hiding the meshes.
                        spriteAnimation.gameObject.SampleAnimation(spriteAnimation["disappear"].clip, spriteAnimation["disappear"].length);
                    }
                    currentState = State.Idle;
                    MeshRenderer[] meshesRenderer = GetComponentsInChildren<MeshRenderer>();

                    foreach (MeshRenderer meshesRender in meshesRenderer)
                    {
                        meshesRender.enabled = false;
                    }
                    if (mustBeVisible == false)
                        spriteRenderer.enabled = false;
                    
				}

			break;

		}
	}
}
