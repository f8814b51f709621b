/*
 * Plays a hint in which a hand sprite fades in with appear, steps through sprite-sheet tiles
 * during push, plays drag, steps back through the tiles during unleash and fades out with
 * disappear. Update advances one stage at a time. StopAnimation returns to Idle from any stage and
 * resets the pose and alpha. IsReady reports Idle, which LevelSelectorGui uses to time the next
 * hint.
 */
using UnityEngine;

public class LevelSelectorHand : MonoBehaviour
{
	private State currentState;
	
	public Animation handAnimation;
	public Renderer handRenderer;
	
	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 2;
	
	private float framerate;
	private Vector2 tileSize;
	
	#region Public properties
	
	public bool IsReady
	{
		get { return currentState == State.Idle; }
	}
	
	#endregion
	
	#region Private enumerations
	
	private enum State
	{
		Idle = 0,
		Animation1 = 2,
		Animation2 = 3,
		Animation3 = 4,
		Animation4 = 5,
		Animation5  =6
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake()
	{
		// framerate is the share of normalized clip time per tile, and tileSize is the UV size of
		// one tile; with the 4 by 2 defaults they are 0.125 and (0.25, 0.5).
		framerate = 1f / (uvAnimationTileX * uvAnimationTileY);
		tileSize = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
	}
	
	#endregion
	
	#region Private methods

	private void Initialize()
	{
		// Poses the hand at the start of appear and makes it fully transparent.
		handAnimation.gameObject.SampleAnimation(handAnimation["appear"].clip, 0);

		Color tempColor = Color.white;
		tempColor.a = 0;
		handRenderer.material.SetColor("_Color", tempColor);
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Start()
	{
		Initialize();

		currentState = State.Idle;
	}
	
	#endregion
	
	#region Public methods

	public void StartAnimation()
	{
		currentState = State.Animation1;
		
		Initialize();
		
		handAnimation.Play("appear");
	}
	
	public void StopAnimation()
	{
		currentState = State.Idle;
		handAnimation.wrapMode = WrapMode.Default;
		handAnimation.Stop();
		Initialize();
	}
	
	#endregion
	
	#region MonoBehaviour methods
	
	void Update()
	{
		switch (currentState) 
		{
		case State.Idle:
			return;
			
		case State.Animation1:
			Color tempColor = Color.white;
			tempColor.a = handAnimation["appear"].normalizedTime;
			if (!handAnimation.isPlaying) {
				tempColor.a = 1;
				currentState = State.Animation2;
				
				// ClampForever holds push on its last frame while its normalizedTime keeps rising
				// past 1, which the next stage uses to detect the end.
				handAnimation.wrapMode = WrapMode.ClampForever;
				
				handAnimation.Play("push");
			}
			handRenderer.material.SetColor("_Color", tempColor);
			break;
			
		case State.Animation2:
			// Maps clip time to a tile: normalizedTime 0.9 gives index 7, tile (3, 1) and offset
			// (0.75, 0.5); past the end, the index stays on the last tile.
			int index2 = (int)(handAnimation["push"].normalizedTime / framerate);
			if (index2 >= uvAnimationTileX * uvAnimationTileY) {
				index2 = uvAnimationTileX * uvAnimationTileY - 1;
			}
			int x2 = index2 % uvAnimationTileX;
            int y2 = index2 / uvAnimationTileX;
			
			Vector2 tempOffset2 = new Vector2(x2 * tileSize.x, y2 * tileSize.y);
			
			if (tempOffset2.y < 0) {
				tempOffset2.y = 0;
			}
			
			handRenderer.material.SetTextureOffset("_MainTex", tempOffset2);
			
			if (handAnimation["push"].normalizedTime > 1)
			{
				// Switching to Once lets drag finish, so the next stage can see its end through
				// isPlaying.
				handAnimation.wrapMode = WrapMode.Once;
				
				handAnimation.Stop();
				handAnimation.Play("drag");
				
				currentState = State.Animation3;
			}
			break;
			
		case State.Animation3:
			if (!handAnimation.isPlaying) {
				
				
				handAnimation.wrapMode = WrapMode.ClampForever;
				
				handAnimation.Play("unleash");
				
				currentState = State.Animation4;
			}
			break;
			
		case State.Animation4:
			int index4 = (int)(handAnimation["unleash"].normalizedTime / framerate);
			if (index4 >= uvAnimationTileX * uvAnimationTileY) {
				index4 = uvAnimationTileX * uvAnimationTileY - 1;
			}
			// Runs the tiles in reverse: at normalizedTime 0.1, index 0 becomes 7, giving offset
			// (0.75, 0.5).
			index4 = uvAnimationTileX * uvAnimationTileY - 1 - index4;
			int x4 = index4 % uvAnimationTileX;
            int y4 = index4 / uvAnimationTileX;
			
			Vector2 tempOffset4 = new Vector2(x4 * tileSize.x, y4 * tileSize.y);
			
			if (tempOffset4.y < 0) {
				tempOffset4.y = 0;
			}
			handRenderer.material.SetTextureOffset("_MainTex", tempOffset4);
			if (handAnimation["unleash"].normalizedTime > 1) {
				
				
				handAnimation.wrapMode = WrapMode.Default;
				
				handAnimation.Play("disappear");
				
				currentState = State.Animation5;
			}
			break;
			
		case State.Animation5:
			Color tempColor5 = Color.white;
			// Fades out as disappear plays; once it stops, the hand is hidden and Idle again.
			tempColor5.a = 1 - handAnimation["disappear"].normalizedTime;
			if (!handAnimation.isPlaying) {
				tempColor5.a = 0;
				currentState = State.Idle;
			}
			handRenderer.material.SetColor("_Color", tempColor5);
			break;
		}
	}
	
	#endregion
}
