/*
 * Drives one ghost's life: it fades in from invisible, wanders randomly, and after its active time
 * either fades out or, if it has a death sprite, shows that sprite, shakes, plays an explosion
 * sound and bursts into mini ghosts through GhostSpawnScript. All tuning comes from
 * GhostSpawnScript's static fields, which its Awake fills before ghosts exist. Harms marks whether
 * the ghost is visible enough to hurt and switches at FadeCollThreshStatic during fades. Touching
 * the player cuts the life short with a fade out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostController : MonoBehaviour {

    public Sprite DeathSprite;
    public Vector2 vel;
    public bool Harms;
    public AudioSource AudioSource;

    private float startTime;
    private float explodeTime;
    private bool isFadingIn = true;
    private bool isFadingOut;
    private bool isExploding;
    private SpriteRenderer myRenderer;

    void Start() {
        startTime = Time.time;
        myRenderer = GetComponent<SpriteRenderer>();
        Color color = myRenderer.color;
        color.a = 0;
        myRenderer.color = color;
        StartCoroutine(FadeTo(GhostSpawnScript.MaxVisibilityStatic, GhostSpawnScript.FadeTimeStatic));        
    }

    void Update() {

        #region move around

        float limit = GhostSpawnScript.SpeedLimitStatic;
        float amt = GhostSpawnScript.MoveAmountStatic;

        // While exploding, the ghost is nudged every frame with much larger steps and a higher
        // cap, which makes it shake.
        if (isExploding) {
            limit *= 3;
            amt *= 20;
        }

        if (Random.value < GhostSpawnScript.MoveChanceStatic || isExploding) {
            vel += Random.insideUnitCircle * amt;
            // Scaling by 0.95 repeats until the speed is under the cap, so the direction is kept.
            while (vel.magnitude > limit) {
                vel *= 0.95f;
            }
        }
        transform.position = (Vector2) transform.position + vel;

        #endregion

        // The fade flags keep this from firing in the middle of a fade, and StopAllCoroutines ends
        // any fade that is still running.
        if (!isFadingIn && !isFadingOut && Time.time - startTime > GhostSpawnScript.ActiveTimeStatic) {
            StopAllCoroutines();
            if (DeathSprite) {
                if (myRenderer.sprite == DeathSprite) { // we are already exploding
                    if (Time.time - explodeTime > GhostSpawnScript.ExplodeTimeStatic) {
                        GhostSpawnScript.SpawnMiniGhosts(transform.position);
                        Destroy(gameObject);
                    }
                }
                else { // set death sprite and await explosion
                    myRenderer.sprite = DeathSprite;
                    explodeTime = Time.time;
                    isExploding = true;
                    // The explosion clip is scheduled 0.7 seconds after the sprite swap rather
                    // than played at once.
                    Invoke("playDelayedExplodeClip", .7f);
                }
            }
            else { // no explosion
                isFadingOut = true;
                StartCoroutine(FadeTo(0, GhostSpawnScript.FadeTimeStatic));
            }
        }

        if (isFadingOut) {
            // Removal uses a small alpha threshold rather than exactly zero.
            if (myRenderer.color.a <= .05) {
                Destroy(gameObject);
            }
        }
    }

    private void playDelayedExplodeClip() {
        int rand = Random.Range(0, GhostSpawnScript.ExplodeClipsStatic.Count);
        AudioClip clip = GhostSpawnScript.ExplodeClipsStatic[rand];
        PlayAudio(clip);
    }
    public AudioSource PlayAudio(AudioClip clip) {

        // The local gameObject hides the component's own, so the Destroy below removes only this
        // temporary audio object once the clip has finished.
        var gameObject = new GameObject("TempAudio");
        AudioSource = gameObject.AddComponent<AudioSource>();
        gameObject.transform.position = transform.position;
        AudioSource.clip = clip;
        // A spatial blend of 0 makes the sound 2D, so the ghost's position does not change its
        // loudness.
        AudioSource.spatialBlend = 0f;
        AudioSource.dopplerLevel = 0f;
        AudioSource.rolloffMode = AudioRolloffMode.Custom;
        AudioSource.volume = SoundVolume.Volume;
        AudioSource.Play();
        Destroy(gameObject, clip.length);

        return AudioSource;
    }

    private IEnumerator FadeTo(float aValue, float aTime) {
        float t = 0;
        while (t <= 1f) {
            // Each step lerps from the current alpha rather than the starting one, so the fade
            // eases toward the target.
            myRenderer.color = new Color(1, 1, 1, Mathf.Lerp(myRenderer.color.a, aValue, t));
            if (myRenderer.color.a >= GhostSpawnScript.MaxVisibilityStatic) {
                isFadingIn = false;
            }
            if (isFadingIn) {
                if (myRenderer.color.a > GhostSpawnScript.FadeCollThreshStatic) {
                    Harms = true;
                }
            }
            if (isFadingOut) {
                if (myRenderer.color.a < GhostSpawnScript.FadeCollThreshStatic) {
                    Harms = false;
                }
            }
            yield return null;
            t += Time.deltaTime / aTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.tag != "Player") {
            return;
        }
        isFadingIn = false;
        isFadingOut = true;
        StopAllCoroutines();
        StartCoroutine(FadeTo(0, GhostSpawnScript.FadeTimeStatic));
    }
}
