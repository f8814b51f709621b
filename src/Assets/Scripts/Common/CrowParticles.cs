/*
 * Singleton that moves its legacy particle emitter 0.4 units below a given point and emits 15
 * particles there.
 */
using UnityEngine;

public class CrowParticles : MonoBehaviour
{
	static CrowParticles mInstance;
	
	public static CrowParticles Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	void Awake () 
	{
		mInstance = this;
	}
	
	public void Emit(Vector3 newPosition)
	{
		newPosition.y -= 0.4f;
		transform.position = newPosition;
		particleEmitter.Emit(15);
	}
}
