/*
 * Provides a persistent shared instance that runs timed rotate, scale and sprite-fade coroutines
 * on any transform passed in; callers run them with their own StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class Animations : MonoBehaviour {
    static Animations _instance;
    /// <summary>
    /// Finds the instance lazily if it is used before Awake has run, and keeps it across scene
    /// loads.
    /// </summary>
    public static Animations instance {
        get {
            if (!_instance) {
                _instance = FindObjectOfType (typeof (Animations)) as Animations;
                DontDestroyOnLoad (_instance.gameObject);
            }
            return _instance;
        }
    }

    void Awake () {
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad (this);
        } else if (_instance != this) {
            Destroy (this.gameObject);
        }
    }

    public IEnumerator LerpRotate (Quaternion target, float time, Transform trans) {
        var originalRotation = trans.localRotation;
        var targetRotation = target;
        var originalTime = time;

        while (time > 0) {
            time -= Time.deltaTime;
            // Blends from target toward original by time/originalTime, which falls from 1 to 0;
            // e.g. 0.1 s into a 0.3 s swing the ratio is 0.67. Slerp clamps the negative ratio of
            // the last step, so the transform ends on the target.
            trans.localRotation = Quaternion.Slerp (targetRotation, originalRotation, time / originalTime);
            yield return new WaitForEndOfFrame ();
        }
    }

    public IEnumerator LerpScale (Vector3 target, float time, Transform trans) {
        var originalScale = trans.localScale;
        var targetScale = target;
        var originalTime = time;

        while (time > 0) {
            time -= Time.deltaTime;
            // Uses the same countdown blend as LerpRotate, applied to localScale.
            trans.localScale = Vector3.Slerp (targetScale, originalScale, time / originalTime);
            yield return new WaitForEndOfFrame ();
        }
    }
    public IEnumerator FadeSpriteToWhite (float originalAlpha, float aTime, Transform trans) {
        var targetAlpha = trans.GetComponent<SpriteRenderer> ().color.a;
        float t = 0;
        while (t < 1) {
            // Alpha moves from the sprite's current alpha at t=0 toward originalAlpha as t nears
            // 1; t grows by deltaTime/aTime, so the fade lasts about aTime seconds.
            Color newColor = new Color (255, 255, 255, Mathf.Lerp (targetAlpha, originalAlpha, t));
            trans.GetComponent<SpriteRenderer> ().color = newColor;
            yield return new WaitForEndOfFrame ();
            t += Time.deltaTime / aTime;
        }
    }

    public IEnumerator FadeSpriteToBlack (float originalAlpha, float aTime, Transform trans) {
        // Returns at once for a transform that is already gone.
        if (trans == null) {
            yield break;
        }

        var targetAlpha = trans.GetComponent<SpriteRenderer> ().color.a;
        float t = 0;
        while (t < 1) {
            Color newColor = new Color (0, 0, 0, Mathf.Lerp (targetAlpha, originalAlpha, t));
            trans.GetComponent<SpriteRenderer> ().color = newColor;
            yield return new WaitForEndOfFrame ();
            t += Time.deltaTime / aTime;
        }
    }

}
