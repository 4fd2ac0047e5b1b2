/*
 * Keeps up to four ingredients as children of a child transform named "Pocket". itemsCount is
 * simply that transform's child count. AddItem reparents an item, changes its layer and physics,
 * and hinges it to a rigidbody already in the pocket, forming a chain. DropItems reverses this for
 * every child, optionally putting each on a NoCollision layer for 0.4 s through the Cooldown
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class Pocket : MonoBehaviour {

	[HideInInspector]
	public Transform	pocket;
	public int itemsCount {
		get { 
			if (pocket == null) {
				return 0;
			}

			return pocket.childCount; 
		}
	}

	private HingeJoint2D hj;
	
	private Rigidbody2D rb;
	private LayerMask	pocketLayer;
	private LayerMask	defaultLayer;
	private LayerMask   noCollisionLayer;
	

	void Awake()
	{
		pocketLayer = LayerMask.NameToLayer ("Pocket");
		defaultLayer = LayerMask.NameToLayer ("Default");
		pocket = transform.FindChild ("Pocket");
		noCollisionLayer = LayerMask.NameToLayer ("NoCollision");
	}

	public void AddItem(Transform item)
	{
		// The count is checked before reparenting, so at most four items fit.
		if (pocket != null && itemsCount < 4 && item.tag == "Ingredient")
		{
			item.parent = pocket;
			item.localRotation = Quaternion.identity;
			item.localPosition = new Vector2(0.1f, 0.1f);

			item.GetComponent<Collider2D>().isTrigger = true;
			item.gameObject.layer = pocketLayer;
			item.GetComponent<Collider2D>().isTrigger = false;
			
			rb = item.GetComponent<Rigidbody2D>();
			rb.mass = 0;
			// itemsCount is read after reparenting, so the first item sees 1 and gets zero
			// gravity. A second item sees 2 and gets -3, pulling it upward, and a third gets -4.5.
			rb.gravityScale = itemsCount == 1 ? 0 : -1.5f * itemsCount;
		
			rb.isKinematic = false;
			
			Rigidbody2D[] rigidbody2Ds = pocket.GetComponentsInChildren<Rigidbody2D>();
			
			hj = item.gameObject.AddComponent<HingeJoint2D>();
			// The hinge connects to the rigidbody at index count-1 in the pocket's hierarchy list.
			// It swings only between -4 and 4 degrees.
			hj.connectedAnchor = itemsCount == 1 ? new Vector2(0f, 0f) : new Vector2(0f, 0.5f);
			hj.connectedBody = rigidbody2Ds[itemsCount-1];
			JointAngleLimits2D limits = hj.limits;
			limits.min = -4;
			limits.max = 4;
			hj.limits = limits;
			
		}
	}

	/// <summary>
	/// Restores mass 1, gravity 1 and the Default layer, then removes the hinge. withCooldown swaps
	/// in the NoCollision layer until Cooldown resets it.
	/// </summary>
	void DropOneItem (Transform item, bool withCooldown = false) 
	{
		item.parent = null;

		item.GetComponent<Rigidbody2D>().isKinematic = false;		
		Rigidbody2D rb = item.GetComponent<Rigidbody2D>();
		rb.mass = 1;
		rb.gravityScale = 1;

		item.gameObject.layer = defaultLayer;

		if (withCooldown) { 
			item.gameObject.layer = noCollisionLayer;
			StartCoroutine(Cooldown(item));
		}

		Destroy (item.GetComponent<HingeJoint2D>());
	}

	public Transform[] DropItems(bool withCooldown = false)
	{
		if (pocket == null) { return new Transform[0]; }

		Transform[] itemsInPocket = pocket.GetComponentsInChildren<Transform> ();
		
		foreach (Transform item in itemsInPocket) {
			// GetComponentsInChildren includes the pocket transform itself, so it is skipped here.
			// It still appears in the returned array, which for an empty pocket holds only that
			// transform.
			if (item.name == "Pocket") { continue; }
			
			DropOneItem (item, withCooldown);
		}

		return itemsInPocket;
	}

	IEnumerator Cooldown(Transform item)
	{
		yield return new WaitForSeconds (0.4f);
		item.gameObject.layer = defaultLayer;
	}
	
}
