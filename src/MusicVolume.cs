using UnityEngine;
using UnityEngine.UI;

public class MusicVolume : MonoBehaviour {

	void Start () {
        // Applies the slider's starting value so the music volume matches it on load.
        SliderValueChanged(GetComponent<Slider>().value);
    }

    public void SliderValueChanged(float value) {
        GameMusic.AudioSource.volume = value;
    }
}
