/*
 * Drives a melee swing for a player, enemy or ally: it casts a line from the arm pivot to an
 * AttackPoint child, then pushes and damages whatever rigidbody it hits, with a sound and a swing
 * animation. Players attack through joystick movement events or the Fire1 button. AI characters
 * attack when their AI sets attack and a target overlaps the attack point. One timeToAttack
 * cooldown of 1/fireRate seconds gates every path. The parent must hold Enemy or Player and have a
 * PlayerSprite child with an Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackArm : MonoBehaviour {
    public AudioClip attackSound;
    public LayerMask whatToHit;
    public Transform BulletHolesPrefab;

    private Transform attackPoint;
    private Transform armPoint;
    private float timeToAttack;
    private bool aiAttack;
    private Enemy enemy;
    private EnemyAI enemyAI;
    private AllyAI allyAI;
    private Player player;
    private Transform armSprite;
    private AudioSource audioSource;
    private GameObject cnJoystick;
    private CNJoystick joystick;
    private Animator anim;

    public float fireRate = 3;
    public float Damage = 10;

    void Awake () {
        cnJoystick = GameObject.Find ("CNJoystick2");
        if (cnJoystick != null) {
            joystick = cnJoystick.GetComponent<CNJoystick> ();
            // Subscribed here and removed in OnDestroy, so the joystick doesn't call into a
            // destroyed arm.
            joystick.ControllerMovedEvent += ControllerMoved;
        }

        armPoint = transform;
        audioSource = GetComponent<AudioSource> ();
        attackPoint = transform.FindChild ("AttackPoint");
        armSprite = transform.FindChild ("ArmSprite");
        enemy = transform.parent.GetComponent<Enemy> ();
        player = transform.parent.GetComponent<Player> ();
        if (!enemy && !player) {
            Debug.LogError ("Attack Arm Script require Enemy or Player Script");
        }

        enemyAI = transform.parent.GetComponent<EnemyAI> ();
        // AllyAI derives from EnemyAI, so for an ally both enemyAI and allyAI refer to the same
        // component.
        allyAI = transform.parent.GetComponent<AllyAI> ();
        anim = transform.parent.FindChild ("PlayerSprite").GetComponent<Animator> ();
    }

    void OnDestroy () {
        if (joystick) {
            joystick.ControllerMovedEvent -= ControllerMoved;
        }
    }

    private void ControllerMoved (Vector3 v, CNAbstractController obj) {
        if (player && Time.time > timeToAttack) {
            Attack ();
        }
    }

    void FixedUpdate () {
        // Firing by button applies only when no joystick object was found.
        if (player && cnJoystick == null && Input.GetButton ("Fire1") && Time.time > timeToAttack) {
            Attack ();
        }

        // && binds tighter than ||, so this reads: an enemy whose EnemyAI or AllyAI wants to
        // attack.
        if (enemy && enemyAI && enemyAI.attack || enemy && allyAI && allyAI.attack) {
            if (Physics2D.OverlapPoint (attackPoint.position, whatToHit) != null && Time.time > timeToAttack) {
                // This is also true for allies, since their AllyAI is an EnemyAI.
                if (enemyAI) {
                    anim.SetTrigger ("Attack");
                }
                StartCoroutine (WaitAndAttack ());
            }
        }
    }

    IEnumerator WaitAndAttack () {
        // The cooldown is set before the random 0.2 to 0.5 s delay, so FixedUpdate doesn't start
        // more coroutines in the meantime; with fireRate 3 it lasts about 0.33 s.
        timeToAttack = Time.time + 1 / fireRate;
        yield return new WaitForSeconds (Random.Range (0.2f, 0.5f));
        Attack ();
    }

    void Attack () {
        // A player whose stats report Armed skips this swing entirely.
        if (player && player.playerStats.Armed) {
            return;
        }

        timeToAttack = Time.time + 1 / fireRate;
        Debug.DrawLine (armPoint.position, attackPoint.position, Color.green);
        // The hit reaches only as far as the AttackPoint child, and only colliders in whatToHit
        // count.
        RaycastHit2D hit = Physics2D.Linecast (armPoint.position, attackPoint.position, whatToHit);

        AttackEffect ();

        if (hit.rigidbody != null) {
            Debug.DrawLine (armPoint.position, hit.point, Color.red);
            Vector3 incomeVec = attackPoint.position - armPoint.position;
            incomeVec = incomeVec.normalized;

            Vector2 hitVec = new Vector2 (incomeVec.x, incomeVec.y);
            // Knockback is a fixed force of 400 along the unit direction of the arm.
            hit.rigidbody.AddForce (hitVec * 400);
            HitEffect (hit);

            var hitPlayer = hit.transform.GetComponent<Player> ();
            var hitEnemy = hit.transform.GetComponent<Enemy> ();
            if (hitPlayer) {
                // Damage is truncated to int, so 10.7 deals 10.
                hitPlayer.DamagePlayer ((int) Damage);
            }
            if (hitEnemy) {
                hitEnemy.DamageEnemy ((int) Damage);
            }
        }
    }

    void AttackEffect () {
        if (attackSound && audioSource) {
            audioSource.clip = attackSound;
            audioSource.pitch = Random.Range (0.8f, 1.1f);
            audioSource.Play ();
        }
        StartCoroutine (LerpRotateAndBack ());
    }

    IEnumerator LerpRotateAndBack () {
        // Each step waits for the one before it: up to 70° in 0.1 s, down to -70° in 0.2 s, then
        // back to 0 in 0.1 s, 0.4 s in all.
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, 70), 0.1f, armSprite));
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, -70), 0.2f, armSprite));
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, 0), 0.1f, armSprite));
    }

    IEnumerator LerpRotateAndBackMirror () {
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, -70), 0.1f, armSprite));
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, -70), 0.2f, armSprite));
        yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler (0, 0, 0), 0.1f, armSprite));
    }

    void HitEffect (RaycastHit2D hit) {
        Transform holeInstance = Instantiate (BulletHolesPrefab, hit.point, armPoint.rotation) as Transform;
        // Parented to the hit object so the mark moves with it; it is removed after 10 s.
        holeInstance.parent = hit.transform;
        Destroy (holeInstance.gameObject, 10);
    }
}
