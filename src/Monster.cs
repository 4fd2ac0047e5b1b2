/*
 * Keeps one persistent Monster across scenes, and plays a random growl clip at a random pitch
 * whenever Growl is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Monster : MonoBehaviour {
    public static Monster instance= null;

    public AudioClip[] growlSound;

    void Awake () {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad (gameObject);
        } else if (instance != this) {
            Destroy (gameObject);
        }
    }

    public void Growl () {
        RandomizeSfx (growlSound);
    }

    void RandomizeSfx (params AudioClip[] clips) {
        // growlSound needs at least one clip; the pitch varies between 0.7 and 1.2.
        var randomIndex = Random.Range (0, clips.Length);
        var randomPitch = Random.Range (0.7f, 1.2f);
        GetComponent<AudioSource> ().pitch = randomPitch;
        GetComponent<AudioSource> ().clip = clips[randomIndex];
        GetComponent<AudioSource> ().Play ();
    }

}
