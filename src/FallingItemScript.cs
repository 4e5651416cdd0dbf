/*
 * Moves an item straight down a fixed distance every frame and removes it below y = -10. On any
 * trigger contact while the player is alive, it adds 5 to the shared static Score, updates the
 * score text and plays a score sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class FallingItemScript : MonoBehaviour {

    public static int Score;
    private Text scoreDisplay;
    private StrasserController strasserController;

    void Start () {
        scoreDisplay = GameObject.Find("Score").GetComponent<Text>();
        strasserController = GameObject.Find("Strasser").GetComponent<StrasserController>();
	}
	
	void Update () {

        // falling

        Vector3 pos = transform.position;
        pos.y -= ItemDropper.DropVelocityStatic;
        if (pos.y < -10) {
            Destroy(gameObject);
        }
        transform.position = pos;
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (!MenuScript.IsStrasserAlive) {
            return;
        }

        Score += 5;
        scoreDisplay.text = Score.ToString();
        strasserController.playAudio(StrasserController.AudioClipCat.score);
        Destroy(gameObject);
    }
}
