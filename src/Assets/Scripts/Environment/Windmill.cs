/*
 * Alternates a windmill between idle and blowing phases on a timer. While blowing, it eases the
 * spin animation toward speed 30, emits wind particles and activates the child BlowZone; between
 * blows it eases back to speed 1 and switches both off. Awake points the particle velocity against
 * the BlowZone's forward direction and picks a region of the particle texture from that direction.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class Windmill : MonoBehaviour {

	private float mCurrentTime;
	private bool mIsBlowing;
	/// <summary>
	/// The state of the default clip, whose speed Update eases between 1 and 30.
	/// </summary>
	private AnimationState mWindmillAnimation;
	private ParticleEmitter mWindEmitter;
    private BlowZone mBlowZone;

    public float timeBetweenBlow = 1;
    public float blowDuration = 1;
    public float blowPower = 1;
    public float particlePower = 8f;
	
	private System.Collections.IEnumerator LoadWindTexture()
	{
		yield return null;
		
		Renderer particleRenderer = mWindEmitter.GetComponentInChildren<ParticleRenderer>();
		particleRenderer.material.mainTexture = Resources.Load("Game/wind_cloud_level44") as Texture2D;
		
	}

	void Awake() {
		// Take the anim
		mWindmillAnimation		= animation[animation.clip.name];

		// Take the emitter
		Transform windPosition	= transform.Find("Wind");
		// Needs a child named "Wind"; its emitter is used if present, otherwise the first one
		// below it.
		mWindEmitter			= windPosition.particleEmitter;
		
		if (mWindEmitter == null) {
			mWindEmitter = windPosition.GetComponentInChildren<ParticleEmitter>();
		}
		
		mWindEmitter.emit		= false;
		
		// Get power zone
		mBlowZone = GetComponentInChildren<BlowZone>();
		
		BlowZone lBlowZone = GetComponentInChildren<BlowZone>();
		Vector3 lLookDirection = lBlowZone.transform.forward;
		
		Renderer lParticleRenderer = windPosition.GetComponentInChildren<ParticleRenderer>();



		
		// Axis-aligned directions each pick a quarter of the texture: +z gives (0,0), -z (0.5,0),
		// +x (0.5,0.5) and -x (0,0.5).
		if(Mathf.Approximately( lLookDirection.z , 1f ))
		{
			
			lParticleRenderer.material.mainTextureOffset = new Vector2( 0, 0);
		}
		else if(Mathf.Approximately( lLookDirection.z , -1f ))
		{
			lParticleRenderer.material.mainTextureOffset = new Vector2( 0.5f, 0);
		}
		else if(Mathf.Approximately( lLookDirection.x , 1f ))
		{
			
			lParticleRenderer.material.mainTextureOffset = new Vector2( 0.5f, 0.5f);
		}
		else if(Mathf.Approximately(lLookDirection.x , -1f ))
		{
			lParticleRenderer.material.mainTextureOffset = new Vector2(0, 0.5f);
		}
		else
			{

			// Diagonal directions load another texture one frame later and use half its width. The
			// signs of x and z choose the left or right half.
			StartCoroutine(LoadWindTexture());

			lParticleRenderer.material.mainTextureScale = new Vector2( 0.5f, 1);

			if(lLookDirection.x < 0f && lLookDirection.z < 0f)
			{
				lParticleRenderer.material.mainTextureOffset = new Vector2( 0, 0);
			}
			else if(lLookDirection.x > 0f && lLookDirection.z < 0f)
			{
				lParticleRenderer.material.mainTextureOffset = new Vector2( 0.5f, 0);
			}
			else
			{
				Debug.LogError( "Windmill : Direction now coded (" + lLookDirection + ")" );
			}
		}

		// Example: forward (0,0,1) with particlePower 8 gives a particle velocity of (0,0,-8).
		mWindEmitter.worldVelocity = -lLookDirection * particlePower;
	}

	void Start() {
		// Done in Start so that mBlowZone, found in Awake, is set first.
		mBlowZone.mPower = blowPower;
	}

	void Update() {
		if (LevelStatus.Instance.IsWaiting)
			return;
		if (mIsBlowing) {
			// A Lerp factor of deltaTime * 10 eases the speed toward its target. Frames longer
			// than 0.1 s push the factor past 1, and Lerp clamps it, so the speed snaps to the
			// target.
			mWindmillAnimation.speed = Mathf.Lerp (mWindmillAnimation.speed, 30, Time.deltaTime * 10);

			if (mCurrentTime >= blowDuration) {
				mIsBlowing				= false;
				mWindEmitter.emit		= false;
				// The timer resets to 0 rather than subtracting, so any overshoot is dropped at
				// each phase change.
				mCurrentTime			= 0;
				mBlowZone.IsActive		= false;
			}
		}
		else {
			mWindmillAnimation.speed = Mathf.Lerp (mWindmillAnimation.speed, 1, Time.deltaTime * 10);

			if (mCurrentTime >= timeBetweenBlow) {
				mIsBlowing				= true;
				mWindEmitter.emit		= true;
				mCurrentTime			= 0;
				mBlowZone.IsActive		= true;
			}
		}

		mCurrentTime += Time.deltaTime;
	}
}
