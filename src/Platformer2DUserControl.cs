/*
 * Reads player input and passes it to PlatformerCharacter2D. Update latches a jump press.
 * FixedUpdate reads crouch and both axes, taking the axes from the on-screen CNJoystick when Awake
 * found one and from Input otherwise, then calls Move and clears the jump.
 */
using UnityEngine;

[RequireComponent(typeof (PlatformerCharacter2D))]
public class Platformer2DUserControl : MonoBehaviour
{
    private CNJoystick joystick;
    private PlatformerCharacter2D character;
	private bool jump;

	private float h;
    private float v;

	private void Awake()
	{
        character = GetComponent<PlatformerCharacter2D>();

        GameObject go = GameObject.Find("CNJoystick");

	    if (go != null)
	    {
            joystick = go.GetComponent<CNJoystick>();
	    }
	}


	private void Update()
	{
	    // GetButtonDown is true for one frame only and FixedUpdate may skip frames, so the press
	    // is held until FixedUpdate consumes it.
	    if (!jump)
	    {
	        jump = Input.GetButtonDown("Jump");
	    }
	}

	private void FixedUpdate()
	{
		// Read the inputs.
		bool crouch = Input.GetKey(KeyCode.LeftControl);

        if (joystick != null)
        {
            v = joystick.GetAxis("Vertical");
        }
        else
        {
            v = Input.GetAxis("Vertical");
        }

        if (joystick != null)
        {
            h = joystick.GetAxis("Horizontal");
        }
        else
        {
            h = Input.GetAxis("Horizontal");
        }

	    character.Move(new Vector2(h, v), crouch, jump);
		jump = false;
	}
}
