/*
 * Random-walks its object every frame using shared tuning from SplashScript: sometimes it nudges
 * the velocity randomly, caps the speed at SpeedLimitStatic, then moves by that velocity.
 */
using UnityEngine;

public class MoveAround : MonoBehaviour {

    private Vector2 vel;

    private void Update() {
        float limit = SplashScript.SpeedLimitStatic;
        float amt = SplashScript.MoveAmountStatic;

        if (Random.value < SplashScript.MoveChanceStatic) {
            vel += Random.insideUnitCircle * amt;
            while (vel.magnitude > limit) {
                vel *= 0.95f;
            }
        }
        transform.position = (Vector2) transform.position + vel;

    }
}
