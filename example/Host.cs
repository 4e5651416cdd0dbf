// The host's part: runs input commands against the player loop and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host {

    // A new start: scenes registered, scene 0 loaded.
    public static void Start() {
        Scenes.Register();
        PlayerLoop.Boot(0);
    }

    // One command: "N [KEY ...]", "click NAME", "slide NAME VALUE", "enter NAME", "exit NAME",
    // "seed N" or "show"; # starts a comment.
    public static void Run(string line) {
        // Everything after the first # is dropped, and RemoveEmptyEntries lets words be split by
        // any number of spaces, so a blank or comment-only line has no words and does nothing.
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        try {
            // A leading number is a frame count and the other words are KeyCode names, parsed
            // case-sensitively by Enum.Parse; "30 RightArrow Space" passes the same two keys to
            // each of 30 frames, and an unknown name throws ArgumentException before any frame
            // runs.
            if (int.TryParse(words[0], out int frames)) {
                var keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
                // Stops once the loop is quitting, so frames still left in the count are not run.
                for (int i = 0; i < frames && !PlayerLoop.quitting; i++) {
                    PlayerLoop.Frame(keys);
                }
            }
            else if (words[0] == "seed") {
                // Reseeding makes the random draws after it repeat from run to run; a missing
                // number throws IndexOutOfRangeException, which is reported in full below.
                UnityEngine.Random.InitState(int.Parse(words[1]));
            }
            else if (words[0] == "show") {
                show();
            }
            else if (!new[] { "click", "slide", "enter", "exit" }.Contains(words[0])) {
                throw new ArgumentException("unknown command " + words[0]);
            }
            else {
                // With the stub's Find this is the first object built with that name, so for names
                // used twice, such as Wall or Branch, only the first is reached.
                var target = GameObject.Find(words[1]) ?? throw new ArgumentException("no object " + words[1]);
                switch (words[0]) {
                    case "click":
                        var button = target.GetComponent<Button>();
                        // A button that is not interactable ignores the click; an object without a
                        // Button gives null here, and the NullReferenceException is reported in
                        // full.
                        if (button.interactable) {
                            button.onClick?.Invoke();
                        }
                        break;
                    case "slide":
                        // The invariant culture makes "0.5" mean one half whatever the machine's
                        // locale.
                        target.GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                        break;
                    case "enter":
                        foreach (var handler in target.GetComponents<IPointerEnterHandler>()) {
                            // Each handler gets a fresh, empty event; PointerEvents ignores it and
                            // calls its wired action.
                            handler.OnPointerEnter(new PointerEventData());
                        }
                        break;
                    case "exit":
                        foreach (var handler in target.GetComponents<IPointerExitHandler>()) {
                            handler.OnPointerExit(new PointerEventData());
                        }
                        break;
                }
            }
        }
        catch (Exception e) {
            // ArgumentException carries an input error, so only its message is printed; any other
            // exception prints with its type and stack trace.
            Console.Error.WriteLine($"{line}: {(e is ArgumentException ? e.Message : e)}");
        }
    }

    static void show() {
        Console.WriteLine($"scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex}, time {f(Time.time)}");
        // Roots are the objects without a parent; the overload below prints their children, each
        // level indented two more spaces.
        foreach (var root in PlayerLoop.objects.Where(o => !o.transform.parent)) {
            show(root.transform, "  ");
        }
        // Only keys that have been saved appear, each read as a float and printed in the invariant
        // culture, e.g. "prefs: sound=0.5".
        Console.WriteLine("prefs:" + string.Concat(new[] { "score", "time", "sound", "music" }.Where(PlayerPrefs.HasKey)
            .Select(k => $" {k}={PlayerPrefs.GetFloat(k).ToString(CultureInfo.InvariantCulture)}")));
    }

    static void show(Transform transform, string indent) {
        var parts = transform.gameObject.GetComponents<Component>().Select(describe).Where(d => d != null);
        // Scale is printed only when x or y differs from 1; the splash Title, scaled by 1.5, shows
        // " scale (1.50, 1.50)".
        var scale = transform.localScale.x == 1 && transform.localScale.y == 1 ? "" : $" scale {(Vector2)transform.localScale}";
        Console.WriteLine($"{indent}{transform.gameObject.name} {transform.position}{scale} {string.Join("; ", parts)}");
        foreach (Transform child in transform) {
            show(child, indent + "  ");
        }
    }

    /// <summary>
    /// The first matching case describes a component; types with no case, such as a plain Transform
    /// or a collider, give null and are dropped by the caller.
    /// </summary>
    static string describe(Component component) => component switch {
        Text t => $"text \"{t.text.Replace(Environment.NewLine, " ")}\" a={f(t.color.a)}{off(t)}",
        Image i => $"image {(i.overrideSprite ?? i.sprite)?.name} a={f(i.color.a)}{off(i)}",
        SpriteRenderer r => $"sprite {r.sprite?.name} a={f(r.color.a)}{off(r)}",
        AudioSource s => $"audio {s.clip?.name} {(s.isPlaying ? "playing" : "stopped")} at {f(s.time)} volume {f(s.volume)} pitch {f(s.pitch)}",
        Slider s => $"slider {f(s.value)}",
        Button b => $"button {(b.interactable ? "interactable" : "inactive")} a={f(b.colors.normalColor.a)}",
        Animator a => $"trigger {a.lastTrigger}",
        Rigidbody2D b => $"velocity {b.velocity}",
        RectTransform r => $"size {f(r.sizeDelta.x)}x{f(r.sizeDelta.y)}",
        _ => null
    };

    /// <summary>
    /// Two decimals in the invariant culture: 1.5 prints as 1.50.
    /// </summary>
    static string f(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    static string off(Behaviour behaviour) => behaviour.enabled ? "" : " (off)";
}
