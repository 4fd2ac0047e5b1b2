/*
 * Holds an enemy's health and reacts to its AI. While EnemyAI reports an attack, it plays a laugh
 * at most once per 15 seconds and throws the rigidbody held under WeaponSlot. Damage that takes
 * health to zero or below marks the enemy killed, frees its rotation, stops EnemyAI or AllyAI
 * movement, reports to GameMaster and drops the pocket's items. While the enemy is alive, anything
 * it collides with is handed to its Pocket.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(EnemyAI))]
public class Enemy : MonoBehaviour {
    [System.Serializable]
    public class EnemyStats {
        public bool Killed = false;
        public int Health = 100;
    }

    public EnemyStats enemyStats = new EnemyStats();

    private Transform weaponSlot;
    private Pocket pocket;
    private Rigidbody2D childRb;
    private EnemyAI enemyAI;
    private AllyAI allyAI;

    private bool throws = false;

    public AudioClip[] laughSounds;
    private bool laughing = false;

    public bool smallCharacter = false;

    void Awake() {
        enemyAI = GetComponent<EnemyAI>();
        allyAI = GetComponent<AllyAI>();
        weaponSlot = transform.FindChild("WeaponSlot");
        pocket = GetComponent<Pocket>();
    }

    void Update() {
        // OnAttack runs every frame the attack flag is on; the laughing and throws flags limit
        // what repeats.
        if (enemyAI && enemyAI.attack) {
            OnAttack();
        }
    }

    public void DamageEnemy(int damage) {
        enemyStats.Health -= damage;

        // Killed makes this block run only once, even as later hits push health further below
        // zero.
        if (enemyStats.Health <= 0 && !enemyStats.Killed) {
            Debug.Log("enemy killed!");

            enemyStats.Killed = true;

            GetComponent<Rigidbody2D>().fixedAngle = false;

            if (enemyAI) {
                GetComponent<EnemyAI>().stopMoving = true;
            }

            if (allyAI) {
                GetComponent<AllyAI>().stopMoving = true;
            }

            GameMaster.instance.KillEnemy(this);

            if (pocket) {
                pocket.DropItems(false);
            }
        }
    }

    IEnumerator Laughing() {
        laughing = true;

        GetComponent<AudioSource>().clip = laughSounds[UnityEngine.Random.Range(0, laughSounds.Length)];
        GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.9f, 1.2f);
        GetComponent<AudioSource>().Play();

        yield return new WaitForSeconds(15f);

        laughing = false;
    }

    void OnAttack() {
        if (!laughing && laughSounds.Length > 0) {
            StartCoroutine(Laughing());
        }

        if (weaponSlot && !throws) {
            // throws is set here and not cleared anywhere in this class, so only the first attack
            // throws a weapon.
            throws = true;

            childRb = weaponSlot.GetComponentInChildren<Rigidbody2D>();

            if (childRb) {
                childRb.isKinematic = false;
                childRb.AddForce(new Vector2(10f, 0f), ForceMode2D.Impulse);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D item) {
        if (!enemyStats.Killed) {
            if (pocket) {
                pocket.AddItem(item.transform);
            }
        }
    }
}
