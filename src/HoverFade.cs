/*
 * Fades slider knobs and backgrounds between MinVisibility and MaxVisibility through FadeIn and
 * FadeOut, which stop any running fade first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HoverFade : MonoBehaviour {

    public Color SliderColor;
    public Color IconColor;
    public float FadeInTime;
    public float FadeOutTime;
    public float MinVisibility;
    public float MaxVisibility;
    public Image[] Knobs;
    public Image[] Backgrounds;
    public Image[] Icons;

	void Start() {
        // The fade starts at once, and the loop below then sets every child image, icons included,
        // to MinVisibility alpha; later fades update only knobs and backgrounds, so icons keep
        // this alpha.
        FadeOut();
        Image[] allImages = GetComponentsInChildren<Image>();
        foreach(Image img in allImages) {
            Color newColor = img.color;
            newColor.a = MinVisibility;
            img.color = newColor;
        }
    }

    public IEnumerator FadeTo(float newAlpha, float aTime) {
        // The fade runs from SliderColor's alpha at the moment it starts, so an interrupted fade
        // carries on from where it stopped.
        float oldAlpha = SliderColor.a;
        float t = 0;
        while (t <= 1f) {
            SliderColor = alpha(SliderColor, Mathf.Lerp(oldAlpha, newAlpha, t));
            foreach(Image knob in Knobs) {
                knob.color = SliderColor;
            }
            foreach(Image bg in Backgrounds) {
                bg.color = SliderColor;
            }
            yield return null;
            t += Time.deltaTime / aTime;
        }
    }

    private Color alpha(Color color, float alpha) {
        return new Color(color.r, color.g, color.b, alpha);
    }

    public void FadeIn() {
        StopAllCoroutines();
        StartCoroutine(FadeTo(MaxVisibility, FadeInTime));
    }

    public void FadeOut() {
        StopAllCoroutines();
        StartCoroutine(FadeTo(MinVisibility, FadeOutTime));
    }
}
