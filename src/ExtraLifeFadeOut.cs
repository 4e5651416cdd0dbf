/*
 * Waits FadeDelay seconds, then fades the sprite toward transparent over about FadeTime and
 * destroys the object once alpha reaches 0.1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtraLifeFadeOut : MonoBehaviour {

    public float FadeDelay;
    public float FadeTime;
    private SpriteRenderer myRenderer;

    void Start() {
        myRenderer = GetComponent<SpriteRenderer>();
        Invoke("fadeOut", FadeDelay);
    }

    void Update() {
        if(myRenderer.color.a <= .1) {
            Destroy(gameObject);
        }
    }

    private void fadeOut() {
        StartCoroutine(FadeTo(0, FadeTime));
    }

    private IEnumerator FadeTo(float aValue, float aTime) {
        float t = 0;
        while (t <= 1f) {
            // Lerping from the current alpha each frame makes the fade ease out, and it also
            // forces the tint to white.
            myRenderer.color = new Color(1, 1, 1, Mathf.Lerp(myRenderer.color.a, aValue, t));
            yield return null;
            t += Time.deltaTime / aTime;
        }
    }
}
