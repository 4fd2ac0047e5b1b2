/*
 * Fades this object's GUIText alpha linearly from 1 to 0 over four seconds, then destroys the
 * object.
 */
using UnityEngine;

public class fadingText : MonoBehaviour {
    const float period = 4f;

    private float startTime;

    void Start() {
        startTime = Time.time;
    }

    void Update() {
        float elapsed = Time.time - startTime;

        if (elapsed > period) Destroy(gameObject);

        Color c = GetComponent<GUIText>().material.color;

        // At 1 second elapsed, a is 0.25 and alpha is 0.75.
        float a = elapsed / period;

        c.a = Mathf.Lerp(1f, 0f, a);

        GetComponent<GUIText>().material.color = c;
    }
}
