using UnityEngine;

public class CrowBubbleManager :MonoBehaviour {
	
	//image size and animation
	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 2;
	public float animationLength = 1f;

	//temps a prendre en compte en plus de l'animation
	public float timeToClamp = 1f;
	
	//l'objet sur laquels la bulle doit se positionner
	public GameObject objectToFollow;
	
	private float framerate;
	private Vector2 currentTileSize;
	private float currentTime;
	
	public AudioClip croa1, croa2;

	private Renderer currentRenderer;
	
	static CrowBubbleManager mInstance;
	
	public static CrowBubbleManager Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	private void Awake()
	{
		mInstance = this;
		currentRenderer = GetComponentInChildren<Renderer>();
	}
	
	// Use this for initialization
	void Start () 
	{
		// Seconds per tile. With 4x2 tiles over 1 s, each tile shows for 0.125 s.
		framerate = animationLength / (uvAnimationTileX * uvAnimationTileY);
		currentTileSize = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
		currentRenderer.enabled = false;
	}
	
	public void StartAnimation()
	{
		// Integer Random.Range excludes the upper bound, so each croak has an even chance.
		if(Random.Range(0, 2) == 0){
			audio.clip = croa1;
		}else{
			audio.clip = croa2;
		}
	
		audio.Play();
		currentRenderer.material.SetTextureOffset("_MainTex", Vector2.zero);
		currentTime = 0;
		currentRenderer.enabled = true;
	}
	
	public void StopAnimation()
	{
		currentTime = 0;
		currentRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(currentRenderer.enabled)
		{
			//on suis l'objet
			Vector3 newPosition = objectToFollow.transform.position;
			
			// Fixed offset from the followed object, applied every frame while visible.
			newPosition.x += 0.9f;
			newPosition.y += 2.17f;
			newPosition.z -= 0.7f;
			
			transform.position = newPosition;
		
		
			// Row-major tiles: index 5 on a 4-wide sheet gives u=1, v=1.
			int index = (int)(currentTime/framerate);

            // on clamp l'index pour pas dépasser la texture
            if (index >= uvAnimationTileX * uvAnimationTileY)
                index = uvAnimationTileX * uvAnimationTileY - 1;
			
            int u = index % uvAnimationTileX;
            int v = index / uvAnimationTileX;
			
			Vector2 offset = new Vector2(u * currentTileSize.x, v * currentTileSize.y);
			
			currentRenderer.material.SetTextureOffset("_MainTex", offset);
			
			currentTime += Time.deltaTime;
			
			// The last tile is held for timeToClamp seconds after the animation, then the bubble
			// hides.
			if(currentTime > animationLength + timeToClamp)
			{
				StopAnimation();
			}
		}
	}
}
