/*
 * Shows the time since the level loaded as MM:SS, or H:MM:SS from one hour on, until something
 * clears the static IsEnabled flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayTimeScript : MonoBehaviour {

	private Text text;
    public static bool IsEnabled;
    public static int Hours;
    public static int Minutes;
    public static int Seconds;

    void Start() {
        text = GetComponent<Text>();
        IsEnabled = true;
    }

    void Update() {
        if(!IsEnabled) {
            return;
        }
        text.text = getTimeString((int) Time.timeSinceLevelLoad);
	}

    public static string getTimeString(int seconds) {
        Seconds = seconds;
        Minutes = 0;
        Hours = 0;

        // E.g. 3725 seconds gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, shown as
        // 1:02:05.
        if(seconds >= 60) {
            Minutes = seconds / 60;
            Seconds = seconds % 60;
        }

        if (Minutes >= 60) {
            Hours = Minutes / 60;
            Minutes = Minutes % 60;
        }
        string str = string.Empty;
        if (Hours > 0) {
            str = Hours + ":";
        }
        str += Minutes.ToString("00") + ":" +  Seconds.ToString("00");
        return str;
    }
}
