/*
 * Shows or hides a room as characters pass through its trigger. Start puts the room in the
 * unoccupied state, with fog on and the lamp off. A player entering lifts the fog, lights the
 * lamp, moves the room in z and plays a higher-pitched switch sound, and leaving undoes this.
 * Allies or enemies entering an unlit room only show its windows child, until one of them leaves.
 */
using UnityEngine;
using System.Collections;

public class FlatSystem : MonoBehaviour {
    private Transform fog;
    private Light lamp;
    private Transform windows;

    private bool occupied = false;
    private bool markOccupied = false;

    public AudioClip switchSound;
    private AudioSource audioSource;

	void Awake() {}

    void Start() {
        audioSource = GetComponent<AudioSource>();

        fog = transform.FindChild("Fog");
        // Start depends on the nested Lamp/Lamp/LampLight children existing, as the chain is read
        // without checks.
        lamp = transform.FindChild("Lamp").FindChild("Lamp").FindChild("LampLight").GetComponent<Light>();

        windows = transform.FindChild("Windows");

        Unoccupied();

        fog.gameObject.SetActive(true);
    }

    /// <summary>
    /// With the default delay of 0 the wait is skipped, so Unoccupied runs within the
    /// StartCoroutine call.
    /// </summary>
    IEnumerator DelayUnoccupied(int delay = 0) {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        Unoccupied();
    }

    void Occupied() {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.5f);

        lamp.enabled = true;
        fog.gameObject.SetActive(false);

        occupied = true;

        switchOnSound();
    }

    void Unoccupied() {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2.1f);

        lamp.enabled = false;
        fog.gameObject.SetActive(true);

        occupied = false;
    }

    void MarkOccupied() {
        windows.gameObject.SetActive(true);

        markOccupied = true;
    }

    void MarkUnoccupied() {
        windows.gameObject.SetActive(false);

        markOccupied = false;
    }

    void switchOnSound() {
        if (audioSource) {
            audioSource.clip = switchSound;
            audioSource.pitch = Random.Range(1.2f, 1.3f);
            audioSource.Play();
        }
    }

    void switchOffSound() {
        if (audioSource) {
            audioSource.clip = switchSound;
            audioSource.pitch = Random.Range(0.7f, 0.8f);
            audioSource.Play();
        }
    }

    void OnTriggerEnter2D(Collider2D item) {
        if (!occupied) {
            if (item.tag == "Player") {
                Occupied();
            } else if (!markOccupied) {
                if (item.tag == "Enemy" || item.tag == "Ally") {
                    MarkOccupied();
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D item) {
        if (occupied && item.tag == "Player") {
            StartCoroutine(DelayUnoccupied());
        } else if (markOccupied) {
            if (item.tag == "Enemy" || item.tag == "Ally") {
                MarkUnoccupied();
            }
        }
    }
}
