/*
 * Plays the default animation and returns the configured jump factor.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class BigJumper : MonoBehaviour 
{
	public	Vector3		jumpFactor;
	
	public Vector3 Play()
	{
		animation.Play();
		
		return jumpFactor;
	}
}
