/*
 * Gun that fires a raycast from a FirePoint child toward a FireEndpoint child. If a "CNJoystick2"
 * object exists, its events drive firing; otherwise FixedUpdate reads Fire1, firing once per press
 * when fireRate is 0 and at fireRate shots per second otherwise. Shoot uses up a round, plays
 * effects and pushes and damages what it hits. It only raises shootRecoil and emptyMagazine, which
 * the next FixedUpdate turns into the recoil-reset and reload coroutines. The reloading flag
 * blocks shots for the whole reload.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class Weapon : MonoBehaviour {

	private GameObject	cnJoystick;
	private CNJoystick	joystick;

	public 	bool		inArm = false;
	public 	LayerMask	whatToHit;

	public 	AudioClip	shootSound;
	public 	AudioClip	reloadSound;

	public	float		fireRate = 1f;
	public 	float		Damage = 10f;
	public 	float		maxShootRange = 10f;


	public	Transform	BulletTrailPrefab;
	public	Transform	BulletHitPrefab;
	public	Transform	BulletHolesPrefab;
	public	Transform	MuzzleFlashPrefab;

	private Animator recoilAnim;

	private int		roundsInMagazine;
	public 	int		magazineCapacity = 6;
	private bool	emptyMagazine = false;
	private bool	reloading = false;
	private float	timeToFire = 0;
	private Transform firePoint;
	private Transform fireEndpoint;
	private bool	shootRecoil = false;
	private bool	fire;

	private Transform parent;
	
	void Awake()
	{
		cnJoystick = GameObject.Find("CNJoystick2");

		if (cnJoystick != null) {
			joystick = cnJoystick.GetComponent<CNJoystick>();
			joystick.ControllerMovedEvent += ControllerMoved;
			joystick.FingerLiftedEvent += FingerLifted;
		}

		recoilAnim = transform.FindChild ("Sprite").GetComponent<Animator>();

		firePoint = transform.FindChild ("FirePoint");
		fireEndpoint = transform.FindChild ("FireEndpoint");

		if (firePoint == null) {
			Debug.LogError ("No FirePoint!!");
		}

		parent = transform.parent;

		roundsInMagazine = magazineCapacity;
	}


	void ControllerMoved(Vector3 v, CNAbstractController obj)
	{
		if (inArm && Time.time > timeToFire) {
			// The gap between shots is 1/fireRate; fireRate 2 gives 0.5 s. With fireRate 0 the
			// float division yields infinity, blocking further shots until FingerLifted resets
			// timeToFire.
			timeToFire = Time.time + 1/fireRate;	
			Shoot ();
		}
	}

	void FingerLifted(CNAbstractController obj)
	{
		// A semi-auto weapon (fireRate 0) fires once a push of the stick, as once a press of Fire1.
		if (fireRate == 0) {
			timeToFire = 0;
		}
	}

	void Update()
	{
		// The press is latched in Update so it isn't lost between physics steps.
		if (!fire) {
			fire = Input.GetButtonDown ("Fire1");
		}
	}

	void FixedUpdate () {

		// Fire1 input is read only when no joystick was found in Awake.
		if (cnJoystick == null) {

			// semi-auto
			if (fireRate == 0) {
				if (inArm && fire) {
					Shoot ();			
				}
			} else {
				// full-auto
				if (inArm && Input.GetButton ("Fire1") && Time.time > timeToFire) {
					timeToFire = Time.time + 1/fireRate;	
					Shoot ();
				}
			}
		}
		fire = false;
		if (shootRecoil) {
			StartCoroutine( ShootRecoilStop() );
			shootRecoil = false;
		}
		if (emptyMagazine) {
			StartCoroutine(Reload());
			emptyMagazine = false;
		}
	}

	private void Shoot()
	{
		if (reloading) { return; }
		// With no rounds left no shot goes out, and emptyMagazine starts a reload on the next
		// FixedUpdate.
		if (roundsInMagazine > 0) { roundsInMagazine--; } else { emptyMagazine = true; return; }

		Vector2 firePointPosition = new Vector2 (firePoint.position.x, firePoint.position.y);
		Vector2 fireEndpointPosition = new Vector2 (fireEndpoint.position.x, fireEndpoint.position.y);

		// The ray runs toward FireEndpoint, is capped at maxShootRange and hits only the whatToHit
		// layers.
		RaycastHit2D hit = Physics2D.Raycast (firePointPosition, fireEndpointPosition - firePointPosition, maxShootRange, whatToHit);
	
		ShootEffect();
		Instantiate (BulletTrailPrefab, firePoint.position, Quaternion.FromToRotation (Vector3.right, fireEndpointPosition - firePointPosition));
		Debug.DrawLine (firePoint.position, hit.point, Color.red);

		// Non-enemy hits spawn an impact effect chosen by the collider's tag.
		if (hit.collider != null && hit.collider.tag != "Enemy")
		{
			Transform hitEffect = Instantiate (BulletHitPrefab, hit.point, Quaternion.FromToRotation (Vector3.right, hit.normal)) as Transform;
			if (hitEffect) {
				hitEffect.GetComponent<BulletHit>().PlayEffectByTag(hit.collider.tag);
			}
		}

		if (hit.rigidbody != null) {

			// The push is (maxShootRange - distance) × Damage along the shot, with the distance
			// raised to at least 5. With the defaults (range 10, Damage 10), a hit at 2 or 5 units
			// gives force 50 and a hit at 8 gives 20.
			float hitRange = (hit.point - firePointPosition).magnitude;

			if (hitRange < 5f) {
				hitRange = 5f;
			}

			Vector2 shootDir = (hit.point - firePointPosition).normalized;
			Vector2 shootForce = new Vector2(shootDir.x * (maxShootRange-hitRange) * Damage, shootDir.y * (maxShootRange-hitRange) * Damage);
			Rigidbody2D hitRigidbody = hit.rigidbody;
			Transform hitTransform = hit.transform;

			hitRigidbody.AddForce (shootForce);

			// An enemy also gets a bullet hole and damage. Any Destructable component is damaged
			// as well, so one object can take both.
			if (hitTransform.tag == "Enemy")
			{
				HoleEffect(hit, 1);
				hitTransform.GetComponent<Enemy>().DamageEnemy((int) Damage);
			}

			Destructable destructable = hitTransform.GetComponent<Destructable>();

			if (destructable != null)
			{
				destructable.Damage((int) Damage);
			}
		}
	}

	/// <summary>
	/// Weight 1 or 2 divides the hole's scale. The hole sticks to the hit object and is removed
	/// after 30 s. Its spawn interval is 0.004 × Damage, which is 0.04 at Damage 10.
	/// </summary>
	private void HoleEffect(RaycastHit2D hit, int weight = 1)
	{
		Transform hitEffect = Instantiate (BulletHolesPrefab, hit.point, Quaternion.FromToRotation (Vector3.right, hit.normal)) as Transform;

		if (weight > 0 && weight < 3) {
			hitEffect.localScale = hitEffect.localScale / weight;
		}
		hitEffect.parent = hit.transform;
		hitEffect.GetComponent<ParticleGenerator> ().spawningTime = 0.004f * Damage;

		Destroy (hitEffect.gameObject, 30f);
	}

	/// <summary>
	/// The muzzle flash gets a random uniform scale of 0.6 to 0.9 and lasts 0.035 s. Setting
	/// shootRecoil lets the next FixedUpdate schedule the recoil reset.
	/// </summary>
	private void ShootEffect()
	{
		((ParticleSystem)firePoint.GetComponent ("ParticleSystem")).Play ();

		shootRecoil = true;
		recoilAnim.SetBool ("Fire", true);

		GetComponent<AudioSource> ().clip = shootSound;
		GetComponent<AudioSource> ().pitch = Random.Range (1.0f, 1.12f);
		GetComponent<AudioSource> ().Play ();

		Transform muzzleFlash = Instantiate(MuzzleFlashPrefab, new Vector2(firePoint.position.x, firePoint.position.y), firePoint.rotation) as Transform;
		muzzleFlash.parent = firePoint;
		float size = Random.Range (0.6f, 0.9f);
		muzzleFlash.localScale = new Vector3 (size, size, size);
		Destroy (muzzleFlash.gameObject, .035f);
	}

	/// <summary>
	/// The reload sound plays 1.5 s in, and the magazine refills 4 s in. reloading stays true
	/// throughout, so Shoot returns early.
	/// </summary>
	IEnumerator Reload()
	{
		reloading = true;

		yield return new WaitForSeconds (1.5f);

		GetComponent<AudioSource>().clip = reloadSound;
		GetComponent<AudioSource>().pitch = Random.Range (1.0f, 1.12f);
		GetComponent<AudioSource>().Play ();

		yield return new WaitForSeconds (2.5f);

		roundsInMagazine = magazineCapacity;
		StopCoroutine (Reload ());

		reloading = false;
	}

	/// <summary>
	/// Clears the Fire animator bool 0.1 s after a shot.
	/// </summary>
	IEnumerator ShootRecoilStop()
	{
		yield return new WaitForSeconds (.1f);
		recoilAnim.SetBool ("Fire", false);
		StopCoroutine (ShootRecoilStop ());
	}
}
