/*
 * Moves a 2D character through its Rigidbody2D and keeps its Animator in step, for both
 * input-driven and AI control. FixedUpdate samples ground, ladder and stairs contact with overlap
 * circles. Move, called each physics step by a controller, uses those flags to handle crouching,
 * carts, stairs, ladders, facing and jumping; the non-AI path sets velocity directly while the AI
 * path adds forces. After StopMoving, every Move returns at once.
 */
using System;
using UnityEngine;

public class PlatformerCharacter2D : MonoBehaviour {
	/// <summary>
	/// Cleared only by StopMoving; while false, Move does nothing.
	/// </summary>
	private bool alive = true;
	private bool facingRight = true;
	[SerializeField]
	private bool airControl;

	[SerializeField]
	private float maxSpeed = 10f;
	[SerializeField]
	private float jumpForce = 400f;
	[SerializeField]
	[Range(0, 1)]
	private float crouchSpeed = 0.36f;
        
	[SerializeField]
	private LayerMask whatIsGround;

	[SerializeField]
	private LayerMask whatIsLadder;

	[SerializeField]
	private LayerMask whatIsStairs;
	
	private Transform groundCheck;

	private bool grounded;
	
	private Transform ceilingCheck;
	private float groundedRadius = .2f;
	private float ceilingRadius = .01f;
	
	private Animator anim;
	
	private Transform playerSprite;

    private Transform attackArm;
    private Transform attackPoint;
    private Transform aiJumpPoint;

	private bool onLadder;
	private float nextTimeCanClimbOnLadder;

    private bool onStairs;

    private bool onCart;
    private float cartVelocityX;

    private float startingGravityScale;

    private Player player;
        
	// Use this for initialization
	void Awake () {
		groundCheck = transform.Find("GroundCheck");
		ceilingCheck = transform.Find("CeilingCheck");
		
		playerSprite = transform.FindChild("PlayerSprite");
        aiJumpPoint = transform.FindChild("JumpPoint");

        attackArm = transform.FindChild("AttackArm");
	    attackPoint = transform.FindChild("AttackArm/AttackPoint");

		if (playerSprite == null)
			Debug.LogError("playerSprite graphic inside Player object missing");
		
		anim = playerSprite.GetComponent<Animator>();

	    // Kept so that ladder and stairs handling, which drops gravity to 0.1, can restore it.
	    startingGravityScale = GetComponent<Rigidbody2D>().gravityScale;

        player = GetComponent<Player>();
	}
	
	void FixedUpdate ()
	{
		// Move reads these flags, so they reflect contact from the latest physics step; the ladder
		// probe is centred on the body rather than at the feet.
		grounded = Physics2D.OverlapCircle(groundCheck.position, groundedRadius, whatIsGround);

		anim.SetBool("Ground", grounded);

	    onLadder = Physics2D.OverlapCircle(transform.position, 0.28f, whatIsLadder);

	    onStairs = Physics2D.OverlapCircle(groundCheck.position, 0.28f, whatIsStairs);
	}
	
	public void StopMoving()
	{
	    alive = false;
	    anim.SetBool("Crouch", false);

	    // AttackRun and Attack are set only when HasParameter finds them in the controller.
	    if (HasParameter("AttackRun", anim))
	    {
	        anim.SetBool("AttackRun", false);
	    }

        if (HasParameter("Attack", anim))
	    {
	        anim.SetBool("Attack", false);
	    }
		

		// Speed and vSpeed are zeroed and Ground set true: the values of a standing, grounded
		// character.
		anim.SetFloat("Speed", 0);
		anim.SetFloat("vSpeed", 0);
		anim.SetBool("Ground", true);
	}
	
	public void Move(Vector2 vector, bool crouch, bool jump, bool ai = false, bool attack = false, bool relativeJump = false)
	{
		if (!alive)
		{
			return;
		}
        
	    var move = vector.x;
	    var vertical = vector.y;

        // A zero vertical value is sent as 0.01, so vSpeed never reads exactly zero from Move.
        anim.SetFloat("vSpeed", vertical == 0 ? 0.01f : vertical);

		// Releasing crouch is refused while the ceiling probe overlaps ground, so the character
		// stays crouched under a low ceiling.
		if(!crouch && anim.GetBool("Crouch"))
		{
			if (Physics2D.OverlapCircle(ceilingCheck.position, ceilingRadius, whatIsGround))
			{
				crouch = true;
			}
		}

		anim.SetBool("Crouch", crouch);

	    if (ai)
	    {
	        if (HasParameter("AttackRun", anim))
	        {
	            anim.SetBool("AttackRun", attack);
	        }
	    }

		// only control the player if grounded or airControl is turned on
		if (grounded || airControl)
		{
			// Reduce the speed if crouching by the crouchSpeed multiplier
			move = (crouch ? move * crouchSpeed : move);
		    
		    Collider2D[] hits = Physics2D.OverlapCircleAll(groundCheck.position, 0.1f, whatIsGround);

            // Only the first collider under the feet is checked. With horizontal input between
            // -0.02 and 0.02 on a Cart, the cart's x velocity is added to movement so the
            // character rides along; a cart moving at 3 with no input gives the player x velocity
            // 3.
            if (hits.Length > 0 && hits[0].transform.tag == "Cart" && move < 0.02f && move > -0.02f)
            {
                cartVelocityX =
                    hits[0].transform.GetComponent<Rigidbody2D>().velocity.x;
            }
            else
            {
                cartVelocityX = 0;
            }
            
		    if (ai)
		    {
                if (onStairs)
                {
                    // On stairs, the AI gets a small up-and-forward impulse and low gravity unless
                    // pushing down; a negative vertical leaves gravity unchanged.
                    if (vertical >= 0)
                    {
                        GetComponent<Rigidbody2D>().AddForce(new Vector2( move * 0.3f, 0.3f), ForceMode2D.Impulse);
                        GetComponent<Rigidbody2D>().gravityScale = 0.1f;
                    }
                }
                else
                {
                    GetComponent<Rigidbody2D>().gravityScale = startingGravityScale;
                }

                // Force is added only while horizontal speed is below maxSpeed, which caps the AI
                // loosely; the force's y component is the current y velocity.
                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < maxSpeed)
                {
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(move * maxSpeed * 3 + cartVelocityX, GetComponent<Rigidbody2D>().velocity.y));
                }
                // Animator speed comes from the actual horizontal velocity, halved, not from the
                // input.
                anim.SetFloat("Speed", Mathf.Abs((GetComponent<Rigidbody2D>().velocity.x)) * 0.5f);
		    }
		    else
		    {
                anim.SetFloat("Speed", Mathf.Abs(move));
                // Vertical velocity is kept, so gravity and jumps still act while x is set
                // outright; input 0.5 with maxSpeed 10 gives x velocity 5.
                GetComponent<Rigidbody2D>().velocity = new Vector2(move * maxSpeed + cartVelocityX, GetComponent<Rigidbody2D>().velocity.y);
            }

