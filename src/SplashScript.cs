/*
 * Runs the splash screen: each sprite fades in until one reaches full alpha, then all fade out and
 * disable themselves, after which the controls are shown and scene index 1 is loaded. Any key
 * skips straight to that scene and Escape quits. Start copies the inspector tuning values into
 * statics so code running after the scene change can read them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScript : MonoBehaviour {

	enum State {FADEIN, FADEOUT}

	public float SpeedLimit; // distance per second
	public float MoveAmount; // distance per second
	public float MoveChance; // percent per second

	public float FadeInTime; // seconds
	public float FadeOutTime; // seconds

    // class doesn't get destroyed, so we can't use 
    // normal properties, which get destroyed when
    // the scene changes.
    public static float SpeedLimitStatic; // distance per second
    public static float MoveAmountStatic; // distance per second
    public static float MoveChanceStatic; // percent per second

	public SpriteRenderer[] SpriteRenderers;
	bool[] done;

	public  Text ControlsText;
	public Image Cursors;
    public Image SpaceBar;
    public Image EscKey;
    public Image ExtraLife;

	State state;

	// Use this for initialization
	void Start () {
		SpeedLimitStatic = SpeedLimit;
		MoveAmountStatic = MoveAmount;
		MoveChanceStatic = MoveChance;

		// One flag per sprite, set once it has faded out; with no sprites the array is empty and
		// the first Update loads the next scene.
		done = new bool[SpriteRenderers.Length];
    }
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
			return;
		}

		if (Input.anyKeyDown) {
            for (int i = 0; i < SpriteRenderers.Length; i++)
            {
                var spriteRenderer = SpriteRenderers[i];
                var oldColor = spriteRenderer.color;
                oldColor.a = 0.0f;
                spriteRenderer.color = oldColor;

                this.GetComponentInChildren<Text>().color = oldColor;
            }

            showControls();

			loadNextLevel();
		}

        var allDone = true;
		foreach (var b in done)
		{
            if (!b) {
                allDone = false;
            }

			// Controls are shown as soon as any sprite has finished fading out.
			if (b) {
                showControls();
            }
		}

		if (allDone) {
			loadNextLevel();
		}

		for (int i = 0; i < SpriteRenderers.Length; i++)
        {
			var spriteRenderer = SpriteRenderers[i];
			if (state == State.FADEIN) {
				var newColor = spriteRenderer.color;
				// Dividing by FadeInTime makes the fade frame-rate independent: with FadeInTime 2,
				// alpha gains 0.5 per second.
				newColor.a += Time.deltaTime / FadeInTime;
				spriteRenderer.color = newColor;

				if(newColor.a >= 1) {
					// state is shared, so the first sprite to reach full alpha switches all of
					// them to fading out.
					state = State.FADEOUT;
				}
			}
			else if (state == State.FADEOUT) {
				var newColor = spriteRenderer.color;
				newColor.a -= Time.deltaTime / FadeOutTime;

				if (newColor.a < 0.01f) {
					spriteRenderer.enabled = false;
					done[i] = true;
				}

				spriteRenderer.color = newColor;
				this.GetComponentInChildren<Text>().color = newColor;
			}
		}
    }

    private void showControls()
    {
        ControlsText.enabled = true; 
        SpaceBar.enabled = true;
        Cursors.enabled = true;
        EscKey.enabled = true;
        ExtraLife.enabled = true;
    }

    private void loadNextLevel()
    {
		SceneManager.LoadScene(1);
    }
}
