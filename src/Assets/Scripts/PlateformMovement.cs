/*
 * Drives a platform along inspector-set waypoints, either looping, reversing at the ends, or
 * stopping after one pass. In Awake it also builds its surface by instancing a bamboo prefab on a
 * grid set by size, and resizes the root BoxCollider and the one on the child "Wood Zone" to
 * match. Update is frozen while LevelStatus reports waiting or paused.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlateformMovement : MonoBehaviour {

    public GameObject[] balizePath;
    public float speedPerSeconde;
    public float timeToStart;
    public bool isLooping = true;
    public bool playOnce = false;
    public bool startOnContact = false;
    public Transform bambousPrefab;

    public Vector2 size = Vector2.one;

    private int nbBalize;
    private int currentBalizeID;

    private Vector3 movement = Vector3.zero;
    private Vector3 targetBalizePosition;

    private float currentTime;

    private bool isMoving;
    private bool isStoped;
    private bool isWaiting;

    private int direction = 1;

    /// <summary>
    /// Only false is accepted, so contact can release the platform but only Reset makes it wait
    /// again.
    /// </summary>
    public bool IsWaiting
    {
        get { return isWaiting; }
        set { if (!value) isWaiting = false; }
    }

    void Awake()
    {
        nbBalize = balizePath.Length;
        if (nbBalize != 0)
        {
            transform.position = balizePath[0].transform.position;
            if (nbBalize > 1)
            {
                movement = balizePath[1].transform.position - transform.position;
                movement.Normalize();
                targetBalizePosition = balizePath[1].transform.position;
            }
        }
        
        isMoving = false;
        isStoped = false;
        isWaiting = true;
        currentBalizeID = 0;

        // Cells are two units apart and centred on the origin, using (int)size. Size (2,1) gives z
        // = 0 and x = -1 and 1, so there are two bamboos. Fractional sizes are truncated here but
        // not in the collider sizes below.
        for (int z = -((int)size.y - 1); z <= ((int)size.y - 1); z += 2)
        {
            for (int x = -((int)size.x - 1); x <= ((int)size.x - 1); x += 2)
            {
                Transform bambou = Instantiate(bambousPrefab) as Transform;
                bambou.parent = transform;
                bambou.localPosition = Vector3.zero - new Vector3(x, 0, z);
            }
        }

        // The cast requires the root collider to be a BoxCollider. Size (2,1) gives 4 by 1 by 2,
        // which covers the two-unit cells.
        BoxCollider collider = (BoxCollider)this.collider;
        collider.size = new Vector3(size.x * 2, 1, size.y * 2);

        // Expects a child named "Wood Zone" with its own BoxCollider, sized like the platform but
        // 6 units tall.
        Transform woodZone = transform.Find("Wood Zone");
        collider = (BoxCollider)woodZone.collider;
        collider.size = new Vector3(size.x * 2, 6, size.y * 2);
    }

    public void Reset()
    {
        if (nbBalize != 0)
        {
            transform.position = balizePath[0].transform.position;
            if (nbBalize > 1)
            {
                movement = balizePath[1].transform.position - transform.position;
                movement.Normalize();
                targetBalizePosition = balizePath[1].transform.position;
            }
        }

        isMoving = false;
        isStoped = false;
        isWaiting = true;
        currentBalizeID = 0;
        currentTime = 0;
        direction = 1;
    }

	// Update is called once per frame
	void Update () 
	{
        if (LevelStatus.Instance.IsWaiting)
            return;

        if (isStoped || startOnContact && isWaiting || LevelStatus.Instance.IsPaused)
            return;

        // isMoving is cleared only by Reset, so the timeToStart delay happens once, not at every
        // waypoint.
        if (!isMoving)
        {
            //on ajoute le temps passé pour faire bouger la plateforme
            currentTime += Time.deltaTime;

            //on attend le temps d'attente entre chaque plateforme et on verifie qu'on doit pas s'arreter la plateforme
            if ((currentTime < timeToStart) || (playOnce && currentBalizeID == nbBalize - 1))
            {
                return;
            }

            //la plateforme commence à bouger
            isMoving = true;
        }
        
        //on vérifie que la plateforme n'est pas arrivée au but
        if ((movement * speedPerSeconde * Time.deltaTime).magnitude < (targetBalizePosition - transform.position).magnitude)
        {
            transform.position += movement * speedPerSeconde * Time.deltaTime;
        }
        else
        {
            // Snaps onto the target when this frame's step would reach it, so the platform never
            // overshoots.
            transform.position = targetBalizePosition;

            if (isLooping)
            {
                // With 3 waypoints: reaching 2 targets 0, and reaching 0 wraps the index and
                // targets 1. With playOnce, the platform stops on reaching the last waypoint.
                if (currentBalizeID == nbBalize - 1)
                    currentBalizeID = 0;
                else
                    currentBalizeID++;

                if (currentBalizeID == nbBalize - 1)
                {
                    if (playOnce)
                    {
                        isStoped = true;
                        return;
                    }
                    else
                    {
                        targetBalizePosition = balizePath[0].transform.position;
                    }
                }
                else
                {
                    targetBalizePosition = balizePath[currentBalizeID+1].transform.position;
                }
            }
            else
            {
                // Ping-pong with 3 waypoints: reaching 2 gives target 1 while direction is still
                // +1. On reaching 1, direction flips to -1 and the target becomes 0.
                if (currentBalizeID + direction < 0 || currentBalizeID + direction >= nbBalize)
                    direction *= -1;

                currentBalizeID += direction;
                if( currentBalizeID == nbBalize-1 || currentBalizeID == 0 )
                {
                    if (playOnce)
                    {
                        isStoped = true;
                        return;
                    }
                    else
                    {
                        targetBalizePosition = balizePath[currentBalizeID - direction].transform.position;
                    }
                }
                else
                {
                    targetBalizePosition = balizePath[currentBalizeID + direction].transform.position;
                }
            }

            movement = targetBalizePosition - transform.position;
            movement.Normalize();
        }
	}
}
