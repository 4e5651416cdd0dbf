/*
 * Flashes a sprite to a set opacity on Show, then fades it out in fixed steps on a repeating timer
 * that starts at once.
 */
using UnityEngine;

public class DamageIndicatorScript : MonoBehaviour {

    public float FadeinTransparency;
    public float FadeoutRate;
    public float FadeoutAmount; 

    void Start() {
        
    }

    void Update() {
        
    }

    public void Show() {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a = FadeinTransparency;
        GetComponent<SpriteRenderer>().color = color;
        InvokeRepeating("FadeOut", 0, FadeoutRate);
    }

    private void FadeOut() {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a -= FadeoutAmount;
        // E.g. alpha 0.5 and FadeoutAmount 0.2 give 0.3, then 0.1, then a negative value that
        // stops the timer.
        if (color.a < 0) {
            CancelInvoke();
        }
        GetComponent<SpriteRenderer>().color = color;
    }
}
