/*
 * Adds every ingredient the cart bumps into to its Pocket, and plays a rolling sound that repeats
 * faster as horizontal speed grows.
 */
using UnityEngine;

public class Cart : MonoBehaviour {

    Pocket pocket;
    Pocket characterPocket;

    float nextTimeToDrop;

    Rigidbody2D cartRigidbody2D;

    float timeToPlaySound;

    public AudioClip cartSound;

    AudioSource audioSource;

    void Awake () {
        pocket = GetComponent<Pocket> ();
        cartRigidbody2D = GetComponent<Rigidbody2D> ();
        audioSource = GetComponent<AudioSource> ();
    }

    private void Update () {
        float speed = Mathf.Abs (cartRigidbody2D.velocity.x) * 1.2f;
        if (speed > 0.3f && Time.time > timeToPlaySound) {
            // The interval is the inverse of speed, e.g. an x velocity of 5 gives speed 6 and a
            // clip every 0.17 s; below a speed of 0.3 the cart stays silent.
            timeToPlaySound = Time.time + 1 / speed;
            audioSource.clip = cartSound;
            audioSource.pitch = Random.Range (0.8f, 1.2f);
            audioSource.Play ();
        }
    }

    void OnCollisionEnter2D (Collision2D coll) {
        if (pocket) {
            if (coll.transform.tag == "Ingredient") {
                pocket.AddItem (coll.transform);
            }
        }
    }


}
