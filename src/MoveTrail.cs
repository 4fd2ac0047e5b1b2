using UnityEngine;

public class MoveTrail : MonoBehaviour
{
	public int moveSpeed = 100; // move speed
	public float shootDirection = 1; // the direction, 1 - right, -1 - left

	void Update ()
	{
		transform.Translate (Vector3.right * Time.deltaTime * moveSpeed * shootDirection); // movement
		// This runs every frame, but the first call already removes the object one second later.
		Destroy (gameObject, 1f); // destroy the bullet 1s after it leaves the gun
	}
}
