/*
 * Spawns ghosts at random free points inside its box collider on a repeating timer and shortens
 * that timer by a fixed percentage each level. Every EachBossLevel-th level draws from the bigger
 * ghost list and may play a spawn sound. The level right after a boss level places one extra life
 * at a random child of ExtraLifeSpawnPoints. Awake copies the tuning and clip lists into static
 * fields, so GhostController and the static SpawnMiniGhosts can read them without a reference to
 * this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostSpawnScript : MonoBehaviour {

    public List<GameObject> SpawnGhosts;
    public List<GameObject> SpawnGhostsMaxi;
    public List<GameObject> SpawnGhostsMini;
    private static List<GameObject> SpawnGhostsMiniStatic;
    public float InitialDelay;
    public float SpawnCooldown;
    public float CooldownPerLevelDecrease;
    public int LevelDuration;
    public int EachBossLevel;
    public GameObject ExtraLife;
    public GameObject ExtraLifeSpawnPoints;
    public float MoveChance;
    public float MoveAmount;
    public float SpeedLimit;
    public float FadeTime;
    public float FadeCollThresh;
    public float MaxVisibility;
    public float ActiveTime;
    public float ExplodeTime;
    public static float MoveChanceStatic;
    public static float MoveAmountStatic;
    public static float SpeedLimitStatic;
    public static float FadeTimeStatic;
    public static float FadeCollThreshStatic;
    public static float MaxVisibilityStatic;
    public static float ActiveTimeStatic;
    public static float ExplodeTimeStatic;
    public List<AudioClip> SpawnClips;
    public List<AudioClip> ExplodeClips;
    public static List<AudioClip> ExplodeClipsStatic;
    public float SpawnClipChance;
    public float StrasserRepelRadius;
    /// <summary>
    /// bottom-left spawn point
    /// </summary>
    private Vector2 bottomLeft;
    /// <summary>
    /// top-right spawn point
    /// </summary>
    private Vector2 topRight;
    /// <summary>
    /// Starts at int.MaxValue so it never matches a real level before the first extra life is
    /// placed.
    /// </summary>
    private int extraLifeSpawnLevel = int.MaxValue;
    private int levelCounter = 1;

    private void Awake() {
        SpawnGhostsMiniStatic = SpawnGhostsMini;
        MoveChanceStatic = MoveChance;
        MoveAmountStatic = MoveAmount;
        SpeedLimitStatic = SpeedLimit;
        FadeTimeStatic = FadeTime;
        FadeCollThreshStatic = FadeCollThresh;
        MaxVisibilityStatic = MaxVisibility;
        ActiveTimeStatic = ActiveTime;
        ExplodeTimeStatic = ExplodeTime;
        ExplodeClipsStatic = ExplodeClips;
    }

    void Start() {
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        bottomLeft = collider.bounds.min;
        topRight = collider.bounds.max;

        InvokeRepeating("spawn", InitialDelay, SpawnCooldown);        
    }

    void Update() {
        spawnExtraLife();
        // The level goes up once elapsed time reaches levelCounter times LevelDuration; with
        // LevelDuration 30, level 2 starts at 30 seconds and level 3 at 60.
        if (Time.timeSinceLevelLoad / LevelDuration < levelCounter) { // not yet reached next level
            return;
        }
        levelCounter++;
        // With CooldownPerLevelDecrease 10, a cooldown of 2 becomes 1.8 and then 1.62; the timer
        // is restarted, InitialDelay included, because a running InvokeRepeating keeps its old
        // interval.
        SpawnCooldown *= (100 - CooldownPerLevelDecrease) / 100;
        CancelInvoke();
        InvokeRepeating("spawn", InitialDelay, SpawnCooldown);
    }

    private Vector2 getRandomPoint() {
        return new Vector2(Random.Range(bottomLeft.x, topRight.x), Random.Range(bottomLeft.y, topRight.y));
    }

    private void spawn() {

        GameObject instance;
        int tryCounter = 0;
        const int maxTries = 30; // avoids endless loop
        Vector2 pos = getRandomPoint();
        // Rerolls the point while anything overlaps a circle of StrasserRepelRadius around it, so
        // ghosts do not appear on colliders; tryCounter bounds the rerolls.
        while (Physics2D.OverlapCircle(pos, StrasserRepelRadius) && tryCounter++ < maxTries) {
            pos = getRandomPoint();
        }
        
        // When the tries run out, this tick spawns nothing.
        if (tryCounter > maxTries) {
            return;
        }
        
        // With EachBossLevel 5, levels 5, 10 and 15 spawn from SpawnGhostsMaxi.
        if (levelCounter % EachBossLevel == 0) {
            int rand = Random.Range(0, SpawnGhostsMaxi.Count);
            instance = (GameObject)Instantiate(SpawnGhostsMaxi[rand], pos, Quaternion.identity);

            if (Random.value < SpawnClipChance) {
                int rand2 = Random.Range(0, SpawnClips.Count);
                AudioClip clip = SpawnClips[rand2];
                instance.GetComponent<GhostController>().PlayAudio(clip);
            }
        }
        else {
            int rand = Random.Range(0, SpawnGhosts.Count);
            instance = (GameObject)Instantiate(SpawnGhosts[rand], pos, Quaternion.identity);
        }

        instance.transform.parent = this.transform;
    }

    private void spawnExtraLife() {

        // The level after each boss level (6 and 11 with EachBossLevel 5) gets one extra life, and
        // storing the level in extraLifeSpawnLevel stops this per-frame call from placing more.
        if (extraLifeSpawnLevel != levelCounter && levelCounter % EachBossLevel == 1 && levelCounter > 1) {
            // GetComponentInChildren includes the object itself, so this is the container's own
            // transform, whose children are the candidate points.
            Transform trns = ExtraLifeSpawnPoints.GetComponentInChildren<Transform>();
            int rand = Random.Range(0, trns.childCount);
            Vector3 pos = trns.GetChild(rand).transform.position;
            GameObject instance = (GameObject)Instantiate(ExtraLife, pos, Quaternion.identity);
            instance.transform.parent = trns.GetChild(rand).transform;
            extraLifeSpawnLevel = levelCounter;
        }
    }
    /// <summary>
    /// Places four mini ghosts within 1.5 units of pos under the object named Ghosts, each moving
    /// outward with a velocity of its offset divided by 30.
    /// </summary>
    public static void SpawnMiniGhosts(Vector2 pos) { // static to allow calls from GhostController
        for (int i = 0; i < 4; i++) {
            GameObject instance;
            Vector2 offsetPos = Random.insideUnitCircle * 1.5f;
            Vector2 spawnPoint = pos + offsetPos;
            int rand = Random.Range(0, SpawnGhostsMiniStatic.Count);
            instance = (GameObject)Instantiate(SpawnGhostsMiniStatic[rand], spawnPoint, Quaternion.identity);
            instance.transform.parent = GameObject.Find("Ghosts").transform;
            instance.GetComponent<GhostController>().vel = offsetPos / 30;
        }
    }
}
