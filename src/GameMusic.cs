/*
 * Plays random background tracks and keeps the current track and position in static fields, so a
 * restarted scene resumes the same music where it left off. Update picks a new track whenever
 * playback stops and records the position each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameMusic : MonoBehaviour {

    public List<AudioClip> Tracks;
    public float TextFadeTime;
    public static AudioSource AudioSource; // accessed by MusicVolume.cs
    private Text displayText;
    private static int index; // index of current track
    private static int oldIndex; // index of previous track
    private static bool hasRestarted;
    private static float playTime; // position in current track when game is restarted

    private void Awake() {
        AudioSource = GetComponent<AudioSource>();
        displayText = GetComponentInChildren<Text>();
        if (hasRestarted) { // continue playing current track at same position
            setTrackAndPlay();
        }
        else {
            // Setting index to 1 before NewTrack means the first track is never Tracks[1].
            index = 1;
            NewTrack();
            hasRestarted = true;
        }
    }

	void Update () {
		if (!AudioSource.isPlaying) {
            NewTrack();
        }
        playTime = AudioSource.time;
	}

    public void SliderValueChanged(float value) {
        AudioSource.volume = value;
    }

    public void NewTrack() {
        oldIndex = index;
        playTime = 0;
        // Redraws until the index differs from the previous track, so no track plays twice in a
        // row, unless there is only one.
        do {
            index = Random.Range(0, Tracks.Count);
        }
        while (index == oldIndex && Tracks.Count > 1) ;
        setTrackAndPlay();
    }

    private void setTrackAndPlay () {
        AudioSource.clip = Tracks[index];
        if (AudioSource.clip.name == "Bensound - Creepy") {
            AudioSource.pitch = 1.2f;
        }
        else {
            AudioSource.pitch = 1;
        }

        // hasRestarted is still false during the very first call, so only resumed or later tracks
        // set the time; NewTrack has already reset playTime to 0 for fresh tracks.
        if (hasRestarted) {
            AudioSource.time = playTime;
        }

        AudioSource.Play();
        displayText.text = AudioSource.clip.name;
        var fader = GetComponent<MusicDisplayFader>();
        fader.StartCoroutine(fader.FadeTo(0, TextFadeTime));
    }
}
