/*
 * Lets the player pass up through branches: when this head trigger meets a Branch-tagged collider,
 * the foot collider ignores it until the foot's bottom rises above the branch's top, and then
 * collisions resume.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeadTrigger : MonoBehaviour {

    public Collider2D FootCollider;
    private List<Collider2D> DisabledColliders = new List<Collider2D>();

    void OnTriggerEnter2D(Collider2D coll) {
        if (coll.tag == "Item" || coll.tag != "Branch") {
            return;
        }
        TempDisableCollider(coll);
    }

    public void TempDisableCollider(Collider2D coll) {
        Physics2D.IgnoreCollision(coll, FootCollider, true);
        // The list check keeps a collider from being recorded twice.
        if (!DisabledColliders.Contains(coll)) {
            DisabledColliders.Add(coll);
        }
    }

    void Update() {
        Vector3 footBot = FootCollider.bounds.min;
        // Iterating backwards keeps a removal from skipping the next entry.
        for (int i = DisabledColliders.Count - 1; i >= 0; i--) {
            Collider2D collider = DisabledColliders[i];
            Vector3 branchMax = collider.GetComponent<Collider2D>().bounds.max;
            if (footBot.y > branchMax.y) { // no longer overlapping - enable collision again
                Physics2D.IgnoreCollision(collider, FootCollider, false);
                DisabledColliders.Remove(collider);
            }
        }
    }
}
