/*
 * Applies the volume slider to Strasser's audio source and to every ghost under Ghosts that has
 * one, and keeps the value in the static Volume; Start pushes the slider's initial value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundVolume : MonoBehaviour {

	public StrasserController Strasser;
	public GameObject Ghosts;

	public static float Volume;

	void Start() {
		SliderValueChanged(GetComponent<Slider>().value);
	}

	public void SliderValueChanged(float value)
	{
		Volume = value;

		Strasser.AudioSource.volume = value;
		foreach (Transform ghost in Ghosts.transform)
		{
			var audioSource = ghost.gameObject.GetComponent<GhostController>().AudioSource;
			if(audioSource) {
				audioSource.volume = value;
			}
		}

		GUI.FocusControl("Strasser");
	}
}
