/*
 * Spawns a random item prefab at a random point inside its box collider on a fixed timer, and
 * publishes the drop speed and score clips in static fields for other scripts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDropper : MonoBehaviour {

    public List<GameObject> SpawnItems;
    public static float DropVelocityStatic;
    public float InitialDelay;
    public float DropCooldown;
    public float DropVelocity;
    /// <summary>
    /// bottom-left spawn point
    /// </summary>
    private Vector2 bottomLeft;
    /// <summary>
    /// top-right spawn point
    /// </summary>
    private Vector2 topRight;
    public List<AudioClip> ScoreClips;
    public static List<AudioClip> ScoreClipsStatic = new List<AudioClip>();

	private void Awake() {
        ScoreClipsStatic = ScoreClips;
    }
    void Start () {
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        bottomLeft = collider.bounds.min;
        topRight = collider.bounds.max;

        // Set here, before the first spawn, because falling items read this static every frame
        // instead of holding a reference.
        DropVelocityStatic = DropVelocity;
        InvokeRepeating("spawn", InitialDelay, DropCooldown);
    }

    void spawn() {

        Vector2 pos = new Vector2(Random.Range(bottomLeft.x, topRight.x), Random.Range(bottomLeft.y, topRight.y));
        int rand = Random.Range(0, SpawnItems.Count);
        GameObject instance = (GameObject)Instantiate(SpawnItems[rand], pos, Quaternion.identity);
        instance.transform.parent = this.transform;
	}
}
