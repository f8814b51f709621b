/*
 * Emits a burst of particleCount particles at a point whose y is replaced by the given height;
 * Instance searches the scene when no Awake has set it yet.
 */
using UnityEngine;

public class BangParticles : MonoBehaviour 
{
	private static BangParticles mInstance;
	
	public static BangParticles Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(BangParticles)) as BangParticles;
			}
			
			return mInstance;
		}
	}
	
	public int	particleCount = 20;
	
	// Use this for initialization
	void Awake () 
	{
		mInstance = this;
	}
		
	public void Emit(Vector3 objectPosition, float height)
	{
		Vector3 position	= objectPosition;
		position.y			= height;
		transform.position	= position;
		
		particleEmitter.Emit(particleCount);
	}
}