		    // If the input is moving the player right and the player is facing left...
			if  (move > 0 
				&& GetComponent<Rigidbody2D>().velocity.x >= 0
				&& !facingRight 
				&& !onLadder)
			{
				// ... flip the player.
				Flip();
			}
			// Otherwise if the input is moving the player left and the player is facing right...
			else if (move< 0 
				&& GetComponent<Rigidbody2D>().velocity.x < 0
				&& facingRight 
				&& !onLadder)
			{
				// ... flip the player.
				Flip();
			}
		}
        
        // After a jump off a ladder, nextTimeCanClimbOnLadder blocks climbing for one second.
        if (onLadder && Time.time > nextTimeCanClimbOnLadder)
        {
            // Reads as (jump and horizontal input above 0.2) or (AI and jump). Gravity is
            // restored, and an upward force is added unless vertical speed already reaches
            // maxSpeed.
            if (jump && Mathf.Abs(move) > 0.2f || ai && jump)
            {
                GetComponent<Rigidbody2D>().gravityScale = startingGravityScale;
                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) < maxSpeed)
                {
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
                }

                nextTimeCanClimbOnLadder = Time.time + 1;
            }
            else
            {
                // Otherwise the climb follows vertical input: the AI pushes with a force, the
                // player's velocity is set with no horizontal part, and gravity drops to 0.1 so
                // the character hangs on the ladder.
                if (ai)
                {
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(0, vertical * maxSpeed * 2.5f));
                }
                else
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, vertical * maxSpeed);
                }

                GetComponent<Rigidbody2D>().gravityScale = 0.1f;
            }
            anim.SetBool("Climb", true);
        }
        else
        {
            // Off the ladder, gravity is reset on every call, but for the AI on stairs, which set it above.
            if (!(ai && onStairs))
                GetComponent<Rigidbody2D>().gravityScale = startingGravityScale;
            anim.SetBool("Climb", false);
        }

		// If the player should jump...
		if (grounded && jump && anim.GetBool("Ground")){
			// Add a vertical force to the player.
			grounded = false;
			// Clearing grounded and Ground at once stops a second Move before the next FixedUpdate
			// from adding the jump force again.
			anim.SetBool("Ground", false);
			GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
		    // Jumps are counted in GameStats only when a Player component is present.
		    if (player)
		    {
                GameStats.instance.Increment("jumpsCount", 1);
		    }
		}
	}
	
	private Vector3 SuperSmoothLerp(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float time, float speed)
	{
     	Vector3 f = pastPosition - pastTargetPosition + (targetPosition - pastTargetPosition) / (speed * time);
     	return targetPosition - (targetPosition - pastTargetPosition) / (speed * time) + f * Mathf.Exp(-speed * time);
	}	
	
	/// <summary>
	/// Mirrors the sprite's x scale, and the jump point's and attack arm's x positions (and the
	/// arm's scale), so they stay on the facing side; MusicianAI linecasts to that jump point.
	/// </summary>
	private void Flip()
	{
		facingRight = !facingRight;
        Vector3 theScale = playerSprite.localScale;
        theScale.x *= -1;
        playerSprite.localScale = theScale;

	    if (aiJumpPoint)
	    {
	        Vector3 jumpPointPosition = aiJumpPoint.localPosition;
	        jumpPointPosition.x *= -1;
	        aiJumpPoint.localPosition = jumpPointPosition;
	    }

        if (attackArm)
        {
			Vector3 attackArmPosition = attackArm.localPosition;
			attackArmPosition.x *= -1;
			attackArm.localPosition = attackArmPosition;

			theScale = attackArm.localScale;
			theScale.x *= -1;
			attackArm.localScale = theScale;
        }
	}

    void OnCollisionStay2D(Collision2D item)
    {
        if (!onStairs && item.transform.tag == "Stairs")
        {
        }
    }

    void OnCollisionExit2D(Collision2D item)
    {
        if (onStairs && item.transform.tag == "Stairs")
        {
        }
    }

    /// <summary>
    /// Linear search of the controller's parameters by name; false if none match.
    /// </summary>
    private bool HasParameter(string paramName, Animator animator)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }
}
