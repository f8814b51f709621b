/*
 * Singleton particle burst. Emit starts a timer, and Update keeps the emitter on for the first 1.5
 * seconds and then off. Calling Emit again restarts it.
 */
using UnityEngine;

public class EndParticles : MonoBehaviour
{
	static EndParticles instance;

	public static EndParticles Instance
	{
		get
		{
			return instance;
		}
	}
	
	float currentTime;
	
	void Awake () 
	{
		// -1 marks the timer as not started.
		currentTime = -1.0f;
		instance = this;
		
		particleEmitter.emit = false;
	}
	
	public void Emit()
	{
		currentTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(currentTime >= 0.0f)
		{	
			currentTime += Time.deltaTime;
			if(currentTime < 1.5f)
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
