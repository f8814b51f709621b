/*
 * Moves a crow between the waypoints in balizePath in response to the player. Trigger zones call
 * EnterFarZone and then EnterNearZone. Update turns the near entry into a timed flight to the next
 * waypoint, where the crow idles until the zones fire again. At the last waypoint the crow keeps
 * facing the player. There, ColliderHit plays "ko", after which Update calls
 * PlayerStatus.Instance.AddItem. Reset returns the crow to the first waypoint.
 */
using UnityEngine;

public class CrowManager : MonoBehaviour 
{
	//liste des balises où elle se rendra au hasard
	public GameObject[] balizePath;
	
	//le temps au bout duquel la corbeille sera arrivée
	public float[] timeToReach;
	
	//le temps pendant lequel elle s'arratera
	public float[] timeToWait;
	private float waitingTime;
	private int currentBalize;
	private float currentTime;

	enum SUSHISTATE {IDLE, FARENTER, NEARENTER, MOVE, END }
	/// <summary>
	/// Holds a SUSHISTATE value cast to int.
	/// </summary>
	private int state;

	//la position de depart
	private Vector3 oldPosition;
	
	//boolean activated when the start panel appear and is used to start the timer
	private bool timerPaused;
	
	static CrowManager instance;
	
	public static CrowManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	public bool IsAtEnd
	{
		get
		{
			if (currentBalize == balizePath.Length-1)
				return true;
			return false;
		}
	}
	
	private void Awake()
	{
		// Only the first instance to wake becomes the singleton.
		if(instance == null)
		{
			instance = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
		//if there is no path set
		if (balizePath.Length == 0) 
		{
			Debug.Log("Aucune balise spécifiée pour l'EvilSushi");		
			return;
		}
		
		//if the path have not the same amount of balises and timers
		if (balizePath.Length != timeToReach.Length) 
		{
			Debug.Log("Aucun timer de transition spécifiée pour l'EvilSushi");		
			return;
		}
		
		//if the path have not the same amount of balises and timers
		if (balizePath.Length != timeToWait.Length) 
		{
			Debug.Log("Aucun timer de transition spécifiée pour l'EvilSushi");
			return;
		}
		
		animation.wrapMode = WrapMode.Loop;
		animation.Play("flyloop");
		
		
		transform.position = balizePath[0].transform.position;
		
		if(currentBalize != balizePath.Length-1)
		{
			transform.LookAt(balizePath[currentBalize+1].transform.position);
		}
		
		state = (int)SUSHISTATE.IDLE;
		
		waitingTime = 0f;
		timerPaused = true;
	}
	
	public void EnterFarZone()
	{
		// Only reacts from IDLE, so staying in the far trigger every frame does not restart the
		// bubble.
		if(state == (int)SUSHISTATE.IDLE)
		{
			CrowBubbleManager.Instance.StartAnimation();
			state = (int)SUSHISTATE.FARENTER;
			
			transform.LookAt(PlayerStatus.Instance.transform.position);
		}
	}
	
	public void EnterNearZone()
	{
		// Requires the far zone first; a near entry from any other state is ignored.
		if(state == (int)SUSHISTATE.FARENTER)
		{
			state = (int)SUSHISTATE.NEARENTER;
			
			if(currentBalize != balizePath.Length-1)
			{
				transform.LookAt(balizePath[currentBalize+1].transform.position);
			}
		}
	}

	public void ColliderHit(Collider currentCollider)
	{
		// Has an effect only at the last waypoint. Turning the hit collider into a trigger stops
		// it acting as a solid collider afterwards.
		if(currentBalize == balizePath.Length-1)
		{
			transform.LookAt(balizePath[0].transform.position);
			state = (int)SUSHISTATE.END;
			
			animation.wrapMode = WrapMode.Once;
			animation.Play("ko");
			
			currentCollider.isTrigger = true;
		}
	}

	public void Reset()
	{
		transform.position = balizePath[0].transform.position;
		currentBalize = 0;
		
		if(currentBalize != balizePath.Length-1)
		{
			transform.LookAt(balizePath[currentBalize+1].transform.position);
		}
		
		state = (int)SUSHISTATE.IDLE;
		
		waitingTime = 0f;
		timerPaused = true;
	}
	
	public void StartTimer()
	{
		timerPaused = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if(LevelStatus.Instance.IsWaiting)
		{
			return;
		}
		
		if(!timerPaused) 
		{
			if(state == (int)SUSHISTATE.IDLE || state == (int)SUSHISTATE.FARENTER)
			{
				waitingTime += Time.deltaTime;
			}
		}

		switch(state)
		{
		case (int)SUSHISTATE.FARENTER:
			transform.LookAt(PlayerStatus.Instance.transform.position);
			break;
			
		// NEARENTER lasts one frame: it records the start point and switches to MOVE.
		case (int)SUSHISTATE.NEARENTER:
			if(currentBalize != balizePath.Length-1)
			{
				transform.LookAt(balizePath[currentBalize+1].transform.position);
			}
			
			state = (int)SUSHISTATE.MOVE;
			oldPosition = transform.position;
			
			currentTime = 0f;
			
			break;
			
		case (int)SUSHISTATE.MOVE:
		
			if(currentBalize != balizePath.Length-1)
			{
				// timeToReach[i+1] is the flight time to waypoint i+1; with 2 s, the crow is
				// halfway there after 1 s. timeToReach[0] is not read here.
				transform.position = Vector3.Lerp(oldPosition, balizePath[currentBalize+1].transform.position, currentTime/timeToReach[currentBalize+1]);
				
				currentTime += Time.deltaTime;
				
				// On arrival the crow idles at the new waypoint, facing the next one, or the
				// player if this is the last.
				if(currentTime > timeToReach[currentBalize+1])
				{
					state = (int)SUSHISTATE.IDLE;
					currentBalize++;
					
					if(currentBalize != balizePath.Length-1)
					{
						transform.LookAt(balizePath[currentBalize+1].transform.position);
					}
					else
					{
						transform.LookAt(PlayerStatus.Instance.transform.position);
					}
					
					waitingTime = 0f;
				}
			}
			else
			{
				transform.LookAt(PlayerStatus.Instance.transform.position);
			}
			break;
			
		case (int)SUSHISTATE.END:
			// Once "ko" stops, AddItem is called on every frame for as long as the state stays
			// END.
			if(!animation.isPlaying)
			{
				PlayerStatus.Instance.AddItem();
			}
			break;
			
		default:
			break;
		}
	}
}
