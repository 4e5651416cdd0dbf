/*
 * Shows and persists the best time and best score, fades in the game-over panel, and restarts the
 * level. GameOver is called from StrasserController when stress reaches full. It compares this
 * run's whole seconds and FallingItemScript.Score against the values that load read from
 * PlayerPrefs in Start, writes them back through save and starts a delayed fade. The static
 * IsStrasserAlive flag is cleared at game over and set again in Start and in AgainClicked, which
 * reloads the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour {
	public GameObject Strasser;
	public Text BestScoresTextfield;
	public Text BestTimeTextfield;
	public float InitialDelay;
	public float FadeInTime; // seconds
	public float MaxVisibility; // percent
	public Slider SoundSlider;
	public Slider MusicSlider;

	private Image restartButtonImage;
	public Button ResetScoresButton;
	private int bestTime;
	private int bestScore;
    public Button AgainButton;
	public Button ResetButton;
    public Text ResetText;

	public static bool IsStrasserAlive;

    private string nl = System.Environment.NewLine; // for better textfield displaying

    void Start() {
		// GetComponentInChildren also checks this object itself, so the first Image found here is
		// the one every fade changes.
		restartButtonImage = GetComponentInChildren<Image>();
		load();

		IsStrasserAlive = true;
    }

	public void GameOver() {
		IsStrasserAlive = false;
        DisplayTimeScript.IsEnabled = false;

		// Truncated to whole seconds, so a run of 12.9 s counts as 12.
		var time = (int)Time.timeSinceLevelLoad;
		var score = FallingItemScript.Score;

		if (time > bestTime) {
			bestTime = time;
		}
		if (score > bestScore) {
			bestScore = score;
		}

        displayScores();

		save();

        AgainButton.interactable = true;
        ResetButton.interactable = true;
		fadeIn();
	}

    private void displayScores() {
        BestTimeTextfield.text = "Best time:" + nl + DisplayTimeScript.getTimeString(bestTime);
        BestScoresTextfield.text = "Best score:" + nl + bestScore;
	}

    private void fadeIn()
    {
		StartCoroutine(ExecuteAfterTime(InitialDelay));
    }

	IEnumerator ExecuteAfterTime(float time) {
		yield return new WaitForSeconds(time);
		StartCoroutine(FadeTo(MaxVisibility, FadeInTime));
	}

	public IEnumerator FadeTo(float newAlpha, float aTime) {
		float oldAlpha = restartButtonImage.color.a;

		// t advances by the share of aTime that passed this frame; with aTime 2 and 0.02 s frames
		// it takes about 100 frames to go from oldAlpha to newAlpha.
		for (float t = 0f; t <= 1; t += Time.deltaTime/aTime) {
			changeAlpha(Mathf.Lerp(oldAlpha, newAlpha, t));
			yield return null;
		}
	}

	public void AgainClicked() {
		changeAlpha(0f);

        AgainButton.interactable = false;
        ResetButton.interactable = false;
        ResetText.enabled = false;

		IsStrasserAlive = true;
		// Reloading rebuilds the scene, so Start runs again and re-reads the saved scores.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private Color alpha(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    private void changeAlpha(float newAlpha)
    {
		restartButtonImage.color = alpha(restartButtonImage.color, newAlpha);
		BestScoresTextfield.color = alpha(BestScoresTextfield.color, newAlpha);
		BestTimeTextfield.color = alpha(BestTimeTextfield.color, newAlpha);

		var colors = ResetScoresButton.colors;
		colors.normalColor = alpha(colors.normalColor, newAlpha);
		colors.highlightedColor = alpha(colors.highlightedColor, newAlpha);
		ResetScoresButton.colors = colors;

        // The reset text only appears once the fade is past 0.2 alpha; AgainClicked hides it
        // again.
        if (newAlpha > 0.2f)
        {
            ResetText.enabled = true;
        }
    }

	public void ResetHighscores() {
		bestTime = 0;
		bestScore = 0;

		save();
        displayScores();
    }

	public void save() {
		PlayerPrefs.SetInt("score", bestScore);
		PlayerPrefs.SetInt("time", bestTime);

		PlayerPrefs.SetFloat("sound", SoundSlider.value);
		PlayerPrefs.SetFloat("music", MusicSlider.value);
	}

	private void load() {
		this.bestTime = PlayerPrefs.GetInt("time");
		this.bestScore = PlayerPrefs.GetInt("score");

		if (PlayerPrefs.HasKey("sound")) {
			this.SoundSlider.value = PlayerPrefs.GetFloat("sound");
		}
		if (PlayerPrefs.HasKey("music")) {
			this.MusicSlider.value = PlayerPrefs.GetFloat("music");
		}
	}
}
