/*
 * Shows a sprite-sheet bubble next to a followed object while both CameraDragging and
 * CameraFollower report blocked. It steps the texture offset through uvAnimationTileX by
 * uvAnimationTileY frames over animationLength. It hides once the sheet plus timeToClamp has
 * elapsed, or when either camera unblocks. stopDrawing then keeps it from restarting until
 * dragging unblocks.
 */
using UnityEngine;

public class BubbleManager : MonoBehaviour 
{
	private static BubbleManager mInstance;
	
	public static BubbleManager Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	public GameObject		objectToFollow;
		
	public int			uvAnimationTileX = 4;
	public int			uvAnimationTileY = 2;
	
	public float		animationLength = 1.0f;

	public float		timeToClamp = 1.0f;
	
	private Renderer	bubbleRenderer;
	
	private float		framerate;

	private Vector2		currentTileSize;
	
	private float 		currentTime;

	public bool 		stopDrawing;

	
	void Awake()
	{
		bubbleRenderer = GetComponentInChildren<Renderer>();
	}
	
	// Use this for initialization
	void Start ()
	{
		mInstance = this;
		// Seconds per frame; the defaults give 1 / (4 * 2) = 0.125.
		framerate = animationLength / (uvAnimationTileX * uvAnimationTileY);
		currentTileSize = new Vector2(1.0f /uvAnimationTileX, 1.0f / uvAnimationTileY);
		bubbleRenderer.enabled = false;
	}
	
	public void StartAnimation()
	{
		bubbleRenderer.material.mainTextureOffset = Vector2.zero;
		currentTime					= 0.0f;
		bubbleRenderer.enabled 		= true;
		stopDrawing 				= false;
	}
	
	public void StopAnimation()
	{
		currentTime 			= 0.0f;
		bubbleRenderer.enabled 	= false;
		stopDrawing 			= true;
	}
		
	// Update is called once per frame
	void Update () 
	{
		if(bubbleRenderer.enabled == true)
		{
			Vector3 newPos		= objectToFollow.transform.position;
			newPos.x			+= 0.9f;
			newPos.y			+= 2.17f;
			newPos.z			-= 0.7f;
			transform.position	= newPos;
			
			// Calculate index
			int index 		= (int)(currentTime / framerate);
			// Once time passes the last frame the index is clamped, so the final tile holds for up
			// to timeToClamp seconds.
			if(index >= (uvAnimationTileX*uvAnimationTileY))
			{
				index = uvAnimationTileX*uvAnimationTileY - 1;
			}
			
		  // split into horizontal and vertical index
		  int uIndex = index % uvAnimationTileX;
		  // Example: with 4 columns, index 5 gives uIndex 1 and vIndex 1, an offset of (0.25,
		  // 0.5).
		  int vIndex = index / uvAnimationTileX;
		
		  // build offset
		  Vector2 offset = new Vector2(uIndex * currentTileSize.x, vIndex * currentTileSize.y);
	
		  bubbleRenderer.material.mainTextureOffset = offset;
		
		  currentTime += Time.deltaTime;
		
			if(currentTime > animationLength + timeToClamp 
				|| !CameraDragging.Instance.IsBlocked
				|| !CameraFollower.Instance.IsBlocked)
			{
				StopAnimation();
			}
		}
		else
		{
			// Only an unblocked drag clears stopDrawing, so a bubble that timed out returns on the
			// next blocked period and not straight away.
			if(!CameraDragging.Instance.IsBlocked)
			stopDrawing = false;
			
			if(CameraDragging.Instance.IsBlocked 
				&& CameraFollower.Instance.IsBlocked
				&& stopDrawing == false)
				StartAnimation();
		}
	}
}
