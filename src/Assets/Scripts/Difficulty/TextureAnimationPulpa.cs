using UnityEngine;

public class TextureAnimationPulpa : MonoBehaviour {

	/// <summary>
	/// IDLE -&gt; FIRST_FRAME (only if clampFirstFrame &gt; 0) -&gt; ANIMATION -&gt; LAST_FRAME.
	/// From there, forward play returns to IDLE, and reverse play runs BACK_ANIMATION -&gt;
	/// BACK_FIRST_FRAME -&gt; ANIMATION. A loopCount of 0 loops forever; n &gt; 0 goes to ENDED
	/// after n cycles.
	/// </summary>
	private enum ANIMATION_STATE {
		IDLE,
		FIRST_FRAME,
		ANIMATION,
		LAST_FRAME,
		BACK_ANIMATION,
		BACK_FIRST_FRAME,
		ENDED
	};

	public int uvAnimationTileX = 4; // Number of columns of the sheet
	public int uvAnimationTileY = 4; // Number of rows of the sheet
	public float animationLength = 1f; // Total time of animation
	public int nbSpriteToIgnore = 0; // Number of sprites you want to ignore of the sprites sheet
	public int loopCount = 0;
	public float clampFirstFrame;
	public float clampLastFrame;
	public bool reverse;
	public float fadeBeginning;
	public float fadeEnding;
	
	private Renderer mRenderer; // Your renderer
	private float mFrameRate; // Frame rate of your animation
	private Vector2 mSize; // Size of the UV
    private float mCurrentTime; // Time of the current frame
    private int mState; // Current state of animation
    
	private float mCurrentFadingTime; // Time of current fading

	void Start() {
		mRenderer = renderer; // Take the renderer from the object

		if (mRenderer == null) { // Try to take it in the children
			mRenderer = gameObject.GetComponentInChildren<Renderer>();
		}

		// This is seconds per sprite, not a rate. A 4x4 sheet with 1 ignored and a length of 1.5
		// gives 1.5 / 15 = 0.1 s. If no sprites are left, this divides by zero.
		mFrameRate = animationLength / (uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore); // Compute the frame rate of the animation
		// For a 4x4 sheet this is (0.25, 0.25) in UV units.
		mSize = new Vector2(1f/uvAnimationTileX, 1f/uvAnimationTileY); // Compute the size of your sprites
		mState = (int)ANIMATION_STATE.IDLE; // Setting the state of the animation up before to start it

		// Check for no negative values
		if (clampFirstFrame < 0)
			clampFirstFrame = 0;

		if (clampLastFrame < 0)
			clampLastFrame = 0;

		if (fadeBeginning < 0)
			fadeBeginning = 0;

		if (fadeEnding < 0)
			fadeEnding = 0;

		// A clamp replaces one frame's time with a longer hold. With a 0.1 s frame,
		// clampFirstFrame 0.5 adds 0.4 s to the total.
		float totalAnimationTime = animationLength;

		// Compute the total time usefull to check the fading don't overlap itself
		if (clampFirstFrame > 0)
			totalAnimationTime += clampFirstFrame - mFrameRate;

		if (clampLastFrame > 0)
			totalAnimationTime += clampLastFrame - mFrameRate;

		// Check that the fading don't overlap itself
		if (totalAnimationTime < fadeBeginning + fadeEnding) {
			fadeBeginning = totalAnimationTime / 2;
			fadeEnding    = totalAnimationTime / 2;
          
		}
    }
	
