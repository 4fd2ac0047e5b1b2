using Pathfinding;
using UnityEngine;
using System.Collections;

/** This is a simple follower AI for the 2D platformer character */
[RequireComponent(typeof (PlatformerCharacter2D))]
[RequireComponent(typeof (Seeker))]
public class MusicianAI : MonoBehaviour
{
	/** What to follow */
	public Transform target;
	
	/** The Point, that the AI needs to step on to jump it's obstacles */
	private Transform jumpPoint;
	
	/** How many times a second to recalculate path. Set this to \a 0 to disable path updating */
	public float updateRate = 2F;
	
	public float startDistance = 5F;
	
	public bool allowJump = true;
	
	public LayerMask jumpOnlyOver;
			
	/* Cached Seeker component */
	private Seeker seeker;
	
	/** Cached Rigidbody2D component */
	private Rigidbody2D rb;
		
	private PlatformerCharacter2D character;
	
	/** The calculated path */
	public Path path;
	public ForceMode2D fMode;
	
	/** Should moving be stopped ? */
	public bool stopMoving = false;
	
	/** The max distance from the AI to a waypoint for it to continue to the next waypoint */
	public float nextWaypointDistance = 3;
	
	private bool jump = false;
	
	/** The waypoint we are currently moving towards */
	private int currentWaypoint = 0;

	private bool searchingTarget;
	private float nextTimeToJump;
	private float nextTimeToSearchTarget;

    private Vector3 direction;

    [HideInInspector]
    public bool pathIsEnded;
	
	void Awake ()
	{
		character = GetComponent<PlatformerCharacter2D>();
		jumpPoint = transform.FindChild("JumpPoint");
	}

	void Start () {
		seeker = GetComponent<Seeker>();
		rb = GetComponent<Rigidbody2D>();
	}
	
	/// <summary>
	/// Runs only once until pathIsEnded is cleared. Update returns early while stopMoving is set,
	/// so no new target is searched for.
	/// </summary>
	void StopMoving()
	{
	    if (!pathIsEnded)
	    { 
	        //reset everything
	        path = null;
	        target = null;
            pathIsEnded = true;

	        character.Move(Vector2.zero, false, jump, true);
	    }
	}

    void Update()
    {
        if (stopMoving)
        {
            StopMoving();
            return;
        }

 	    if (target == null)
	    {
	        FindTarget();
	        return;
	    }
       
        // searchingTarget makes sure only one UpdatePath loop starts per target. FindTarget clears
        // it when it picks a target.
        if (!searchingTarget)
        {
            searchingTarget = true;
            StartPathByDistance();
            StartCoroutine(UpdatePath());
        }
    }

	/** Starts searching for path to the target */
	void StartPathByDistance () {
		seeker.StartPath(transform.position, target.position, OnPathComplete);
	}

	/** Searches for a new path to the current target position updateRate times a second
	  */
	IEnumerator UpdatePath () {
        
        // The loop ends once target is null. updateRate 2 gives one path request every 0.5 s.
        if (target == null)
		{
			yield break;
		}

        StartPathByDistance();

		yield return new WaitForSeconds (1F/updateRate);
		StartCoroutine (UpdatePath());
	}
		
	/** Called when a path has completed.
	 *
	 *	\see OnPathComplete(Path)
	 */
	public void OnPathComplete (Path p) {
		// Failed paths are dropped, and the previous path stays in use.
		if (!p.error) {
			path = p;
			//Reset to zero so that it starts at the first waypoint while following the path
			currentWaypoint = 0;
		} 
	}

	void FixedUpdate () {

	    if (target == null)
	    {
	        return; 
	    }

        if (allowJump)
	    {
            CheckJumpPoint();
	    }
		
		if(path == null)
		{
            return;
		}

		// pathIsEnded stays true after the last waypoint is used. It is cleared only when a new
		// path resets currentWaypoint to 0.
		if (currentWaypoint >= path.vectorPath.Count) 
		{
		    if (pathIsEnded)
		    {
		        return;
		    }

		    pathIsEnded = true;
			return;
		} else
		{
		    pathIsEnded = false;
		}

        direction = (path.vectorPath[currentWaypoint] - transform.position).normalized;
        // The unit direction is scaled by 50 times the step. With a 0.02 s fixed step the length
        // is 1, a full-input move.
        direction *= 50 * Time.fixedDeltaTime;
        
        // Paths of three or fewer waypoints count as arrived, so the character stops, but a
        // pending jump is still passed.
        if (path.vectorPath.Count > 3)
        {
            character.Move(new Vector2(direction.x, direction.y), false, jump, true);
        }
        else
        {
            character.Move(Vector2.zero, false, jump, true);
        }
        // The jump request is used by one Move and then cleared, so one linecast hit gives one
        // jump.
        jump = false;

		//Check if we are close enough to the next waypoint
		//If we are, proceed to follow the next waypoint
		float dist = Vector3.Distance (transform.position,path.vectorPath[currentWaypoint]);
		if (dist < nextWaypointDistance) {
			currentWaypoint++;
			return;
		}
	}

    /// <summary>
    /// Polls at most every 0.5 s and takes whichever object tagged "Instrument" the search returns
    /// first.
    /// </summary>
    void FindTarget()
    {
        if (nextTimeToSearchTarget <= Time.time)
        {
            GameObject go = GameObject.FindGameObjectWithTag("Instrument");
            if (go != null)
            {
                target = go.transform;
                searchingTarget = false;
            }
            nextTimeToSearchTarget = Time.time + 0.5f;
        }
    }

    /// <summary>
    /// A hit on the line from the body to JumpPoint over jumpOnlyOver layers requests a jump. The
    /// check runs at most every 0.5 s. Flip mirrors JumpPoint so that it stays in front.
    /// </summary>
    private void CheckJumpPoint()
    {
        if (nextTimeToJump <= Time.time)
        {
            Debug.DrawLine(transform.position, jumpPoint.position, Color.green);
            RaycastHit2D hit = Physics2D.Linecast(transform.position, jumpPoint.position, jumpOnlyOver);

            if (hit.collider != null)
            {
                Debug.Log(hit.collider.name);
                jump = true;
            }
            nextTimeToJump = Time.time + 0.5f;
        }
    }
}
