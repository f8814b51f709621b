/*
 * Emits particles from this object's emitter for about 0.35 seconds after each Emit call.
 * currentTime is -1 while idle, and Emit restarts the window at 0.
 */
using UnityEngine;

public class StartParticles : MonoBehaviour
{
	static StartParticles instance;
	float currentTime;
	
	public static StartParticles Instance { get { return instance; } }
	
	void Awake()
	{
		currentTime = -1;
		instance = this;
		particleEmitter.emit = false;
	}
	
	public void Emit()
	{
		currentTime = 0;
	
	}
	
	void Update()
	{
		if(currentTime >= 0) {
			currentTime += Time.deltaTime;
			if(currentTime >= 0.0001f)
			{
				if(currentTime < 0.35f)
				{
					particleEmitter.emit = true;			
				}
				else
				{
					particleEmitter.emit = false;
				}
				
			}
		}
	}
}
