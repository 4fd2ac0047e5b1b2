/*
 * Throwable spear. While held, a Fire1 press latched in Update is consumed in FixedUpdate to throw
 * it. In flight it turns to face its velocity. On its first collision it sticks to what it hit,
 * deals 100 damage if that is tagged Enemy, and is destroyed after 5 s.
 */
using UnityEngine;

public class Spear : MonoBehaviour {

	private Rigidbody2D rb;

	[HideInInspector]
	public bool		inArm = false;

	public AudioClip throwSound;

	private bool flying = false;
	private bool fire;

	void Awake()
	{
		rb = GetComponent<Rigidbody2D> ();
	}

	void Update()
	{
		// The press is latched in Update so it isn't lost between physics steps.
		if (!fire) {
			fire = Input.GetButtonDown ("Fire1");
		}
	}

	void FixedUpdate()
	{
		if (inArm && fire) {
			Throw ();
		}
		fire = false;

		if (flying) {
			// Velocity is scaled by localScale.x so a mirrored spear still points along its path.
			// For example, velocity (-2, 1) with scale -1 becomes (2, -1) before the angle is
			// taken.
			Vector2 v = rb.velocity * transform.localScale.x;
			float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	private void Throw()
	{
		inArm = false;
		rb.isKinematic = false;

		// Direction comes from the parent's ArmRotation. The impulse is (±1, 0.5) × 2, that is
		// (±2, 1). Player is read from the root before unparenting.
		Vector2 dir = transform.parent.GetComponent<ArmRotation> ().armRight ? Vector2.right : Vector2.left;
		transform.root.GetComponent<Player> ().playerStats.Armed = false;
		transform.parent = null;
		rb.AddForce (new Vector2(dir.x, 0.5f) * 2, ForceMode2D.Impulse);
		flying = true;
		transform.GetComponent<Collider2D> ().isTrigger = false;

		GetComponent<AudioSource> ().clip = throwSound;
		GetComponent<AudioSource> ().pitch = Random.Range (0.8f, 1.1f);
		GetComponent<AudioSource> ().Play ();


	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (flying) {
			flying = false;

			// Snaps to the first contact point, then turns trigger and kinematic. Parenting it to
			// the hit object makes it move with that object.
			transform.position = coll.contacts [0].point;
			transform.GetComponent<Collider2D> ().isTrigger = true;
			rb.isKinematic = true;
			transform.SetParent(coll.transform);

			Destroy(gameObject, 5);

			if (coll.transform.tag == "Enemy")
			{
				coll.transform.GetComponent<Enemy>().DamageEnemy(100);
			}
		}
	}
}
