/*
 * Fades the alpha of a button's normal and highlighted colors: it is hidden at start and after the
 * pointer leaves, and fully visible while the pointer is over it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MusicDisplayFader : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    private Color normal;
    private Color highlight;

    private Button button;
    public float FadeInTime;
    public float FadeOutTime;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        // Stopping the running fade first keeps two fades from writing the colors at the same
        // time.
        StopAllCoroutines();
        StartCoroutine(FadeTo(1, FadeInTime));
    }

    private void Awake() {

        button = GetComponent<Button>();
        ColorBlock colors = button.colors;

        normal = colors.normalColor;
        highlight = colors.highlightedColor;
        StartCoroutine(FadeTo(0, FadeOutTime));
	}

    public IEnumerator FadeTo(float targetAlpha, float fadeDuration) {
        float t = 0;
        while (t <= 1) {
            // Interpolation always starts from the alphas captured in Awake, not the current ones,
            // so each fade moves linearly from those toward the target.
            Color newNormal = alpha(normal, Mathf.Lerp(normal.a, targetAlpha, t));
            Color newHighlight = alpha(highlight, Mathf.Lerp(highlight.a, targetAlpha, t));

            ColorBlock colors = button.colors;
            colors.normalColor = newNormal;
            colors.highlightedColor = newHighlight;
            button.colors = colors;
            yield return null;
            t += Time.deltaTime / fadeDuration;
        }
    }

    private Color alpha(Color old, float targetAlpha) {
        return new Color(old.r, old.g, old.b, targetAlpha);
    }

    public void OnPointerExit(PointerEventData eventData) {
        StopAllCoroutines();
        StartCoroutine(FadeTo(0, FadeOutTime));
    }
}
