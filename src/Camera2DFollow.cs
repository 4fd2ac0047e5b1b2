/*
 * Smoothly follows a target on the x–y plane and looks ahead in the direction of horizontal
 * movement, keeping its starting z distance and an optional downward offset. With no target it
 * searches for the Player-tagged object once per second.
 */
using UnityEngine;

public class Camera2DFollow : MonoBehaviour {
    public Transform target;
    public float damping = 1;
    public float lookAheadFactor = 3;
    public float lookAheadReturnSpeed = 0.5f;
    public float lookAheadMoveThreshold = 0.1f;
    public float offsetY;

    private float offsetZ;
    private Vector3 lastTargetPosition;
    private Vector3 currentVelocity;
    private Vector3 lookAheadPos;

    private float nextTimeToSearch;

    void Start () {
        if (target)
            lastTargetPosition = target.position;
        // The z gap to the target at start is kept for the whole run.
        offsetZ = (transform.position - lastTargetPosition).z;
        // Detached so that a parent's motion doesn't add to the smoothed position.
        transform.parent = null;
    }

    void FindPlayer () {
        if (nextTimeToSearch <= Time.time) {
            GameObject searchResult = GameObject.FindGameObjectWithTag ("Player");
            if (searchResult != null)
                target = searchResult.transform;
            nextTimeToSearch = Time.time + 1f;
        }
    }

    // Update is called once per frame
    void Update () {
        if (target == null) {
            FindPlayer ();
            return;
        }
        // only update lookahead pos if accelerating or changed direction
        float xMoveDelta = (target.position - lastTargetPosition).x;

        bool updateLookAheadTarget = Mathf.Abs (xMoveDelta) > lookAheadMoveThreshold;

        if (updateLookAheadTarget) {
            // Moving right with factor 3 puts the look-ahead 3 units ahead. Once the per-frame
            // movement falls under the threshold, it eases back to zero at lookAheadReturnSpeed
            // units per second.
            lookAheadPos = lookAheadFactor * Vector3.right * Mathf.Sign (xMoveDelta);
        } else {
            lookAheadPos = Vector3.MoveTowards (lookAheadPos, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
        }

        Vector3 aheadTargetPos = target.position + lookAheadPos + Vector3.forward * offsetZ + Vector3.down * offsetY;
        // damping is roughly the time SmoothDamp takes to reach the target position.
        Vector3 newPos = Vector3.SmoothDamp (transform.position, aheadTargetPos, ref currentVelocity, damping);

        transform.position = newPos;

        lastTargetPosition = target.position;
    }
}
