/*
 * Plays one impact sound and particle burst, both chosen by surface tag, then removes its own
 * object after 2 s.
 */
using UnityEngine;

public class BulletHit : MonoBehaviour {
    void Start () {
        Destroy (gameObject, 2f);
    }

    public AudioClip[] otherSound;
    public AudioClip[] woodSound;
    public AudioClip[] glassSound;
    public AudioClip[] metalSound;

    public void PlayEffectByTag (string tag) {
        // Wood, Glass and Metal each pick their own clip array; any other tag uses otherSound.
        switch (tag) {
            case "Wood":
                RandomizeSfx (woodSound);
                GetComponent<ParticleSystem> ().Play ();
                break;
            case "Glass":
                RandomizeSfx (glassSound);
                GetComponent<ParticleSystem> ().Play ();
                break;
            case "Metal":
                RandomizeSfx (metalSound);
                GetComponent<ParticleSystem> ().Play ();
                break;
            default:
                RandomizeSfx (otherSound);
                GetComponent<ParticleSystem> ().Play ();
                break;
        }

    }

    void RandomizeSfx (params AudioClip[] clips) {
        // The chosen array needs at least one clip; with none, index 0 is out of range.
        var randomIndex = Random.Range (0, clips.Length);
        var randomPitch = Random.Range (0.7f, 1.2f);
        GetComponent<AudioSource> ().pitch = randomPitch;
        GetComponent<AudioSource> ().clip = clips[randomIndex];
        GetComponent<AudioSource> ().Play ();
    }
}
