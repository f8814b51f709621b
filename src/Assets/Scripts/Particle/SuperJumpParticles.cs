/*
 * Bursts eight orange and eight yellow particles at a point. Awake sets the static Instance and
 * gives each emitter a different texture offset.
 */
using UnityEngine;

public class SuperJumpParticles : MonoBehaviour
{
	static SuperJumpParticles instance;
	
	public ParticleEmitter orangeEmitter;
	public ParticleEmitter yellowEmitter;
	public static SuperJumpParticles Instance { get { return instance; } }
	
	void Awake()
	{
		instance = this;
	
		ParticleRenderer particleRenderer = orangeEmitter.GetComponent<ParticleRenderer>();
		
		particleRenderer.material.mainTextureOffset = new Vector2(0, 0.5f);
		
		particleRenderer = yellowEmitter.GetComponent<ParticleRenderer>();
		
		particleRenderer.material.mainTextureOffset = new Vector2(0f, 0f);
	}
	
	public void Emit(Vector3 newPosition)
	{
		// Moves this object 0.4 units below the given point before emitting.
		newPosition.y -= 0.4f;
		transform.position = newPosition;
		orangeEmitter.Emit(8);
		yellowEmitter.Emit(8);
		
		
	}
}
