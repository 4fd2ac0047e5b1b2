/*
 * Drives the player's health, death, pickups and the view into buildings. Awake caches the Pocket,
 * the "Arm" child and two layer indices, which the collision and trigger handlers then rely on.
 * Collisions route ingredients into the Pocket, clocks into a time bonus, and weapons onto the
 * arm. Building triggers fade a cover child and hide or show the Windows layer on the main camera.
 * Death runs once through DamagePlayer, which removes control, notifies GameMaster and drops
 * pocket items and weapons. Start launches a coroutine that restarts itself to record distance
 * travelled, and Update treats falling below y = -15 as death.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {

	/// <summary>
	/// Killed lets death handling run only once. WeaponName holds the name of the weapon object now
	/// in the arm, which a pickup compares against.
	/// </summary>
	[System.Serializable]
	public class PlayerStats
	{
		public bool	Killed = false;
		public bool	Armed = false;
		public string WeaponName;
		public int 	Health = 100;
	}

	private Pocket		pocket;
	private Transform	arm;
	private LayerMask	buildingLayer;
	private LayerMask	windowsLayer;
	private GameObject	walls;

	/// <summary>
	/// Time before which clock contacts are ignored. Each pickup pushes it 0.3 s ahead, so repeated
	/// contacts in that window count once.
	/// </summary>
	private float		collectClockCooldown;
	public PlayerStats playerStats = new PlayerStats();

	void Awake()
	{
		pocket = GetComponent<Pocket> ();
		arm = transform.FindChild ("Arm");
	
		buildingLayer = LayerMask.NameToLayer ("Building");
		windowsLayer = LayerMask.NameToLayer ("Windows");

		ShowLayer (windowsLayer);
	}

	void Start()
	{
		lastPosition = transform.position;
		StartCoroutine(DistanceTraveled());
	}

	public void DamagePlayer(int damage)
	{
		playerStats.Health -= damage;

		// Because of the Killed check, hits after death only lower Health further. For example,
		// Health 10 and damage 30 gives -20 and kills; a second hit gives -50 without repeating
		// the death steps.
		if (playerStats.Health <= 0 && !playerStats.Killed)
		{
			Debug.Log ("player killed!");
			playerStats.Killed = true;
			GetComponent<Rigidbody2D> ().fixedAngle = false;
			Destroy (GetComponent<Platformer2DUserControl> ());
			GetComponent<PlatformerCharacter2D> ().StopMoving ();

			GameMaster.instance.KillPlayer (this);

			if (pocket) {
				pocket.DropItems ();
			}

			DropWeapons ();
		}
	}

	private void ShowLayer(LayerMask layer)
	{
		// Layer holds an index from NameToLayer, so it is shifted into a mask bit. For example,
		// layer 8 becomes 256, which is ORed in to show the layer or cleared to hide it.
		Camera.main.cullingMask |=  1 << layer;
	}

	private void HideLayer(LayerMask layer)
	{
		Camera.main.cullingMask &= ~(1 << layer);
	}

	/// <summary>
	/// Looks for a child named "BuildingCover". On entering, it passes 0 to the fade and moves the
	/// cover to z 2; on leaving, it passes 1 and moves it to z -3. Both fades last 0.3 s.
	/// </summary>
	private void BuildingCover(Transform itemTransform, bool reverse = false)
	{
		Transform cover = itemTransform.FindChild ("BuildingCover");

		if (cover)
		{
			if (reverse)
			{
				StartCoroutine (Animations.instance.FadeSpriteToWhite (1f, 0.3f, cover));
			} else {
				StartCoroutine (Animations.instance.FadeSpriteToWhite (0f, 0.3f, cover));
			}

			Vector3 pos = cover.localPosition;
			pos.z = reverse ? -3f : 2f;
			cover.localPosition = pos;
		}
	}

	void OnTriggerEnter2D(Collider2D item)
	{
		if (item.gameObject.layer == buildingLayer)
		{
			BuildingCover (item.transform);
			HideLayer (windowsLayer);
		}
	}

	void OnTriggerExit2D(Collider2D item)
	{
		if (item.gameObject.layer == buildingLayer)
		{
			BuildingCover (item.transform, true);
			ShowLayer (windowsLayer);
		}
	}

	void OnCollisionEnter2D(Collision2D item)
	{
		Transform itemTransform = item.transform;

		// Every pickup branch repeats the Killed check, so a dead player collects nothing.
		if (!playerStats.Killed && pocket && itemTransform.tag == "Ingredient") {
			pocket.AddItem (itemTransform);
		}

		if (!playerStats.Killed && itemTransform.tag == "Clock" && Time.time > collectClockCooldown) {
			collectClockCooldown = Time.time + 0.3f;
			CollectClock (itemTransform);
		}

		if (!playerStats.Killed && arm && itemTransform.tag == "Weapon")
		{
			// Taking a weapon with a different name first drops what the arm holds; retaking the
			// same name skips the drop. The taken item then becomes a trigger and kinematic, so it
			// follows the arm instead of simulating.
			if (itemTransform.name != playerStats.WeaponName)
			{
				DropWeapons ();
			}

			TakeWeapon (itemTransform);
			item.collider.isTrigger = true;
			item.rigidbody.isKinematic = true;
		}
	}

	private void CollectClock(Transform itemTransform)
	{
		StartCoroutine (Animations.instance.LerpScale (Vector3.zero, 0.2f, itemTransform));
		StartCoroutine (Animations.instance.FadeSpriteToBlack (1f, 0.5f, itemTransform));
		GameMaster.instance.TimeBonus ();
		GameStats.instance.Increment ("collectedClocks", 1);
		Destroy (itemTransform.gameObject, 1f);
	}

	private void TakeWeapon(Transform itemTransform)
	{
		// An item may carry Weapon, Spear or both. Each present component is flagged as held and
		// picks its own offset and rotation in the arm.
		Weapon weapon = itemTransform.GetComponent<Weapon>();
		Spear spear = itemTransform.GetComponent<Spear>();

		playerStats.Armed = true;
		playerStats.WeaponName = itemTransform.name;

		if (weapon) {
			weapon.inArm = true;
		}

		if (spear) {
			spear.inArm = true;
		}

		itemTransform.parent = arm;

		if (weapon) {
			itemTransform.localPosition = new Vector2 (0.16f, 0.06f); 
			itemTransform.localRotation = Quaternion.identity;
		}

		if (spear) {
			itemTransform.localPosition = new Vector2 (0.8f, -0.1f); 
			itemTransform.localRotation = Quaternion.Euler(0, 0, 330);
		}

		itemTransform.localScale = new Vector3 (1, 1, 1);
	}

	private void DropWeapons()
	{
		// GetComponentsInChildren includes the arm itself, hence the "Arm" name skip. Only
		// children tagged Weapon are dropped.
		if (!playerStats.Armed || !arm) { return; }

		Transform[] weaponInArm = arm.GetComponentsInChildren<Transform> ();

		foreach (Transform item in weaponInArm) {
			if (item.name == "Arm" || item.tag != "Weapon") { continue; }

			Debug.Log (item);

			DropWeapon (item);
		}
	}

	/// <summary>
	/// Reverses TakeWeapon. It clears inArm, restores collision and physics, and gives a 1.5
	/// impulse toward the way the arm faces before unparenting.
	/// </summary>
	private void DropWeapon(Transform weapon, bool withCooldown = false)
	{
		playerStats.Armed = false;
		Weapon weaponScript = weapon.GetComponent<Weapon>();
		Spear spear = weapon.GetComponent<Spear>();

		if (weaponScript) {
			weaponScript.inArm = false;
		}

		if (spear) {
			spear.inArm = false;
		}
		
		weapon.GetComponent<Collider2D>().isTrigger = false;
		weapon.GetComponent<Rigidbody2D>().isKinematic = false;

		Vector3 dir = arm.GetComponent<ArmRotation>().armRight ? Vector3.right : Vector3.left;
		weapon.GetComponent<Rigidbody2D>().AddForce(dir * 1.5f, ForceMode2D.Impulse);

		weapon.parent = null;
	}

	/// <summary>
	/// The distance is truncated to an int, so each sample loses its fraction. For example, 3.7
	/// units counts as 3. lastPosition is a Vector2, so z is ignored.
	/// </summary>
	IEnumerator DistanceTraveled()
	{
		// Every 5 seconds, adds whole units moved since the last sample. The first sample measures
		// from where the player started.
		GameStats.instance.Increment ("distanceTravelled", (int) Vector2.Distance(transform.position, lastPosition));
		lastPosition = transform.position;
		yield return new WaitForSeconds (5f);

		StartCoroutine (DistanceTraveled ());
	}

	private Vector2 lastPosition = Vector2.zero;

	void Update()
	{
		// Damage of 9999 exceeds the starting 100 health. On later frames the Killed guard keeps
		// death from repeating while Health keeps dropping.
		if (transform.position.y <= -15)
		{
			DamagePlayer (9999);
		}
	}

}
