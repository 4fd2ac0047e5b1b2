/*
 * Drives an enemy character along A* paths toward one of three destinations, chosen by distance.
 * It heads for the enemy target when that target is within attackDistance, for the nearest
 * bakery-tagged object when the Pocket child holds something, and otherwise for the nearest
 * unparented ingredient. Update finds a target by tag, then starts a coroutine that re-requests a
 * path updateRate times per second, and Seeker hands each result to OnPathComplete. FixedUpdate
 * walks the waypoints and feeds direction, jump and attack flags into PlatformerCharacter2D.Move.
 * Jump requests come from a stuck-body check, a jump-point overlap test and an upward-destination
 * test, each throttled by its own next-time field.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;
using UnityEngine.UI;

[RequireComponent (typeof (PlatformerCharacter2D))]
[RequireComponent (typeof (Seeker))]
public class EnemyAI : MonoBehaviour {
	
	/// <summary>
	/// The coroutine waits 1/updateRate seconds between requests, so the default 2 re-plans every
	/// 0.5 s.
	/// </summary>
	public float updateRate = 2f;
	public Transform target;

	public bool allowJump = true;

	public string tagNearestBakery = "PaczkisBakeryDoors";

	public string[] tagsEnemy = {"Player"};

	private Seeker seeker;

	public Path path;

	public float nextWaypointDistance = 3;

	private int currentWaypoint = 0;
	
	public ForceMode2D fMode;

	[HideInInspector]
	public bool pathIsEnded = false;
	
	public float attackDistance = 5f;

	public LayerMask jumpOnlyOverLayer;

	public LayerMask jumpOnlyOnLayer;

	private bool searchingTarget = false;
	private Rigidbody2D rb;
	private PlatformerCharacter2D character;
	private Vector2 fakeTarget;

	private bool jump;
	public bool stopMoving;
	public bool attack;

	private GameObject[] sensedIngredients;
	
	/// <summary>
	/// This is the last position found by searchNearestWithTag, and it stays unchanged when no
	/// candidate matches.
	/// </summary>
	private Vector2 nearestObject;

	private float nextTimeToJump;
	
	private float nextTimeToCheckJump;
	
	private float nextTimeToSearchTarget;

	private float nextTimeToSearchFakeTarget;
	
	private float nextTimeToSearchIngredient;

	private float nextTimeToUnblock;
	
	private Transform pocket;

	private Vector3 direction;

	private float jumpPointRadius = 0.7f;

	private Transform jumpPoint;

	void Awake() {
		character = GetComponent<PlatformerCharacter2D>();

		jumpPoint = transform.FindChild("JumpPoint");

		pocket = transform.FindChild("Pocket");
	}

	void Start () {
		seeker = GetComponent<Seeker>();
		rb = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// pathIsEnded makes this act once per stop. Clearing target makes Update search again after
	/// stopMoving turns false.
	/// </summary>
	void StopMoving() {
		if(!pathIsEnded) {
			
			path = null;
	
			target = null;

			fakeTarget = transform.position;

			pathIsEnded = true;

			character.StopMoving();
			
			attack = false;
		}
	}

	void Update() {

		if(stopMoving) {

			StopMoving();
			return;

		} else if(target == null) {	
			FindEnemy();
			return;
		}

		// FindEnemy resets this flag when it assigns a target, which allows one new coroutine
		// start.
		if(!searchingTarget) {
			searchingTarget = true;

			StartPathByDistance();

			StartCoroutine(UpdatePath ());
		}
	}

	void StartPathByDistance() {

		
		float distance = Vector2.Distance(transform.position, target.position);

		// With attackDistance 5, a target 4 units away gets a direct path with attack on. At 6
		// units the path goes to a bakery or an ingredient instead.
		if(distance <= attackDistance) {

			seeker.StartPath(transform.position,target.position, OnPathComplete);

			attack = true;
			
		} else if(pocket && pocket.childCount >= 1) {
			
		FindNearestBakery();

		seeker.StartPath(transform.position, nearestObject, OnPathComplete);

			attack = false;

		} else {

			FindNearestIngredient();
			seeker.StartPath(transform.position, nearestObject, OnPathComplete);
			attack = false;
		}
	}

	/// <summary>
	/// Each run re-plans, waits, then starts a new copy of itself, and it ends once target is null.
	/// </summary>
	IEnumerator UpdatePath () {
		if(target == null) {
			yield break;
		}

		StartPathByDistance();

		yield return new WaitForSeconds (1f/updateRate);
		StartCoroutine (UpdatePath());
	}

	public void OnPathComplete (Path p) {
		// A failed path is dropped, so the previous path stays in use.
		if (!p.error) {
			path = p;
			currentWaypoint = 0;
		}
	}

	private void PathEnded() {
		
	}

	private void FixedUpdate() {
		if(target == null) {
			return;
		}

		// A body with exactly zero velocity counts as stuck and gets a jump at most once every 5
		// seconds.
		if(UnityEngine.Time.time > nextTimeToUnblock && rb.velocity == Vector2.zero) {
			jump = true;
			nextTimeToUnblock  = UnityEngine.Time.time+5f;
		}

		if(allowJump) {
			CheckJumpPoint();
		}

		if (path == null) {
			return;
		}

		// Past the last waypoint the path is marked ended once. A new path resets the index, and
		// the flag then clears here.
		if (currentWaypoint >= path.vectorPath.Count) {
			if (pathIsEnded) {
				return;
			}

			PathEnded();
			pathIsEnded = true;
			return;
		} else { 
			pathIsEnded = false; 
		}

		direction = (path.vectorPath[currentWaypoint]-transform.position).normalized;
		// The unit direction is scaled by 50 times the fixed step, so a 0.02 s step gives length
		// 1.
		direction *= 50f*Time.fixedDeltaTime;

		// On paths of three or fewer waypoints the character gets zero movement but can still jump
		// and attack.
		if(path.vectorPath.Count > 3) {
			bool  onJumpLayer = Physics2D.OverlapCircle(transform.position, jumpPointRadius, jumpOnlyOnLayer);

			if(UnityEngine.Time.time > nextTimeToJump ) {
				
		
				// An upward jump needs y above 0, a higher destination and overlap with
				// jumpOnlyOnLayer, then waits 1.4 s.
				if(transform.position.y > 0f) {
					if(nearestObject.y - transform.position.y > 0f && onJumpLayer && allowJump) {
						jump = true;
						
						nextTimeToJump = UnityEngine.Time.time + 1.4f;
					}
				}

			}

			
						
			
			character.Move(new Vector2(direction.x, direction.y), false, jump, true, attack, false);

		} else {
			character.Move(Vector2.zero, false, jump, true, attack, false);
		}

		// Clearing jump after Move makes each request fire only once.
		jump = false;

		// Check if we are close enough to the next waypoint
		// If we are, proceed to follow the next waypoint
		
		
		float dist = Vector3.Distance (transform.position,path.vectorPath[currentWaypoint]);
		if (dist < nextWaypointDistance) {
			currentWaypoint++;
			return;
		}
	}

	void FindNearestIngredient() {
		if(UnityEngine.Time.time > nextTimeToSearchIngredient) {
			
			searchNearestWithTag("Ingredient", true);

			nextTimeToSearchIngredient = UnityEngine.Time.time + 2f;

		}
	}

	void FindNearestBakery() {
		if(UnityEngine.Time.time > nextTimeToSearchIngredient) {
			
			searchNearestWithTag(tagNearestBakery);

			nextTimeToSearchIngredient = UnityEngine.Time.time + 2f;

		}
	}

	/// <summary>
	/// The scan keeps the smallest distance, and with checkIfHaveParent it skips objects that have
	/// a parent transform.
	/// </summary>
	void searchNearestWithTag(string tag, bool checkIfHaveParent = false) {
		sensedIngredients = GameObject.FindGameObjectsWithTag(tag);

			float _distance = Mathf.Infinity;

			foreach (GameObject ingredient in sensedIngredients) {
				if(checkIfHaveParent && ingredient.transform.parent != null) continue;

				float distance = Vector2.Distance(ingredient.transform.position, transform.position);

				if(_distance > distance) {
					_distance = distance;
					nearestObject = ingredient.transform.position;
				}
			}
	}

	void FindFakeTarget() {

		if(Time.time > nextTimeToSearchFakeTarget) {
			float value = Random.Range(2f, 15f);

			float operation = Random.Range(-1.0f, 1.0f);
			

			// value times operation spans -15 to 15. For example, value 10 and operation -0.5 move
			// x by +5.
			fakeTarget = new Vector3(transform.position.x - value * operation, 0, 0);

			searchingTarget = false;

			nextTimeToSearchFakeTarget = Time.time + 4f;
		}


	}


	void FindEnemy() {

		if(Time.time > nextTimeToSearchTarget) {
			// Tags are tried in order and the first match wins. The 0.5 s delay is set only when a
			// target is found.
			foreach(string _tag in tagsEnemy) {
				GameObject target_t = GameObject.FindGameObjectWithTag(_tag);
				if(target_t != null) {
					target = target_t.transform;
					searchingTarget = false;
					
					nextTimeToSearchTarget = Time.time + 0.5f;

					break;
				}
			}
		}
	}

	void CheckJumpPoint() {
		if(Time.time > nextTimeToCheckJump) {

			

			Debug.DrawLine(transform.position, jumpPoint.position, Color.green);
			// Every 0.6 s this overwrites jump with a 0.7-radius overlap test at jumpPoint against
			// jumpOnlyOverLayer.
			jump = Physics2D.OverlapCircle(jumpPoint.position, jumpPointRadius, jumpOnlyOverLayer);
			
			nextTimeToCheckJump = Time.time + 0.6f;
		}
	}
}
