/*
 * Aims an arm in the direction of the CNJoystick2 joystick or, when there is none, toward the
 * mouse, and mirrors the arm to whichever side it points at.
 */
using UnityEngine;

public class ArmRotation : MonoBehaviour {

    Transform playerSprite;
    float y;
    float x;
    CNJoystick joystick;
    public bool armRight = true;

    Vector3 mousePosition;

    int rotationOffset = 1;

    void Awake () {
        GameObject _joystick = GameObject.Find ("CNJoystick2");
        if (_joystick != null) {
            joystick = _joystick.GetComponent<CNJoystick> ();
        }
    }

    // Update is called once per frame
    void Update () {

        if (joystick != null) {
            y = joystick.GetAxis ("Vertical");
            x = joystick.GetAxis ("Horizontal");

        } else {
            // Takes the offset from the arm to the cursor, flattens it to 2D and normalises it, so
            // x and y lie in -1..1.
            mousePosition = Camera.main.ScreenToWorldPoint (Input.mousePosition) - transform.position;
            mousePosition.z = 0;
            mousePosition.Normalize ();
            y = mousePosition.y;
            x = mousePosition.x;
        }

        // Maps vertical aim to degrees; with the mouse, pointing straight up gives y=1 and so 90°.
        var rotationZ = y * 90;

        // The ±0.05 band keeps the arm from flipping back and forth when the aim is near vertical.
        if (x > 0.05 && !armRight) {
            ChangeArm ();
        } else if (x < -0.05 && armRight) {
            ChangeArm ();
        }

        if (rotationZ < 150 && rotationZ > -150) {
            // Multiplying by scale.x mirrors the angle once ChangeArm has flipped the arm.
            transform.rotation = Quaternion.Euler (0f, 0f, rotationZ * transform.localScale.x);
        }
    }

    void ChangeArm () {
        armRight = !armRight;

        var scale = transform.localScale;
        var localPosition = transform.localPosition;
        scale.x *= -1;
        localPosition.x *= -1;

        transform.localScale = scale;
        transform.localPosition = localPosition;

    }

}