	void Update() {

		switch (mState) {
		case (int)ANIMATION_STATE.IDLE: {
			// UV origin is bottom-left, so y = 1 - tile height selects the top-left sprite.
			Vector2 locOffset		= new Vector2(0, 1 - mSize.y);

			mRenderer.material.SetTextureOffset("_MainTex", locOffset);

			// Set up before to state of play animation

			mCurrentTime		= 0;
			mCurrentFadingTime	= 0;
			// Start fully transparent when a fade-in is configured.
			if (fadeBeginning > 0)
				{
				Color locDarkerColor = Color.white;
				locDarkerColor.a = 0;
				mRenderer.material.SetColor("_Color", locDarkerColor);
				}
			
			if (clampFirstFrame > 0) { // If use of the first frame
				mState = (int)ANIMATION_STATE.FIRST_FRAME;
			}
			else {
				mState = (int)ANIMATION_STATE.ANIMATION;
			}
			break;
		}

		case (int)ANIMATION_STATE.FIRST_FRAME: {

			if (mCurrentFadingTime < fadeBeginning) {
				Color locDarker = Color.white;
				float locRatio = Mathf.Lerp(0, 1, mCurrentFadingTime / fadeBeginning);
				locDarker.a = locRatio;
				mCurrentFadingTime += Time.deltaTime;

				mRenderer.material.SetColor("_Color", locDarker);

			}

			Vector2 locOffset		= new Vector2(0, 1 - mSize.y);
			mRenderer.material.SetTextureOffset("_MainTex", locOffset);

			// Hold for clampFirstFrame minus one frame, because ANIMATION then shows sprite 0 for
			// that frame. The overshoot carries into the next state.
			if (mCurrentTime >= clampFirstFrame - mFrameRate) { // Stop the first frame to start the animation
				mCurrentTime -= clampFirstFrame - mFrameRate;
				mState = (int)ANIMATION_STATE.ANIMATION;
			}

			break;
		}

		case (int)ANIMATION_STATE.BACK_FIRST_FRAME: {

			// Alpha here follows the time left in the hold, not mCurrentFadingTime.
			float locRemainingTime = clampFirstFrame - mCurrentTime;
			if (locRemainingTime < fadeBeginning) {
				Color locDarker = Color.white;
				float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeBeginning);
				locDarker.a = locRatio;
				mCurrentFadingTime += Time.deltaTime;
				
				mRenderer.material.SetColor("_Color", locDarker);
				
			}
			
			Vector2 locOffset		= new Vector2(0, 1 - mSize.y);
			mRenderer.material.SetTextureOffset("_MainTex", locOffset);
			
			if (mCurrentTime >= clampFirstFrame - mFrameRate) {
				if (loopCount > 0) {

					loopCount--;

					if ( loopCount == 0) {
						mState = (int)ANIMATION_STATE.ENDED;
						break;
					}
				}
				mCurrentTime -= clampFirstFrame - mFrameRate;
				mState = (int)ANIMATION_STATE.ANIMATION;
			}
			
			break;
		}


		case (int)ANIMATION_STATE.ANIMATION: {
			
			// see if the animation is starting (Only fade in)
			if (mCurrentFadingTime < fadeBeginning) {
				Color locDarker = Color.white;
				float locRatio = Mathf.Lerp(0, 1, mCurrentFadingTime / fadeBeginning);
				locDarker.a = locRatio;
				mCurrentFadingTime += Time.deltaTime;
				
				mRenderer.material.SetColor("_Color", locDarker);
				
			}

			// Example at t = 0.35 s with a 0.1 s frame: sprite 3, column 3, row 0, offset (0.75,
			// 0.75).
			int locIndexSprite = (int)(mCurrentTime / mFrameRate); // Compute the index of your sprite in the animation
			
			// Max the nbSpriteToIgnore 
			if( locIndexSprite >= uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore)
				locIndexSprite = uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore - 1;
			
			int locCurrentColumn	= locIndexSprite % uvAnimationTileX; // X position of sprite into the sheet
			int locCurrentRow		= locIndexSprite / uvAnimationTileX; // Y position of sprite into the sheet
			Vector2 locOffset		= new Vector2(locCurrentColumn * mSize.x, (1 - (locCurrentRow + 1) * mSize.y)); // Compute the position of the UV 
			
			// Avoid under zero
			if(locOffset.y < 0)
				locOffset.y = 0;
			
			mRenderer.material.SetTextureOffset("_MainTex", locOffset); // Set the position of the UV
			
			// If we need stop the animation on the last frame
			if (clampLastFrame > 0) {
				
				// The remaining time includes the last-frame hold, so the fade-out can start
				// before LAST_FRAME.
				float locRemainingTime = animationLength - mFrameRate - mCurrentTime + clampLastFrame;
				if (locRemainingTime < fadeEnding) {
					
					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeEnding);
					locDarker.a = locRatio;
					
					mRenderer.material.SetColor("_Color", locDarker);
					// Start fade in if ended before fading
					mCurrentFadingTime = 0;
					
				}
				
				// Leave when the last sprite's own frame begins; LAST_FRAME then holds that sprite
				// for clampLastFrame.
				if (mCurrentTime >= animationLength - mFrameRate) { // Stop the first frame to start the animation
					mCurrentTime -= animationLength - mFrameRate;
					mState = (int)ANIMATION_STATE.LAST_FRAME;
				}
			}
			else { // else juste check if we have to start over the animation
				
				float locRemainingTime = animationLength - mCurrentTime;
				
				if (locRemainingTime < fadeEnding) {
					
					
					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeEnding);
					locDarker.a = locRatio;
					
					mRenderer.material.SetColor("_Color", locDarker);
					// Start fade in if ended before fading
					mCurrentFadingTime = 0;
					
				}
				
				if (mCurrentTime >= animationLength) {
					
					mCurrentTime -= animationLength;
					mState = (int)ANIMATION_STATE.LAST_FRAME;
				}
			}

