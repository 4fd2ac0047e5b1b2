/*
 * Animates a door that opens when a player, ally or enemy enters its trigger, and that Update
 * shuts three seconds later. Front doors only squeeze the door's x scale to 0.15 and back. Side
 * doors also switch a blocking collider child off and on, and fade the sprite to white or black.
 * Both kinds share the open flag and the closeCooldown time, and each open or close plays a random
 * clip from its array at a random pitch.
 */
using UnityEngine;
using System.Collections;

public class DoorSystem : MonoBehaviour {
    public bool left = true;
    public bool front = true;

    public AudioClip[] openSound;
    public AudioClip[] closeSound;

    private Transform doorTransform;
    private Transform doorCollider;

    private bool open = false;

    private float closeCooldown = 0f;

	void Awake() {
        doorTransform = transform.FindChild("door");
        doorCollider = transform.FindChild("doorCollider");
	}

    void Update() {
        // Each open sets closeCooldown three seconds ahead, so a door opened at Time.time 10
        // closes on the first frame after 13.
        if (open && Time.time > closeCooldown) {
            if (front) {
                CloseFront();
            } else {
                Close();
            }
        }
    }

    public void Open() {
        if (doorCollider) {
            doorCollider.gameObject.SetActive(false);
        }

        // A negative x scale mirrors the sprite for right-hand doors; for a side door, full width
        // means open.
        Vector3 openScale = left ? new Vector3(1f, 1f, 1f) : new Vector3(-1f, 1f, 1f);

        StartCoroutine(Animations.instance.LerpScale(openScale, 0.3f, doorTransform));
        StartCoroutine(Animations.instance.FadeSpriteToWhite(100f, 0.5f, doorTransform));

        RandomizeSfx(openSound);

        open = true;
        closeCooldown = Time.time + 3f;
    }

    public void Close() {
        if (doorCollider) {
            doorCollider.gameObject.SetActive(true);
        }

        Vector3 openScale = left ? new Vector3(0.15f, 1f, 1f) : new Vector3(-0.15f, 1f, 1f);

        StartCoroutine(Animations.instance.LerpScale(openScale, 0.3f, doorTransform));
        StartCoroutine(Animations.instance.FadeSpriteToBlack(100f, 0.5f, doorTransform));

        RandomizeSfx(closeSound);

        open = false;
    }

    void OpenFront() {
        Vector3 openScale = left ? new Vector3(0.15f, 1f, 1f) : new Vector3(-0.15f, 1f, 1f);

        StartCoroutine(Animations.instance.LerpScale(openScale, 0.3f, doorTransform));

        RandomizeSfx(openSound);

        open = true;
        closeCooldown = Time.time + 3f;
    }

    void CloseFront() {
        Vector3 openScale = left ? new Vector3(1f, 1f, 1f) : new Vector3(-1f, 1f, 1f);

        StartCoroutine(Animations.instance.LerpScale(openScale, 0.3f, doorTransform));

        RandomizeSfx(closeSound);

        open = false;
    }

    void OnTriggerEnter2D(Collider2D item) {
        // Entry is ignored while the door is open, so it is not re-triggered and its timer is not
        // extended until it has closed.
        if (!open) {
            if (item.tag == "Player" || item.tag == "Ally" || item.tag == "Enemy") {
                if (front) {
                    OpenFront();
                } else {
                    Open();
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D item) {
        if (open) {
            if (item.tag == "Player" || item.tag == "Ally") {
            } else if (item.tag == "Enemy") {
            }
        }
    }

    IEnumerator OpenClose() {
        Open();
        yield return new WaitForSeconds(1f);
        Close();
    }

    void RandomizeSfx(params AudioClip[] clips) {
        // The int overload excludes its upper bound, so any index from 0 to Length-1 can be
        // picked; the array needs at least one clip.
        int randomIndex = Random.Range(0, clips.Length);
        float randomPitch = Random.Range(0.7f, 1.2f);
        GetComponent<AudioSource>().pitch = randomPitch;
        GetComponent<AudioSource>().clip = clips[randomIndex];
        GetComponent<AudioSource>().Play();
    }
}
