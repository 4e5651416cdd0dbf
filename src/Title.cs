/*
 * Shrinks the object by 5% per frame to half scale, bouncing up 5% each time it gets there, then
 * fixes it at half scale after Bounces bounces.
 */
using UnityEngine;

public class Title : MonoBehaviour {
	public int Bounces;
	int bounces;

	void Update () {
        var localScale = transform.localScale;

        if(localScale.x > 0.5f) {
            localScale *= 0.95f;   
        }
        else if(bounces++ < Bounces) {
            localScale *= 1.05f;
        }

        if(bounces >= Bounces) {
            localScale = Vector3.one/2;   
        }

        transform.localScale = localScale;
	}
}