			break;
		}

		case (int)ANIMATION_STATE.BACK_ANIMATION: {
		

			
			// Indices run backward. At t = 0 the index equals the sprite count and is clamped to
			// the last sprite.
			int locIndexSprite = (int)((animationLength - mCurrentTime) / mFrameRate); // Compute the index of your sprite in the animation
			
			// Max the nbSpriteToIgnore 
			if( locIndexSprite  >= uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore)
				locIndexSprite  = uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore - 1;
			
			int locCurrentColumn	= locIndexSprite % uvAnimationTileX; // X position of sprite into the sheet
			int locCurrentRow		= locIndexSprite / uvAnimationTileX; // Y position of sprite into the sheet
			Vector2 locOffset		= new Vector2(locCurrentColumn * mSize.x, (1 - (locCurrentRow + 1) * mSize.y)); // Compute the position of the UV 
			
			// Avoid under zero
			if(locOffset.y < 0)
				locOffset.y = 0;
			
			mRenderer.material.SetTextureOffset("_MainTex", locOffset); // Set the position of the UV

			if (mCurrentFadingTime < fadeEnding) {
				Color locDarker = Color.white;
				float locRatio = Mathf.Lerp(0, 1, mCurrentFadingTime / fadeEnding);
				locDarker.a = locRatio;
				mCurrentFadingTime += Time.deltaTime;
				
				mRenderer.material.SetColor("_Color", locDarker);
				
			}
			
			// If we need stop the animation on the last frame
			if (clampFirstFrame > 0) {
				
				float locRemainingTime = animationLength - mFrameRate - mCurrentTime + clampFirstFrame;
				
				if (locRemainingTime < fadeBeginning) {
					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeBeginning);
					locDarker.a = locRatio;
					
					mRenderer.material.SetColor("_Color", locDarker);
					// Start fade in if ended before fading
					mCurrentFadingTime = 0;
					
				}
				
				if (mCurrentTime >= animationLength - mFrameRate) { // Stop the first frame to start the animation
					mCurrentTime -= animationLength - mFrameRate;
					mState = (int)ANIMATION_STATE.BACK_FIRST_FRAME;
				}
			}
			else { // else juste check if we have to start over the animation
                

				float locRemainingTime = animationLength - mCurrentTime;
				
				if (locRemainingTime < fadeBeginning) {

					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeBeginning);
					locDarker.a = locRatio;

					mRenderer.material.SetColor("_Color", locDarker);
					// Start fade in if ended before fading
					mCurrentFadingTime = 0;
					
				}


				if (mCurrentTime >= animationLength) {
					if (loopCount > 0) {
						
						loopCount--;
						
						if ( loopCount == 0) {
							mState = (int)ANIMATION_STATE.ENDED;
							break;
						}
					}
					mCurrentTime -= animationLength;
					mState = (int)ANIMATION_STATE.ANIMATION;
				}
            }

			break;
		}
			
		case (int)ANIMATION_STATE.LAST_FRAME: {

			// The last sprite in use. A 4x4 sheet with 1 ignored gives index 14: column 2, row 3,
			// offset (0.5, 0).
			int locIndexSprite		= uvAnimationTileX * uvAnimationTileY - nbSpriteToIgnore - 1;
			int locCurrentColumn	= locIndexSprite % uvAnimationTileX; // X position of sprite into the sheet
			int locCurrentRow		= locIndexSprite / uvAnimationTileX; // Y position of sprite into the sheet
			Vector2 locOffset		= new Vector2(locCurrentColumn * mSize.x, (1 - (locCurrentRow + 1) * mSize.y)); // Compute the position of the UV 

			// Avoid under zero
			if(locOffset.y < 0)
				locOffset.y = 0;
			
			mRenderer.material.SetTextureOffset("_MainTex", locOffset); // Set the position of the UV

			// Check if playing backward (Only fade out)
			if (reverse) {
				
				if (mCurrentTime < fadeBeginning) {
					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, mCurrentTime / fadeBeginning);
					locDarker.a = locRatio;
					mRenderer.material.SetColor("_Color", locDarker);
				}

			}
			// Check if is forward
			else {
				
				float locRemainingTime = clampLastFrame - mCurrentTime;
				if (locRemainingTime < fadeEnding) {
					Color locDarker = Color.white;
					float locRatio = Mathf.Lerp(0, 1, locRemainingTime / fadeEnding);
					locDarker.a = locRatio;
					mRenderer.material.SetColor("_Color", locDarker);
				}
			}


			if (mCurrentTime >= clampLastFrame) { // Stop the first frame to start the animation
				
				// Going backward
				if (reverse) {
					
					mState = (int)ANIMATION_STATE.BACK_ANIMATION;
					mCurrentTime -= clampLastFrame;
				}
				else {
					
					if (loopCount > 0) {
						
						loopCount--;
						
						if ( loopCount == 0 ) {
							mState = (int)ANIMATION_STATE.ENDED;
							break;
						}
					}
					
					// Start the animation from the first sprite
					mState = (int)ANIMATION_STATE.IDLE;
				}
			}

			break;
		}

		// Keep forcing full transparency every frame once the loops are used up.
		case (int)ANIMATION_STATE.ENDED: {
			Color locClearColor = Color.white;
			locClearColor.a = 0;
			mRenderer.material.SetColor("_Color", locClearColor);
			break;
		}

		default: {
			break;
		}

		}

		// Time advances after the state logic in every state, ENDED included.
		mCurrentTime += Time.deltaTime; // Info the time of the animation

	}
}
