// Plays the example's scenes through the player loop with the example's input commands. Each test
// starts the program anew with Random seeded, and fails when a script writes an exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
    readonly StringWriter errors = new StringWriter();
    protected StrasserController strasser;
    readonly HashSet<GhostController> touched = new HashSet<GhostController>();

    protected GameTest() {
        Console.SetError(errors);
        File.Delete("PlayerPrefs.txt");
        newStart();
    }

    public void Dispose() => Assert.Equal("", errors.ToString());

    // As a new run of the program: static fields as at first load, scene 0.
    protected static void newStart(int seed = 1) {
        foreach (var type in typeof(StrasserController).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MonoBehaviour)))) {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            type.TypeInitializer?.Invoke(null, null);
        }
        Host.Run("seed " + seed);
        Host.Start();
    }

    // Skips the splash into the game.
    protected void play() {
        run("1 Space", "1");
        strasser = find<StrasserController>("Strasser");
    }

    protected static void run(params string[] commands) {
        foreach (var command in commands) {
            Host.Run(command);
        }
    }

    protected static T find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static T[] all<T>(string parent) => GameObject.Find(parent).GetComponentsInChildren<T>();

    protected static int scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    // Runs frames holding keys until done, at most that many seconds.
    protected static bool until(Func<bool> done, float seconds, string keys = "") {
        for (int i = 0; i < seconds * 60 && !done(); i++) {
            Host.Run("1 " + keys);
        }
        return done();
    }

    // Moves a ghost that harms onto Strasser, as its wandering would, and runs a frame.
    protected GhostController touchGhost() {
        GhostController ghost = null;
        Assert.True(until(() => (ghost = all<GhostController>("Ghosts").FirstOrDefault(g => g.Harms && g.GetComponent<SpriteRenderer>().color.a >= .8f && !touched.Contains(g))) != null, 30));
        touched.Add(ghost);
        ghost.transform.position = strasser.transform.position;
        run("1");
        return ghost;
    }

    // Four hits, each after the damage cooldown.
    protected void die() {
        for (int i = 0; i < 4; i++) {
            run("70");
            touchGhost();
        }
    }
}
