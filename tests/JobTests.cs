// One test a job the game offers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each Fact, so the base constructor restarts the program and
/// deletes the prefs file before every test, and Dispose fails the test if anything reached
/// standard error.
/// </summary>
public class JobTests : GameTest {

    [Fact]
    public void SplashFadesShowsControlsThenLoadsGame() {
        var logo = find<SpriteRenderer>("Logo1");
        var controls = find<Text>("Controls");
        // Thirty frames of 1/60 s are half a second, and by then the logo's alpha is expected
        // between .3 and .4.
        run("30");
        Assert.InRange(logo.color.a, .3f, .4f);
        Assert.False(controls.enabled);
        // The cast to Vector2 drops z, so only x and y of the splash ghost are compared with its
        // starting point.
        Assert.NotEqual(new Vector2(-5, -3), (Vector2)GameObject.Find("Ghost").transform.position);
        // until runs at most 10 * 60 = 600 frames and returns false if the controls never appear,
        // so the assert fails instead of hanging.
        Assert.True(until(() => controls.enabled, 10));
        Assert.False(logo.enabled);
        Assert.Equal(0, scene);
        Assert.Equal(.5f, GameObject.Find("Title").transform.localScale.x);
        Assert.True(until(() => scene == 1, 5));
    }

    [Fact]
    public void RunFacesDirectionWithCappedSpeed() {
        play();
        var body = strasser.GetComponent<Rigidbody2D>();
        // Half a second of RightArrow: 5 is the expected top speed and a localScale.x of 1 the
        // right-facing side.
        run("30 RightArrow");
        Assert.True(strasser.transform.position.x > 1);
        Assert.Equal(1, strasser.transform.localScale.x);
        Assert.Equal(5, body.velocity.x);
        // One frame with Space and ten more holding right put Strasser in the air, where the
        // expected speed is 4, below the 5 on the ground.
        run("1 RightArrow Space", "10 RightArrow");
        Assert.Equal(4, body.velocity.x);
        // A full second of LeftArrow is enough to go from +4 through zero to the -5 cap and to
        // flip the scale to -1.
        run("60 LeftArrow");
        Assert.Equal(-1, strasser.transform.localScale.x);
        Assert.Equal(-5, body.velocity.x);
    }

    [Fact]
    public void JumpDoubleJumpButNoThird() {
        play();
        var body = strasser.GetComponent<Rigidbody2D>();
        run("1 Space");
        // The jump sets 24 in the same frame the key goes down, with the Animator trigger and the
        // clip checked alongside.
        Assert.Equal(24, body.velocity.y);
        Assert.Equal("jump", strasser.GetComponent<Animator>().lastTrigger);
        Assert.StartsWith("Jump", strasser.AudioSource.clip.name);
        run("10", "1 Space");
        // Ten frames into the air, the second jump is expected at 80 % of the first: 24 * .8 =
        // 19.2, compared to 3 decimals.
        Assert.Equal(24 * .8f, body.velocity.y, 3);
        run("10", "1 Space");
        // The third press gives no fixed value to compare, so the test only checks that ten frames
        // of falling leave the speed under 10.
        Assert.True(body.velocity.y < 10);
    }

    [Fact]
    public void PassUpThroughBranchLandDropThrough() {
        play();
        // A quarter second left, a jump up through the branch, then a second of falling that
        // should land on it at y = -.65.
        run("15 LeftArrow", "1 Space", "60");
        Assert.Equal(-.65f, strasser.transform.position.y, 2);
        // Twenty frames of DownArrow drop through the branch to the ground at -2.7, and a jump
        // from there returns to the branch.
        run("20 DownArrow", "60");
        Assert.Equal(-2.7f, strasser.transform.position.y, 2);
        run("1 Space", "60");
        Assert.Equal(-.65f, strasser.transform.position.y, 2);
    }

    [Fact]
    public void ItemsFallAndScoreWhenCaught() {
        play();
        // Chases the lowest item until one is caught.
        Assert.True(until(() => {
            var item = all<FallingItemScript>("Items").OrderBy(i => i.transform.position.y).FirstOrDefault();
            // With no item present, dx stays 0 and the frame runs with no key held.
            float dx = item ? item.transform.position.x - strasser.transform.position.x : 0;
            run(dx > .2f ? "1 RightArrow" : dx < -.2f ? "1 LeftArrow" : "1");
            return find<Text>("Score").text == "5";
        }, 60));
        Assert.StartsWith("Score", strasser.AudioSource.clip.name);
        // Two hundred frames of LeftArrow move Strasser aside so that items are expected to fall
        // past.
        run("200 LeftArrow");
        FallingItemScript missed = null;
        Assert.True(until(() => (missed = all<FallingItemScript>("Items").LastOrDefault()) != null, 5));
        // !missed turns true once the item is destroyed, and its transform can still be read, so
        // the y below -10 shows it fell off rather than being caught, and the score stays 5.
        Assert.True(until(() => !missed, 10));
        Assert.True(missed.transform.position.y < -10);
        Assert.Equal("5", find<Text>("Score").text);
    }

    [Fact]
    public void GhostsFadeInWanderFadeOutOrExplode() {
        play();
        GhostController ghost = null;
        Assert.True(until(() => (ghost = all<GhostController>("Ghosts").FirstOrDefault()) != null, 5));
        var look = ghost.GetComponent<SpriteRenderer>();
        var start = (Vector2)ghost.transform.position;
        run("1");
        // A frame after appearing, the ghost is almost transparent and harmless.
        Assert.True(look.color.a < .1f && !ghost.Harms);
        Assert.True(until(() => ghost.Harms, 2));
        // While it harms, its alpha sits between .5 and .8.
        Assert.InRange(look.color.a, .5f, .8f);
        // Later it stops harming and fades below .8, having moved from its start, and is destroyed
        // within 2 s.
        Assert.True(until(() => look.color.a < .8f && !ghost.Harms, 10));
        Assert.NotEqual(start, (Vector2)ghost.transform.position);
        Assert.True(until(() => !ghost, 2));
        // Level 3 is a boss level: big ghosts shake, explode with a sound and burst into four.
        Assert.True(until(() => (ghost = all<GhostController>("Ghosts").FirstOrDefault(g => g.name == "BigGhost")) != null, 45));
        Assert.True(until(() => ghost.GetComponent<SpriteRenderer>().sprite.name == "GhostDeath", 10));
        // The snapshot is taken before the burst, so the final count includes only MiniGhosts made
        // by the explosion, and there must be exactly four.
        var minis = all<GhostController>("Ghosts");
        Assert.True(until(() => PlayerLoop.objects.Any(o => o.name == "TempAudio" && o.GetComponent<AudioSource>().clip.name.StartsWith("Explode")), 1));
        Assert.True(until(() => !ghost, 2));
        Assert.Equal(4, all<GhostController>("Ghosts").Count(g => g.name == "MiniGhost" && !minis.Contains(g)));
    }

    [Fact]
    public void VisibleGhostHurtsAndTouchedGhostFadesOut() {
        play();
        var ghost = touchGhost();
        // One hit adds a quarter of stress, so the four hits in die add up to 1.
        Assert.Equal(.25f, strasser.stress);
        Assert.Equal("Stress1", find<Image>("HPbar").overrideSprite.name);
        Assert.Equal(150, find<RectTransform>("HPbarFill").sizeDelta.x);
        Assert.StartsWith("Hurt", strasser.AudioSource.clip.name);
        var indicator = find<SpriteRenderer>("DamageIndicator");
        Assert.Equal(.5f, indicator.color.a, 3);
        // The indicator starts at alpha .5, and the check is for strictly below 0, so the fade is
        // expected to pass zero within 2 s.
        Assert.True(until(() => indicator.color.a < 0, 2));
        Assert.True(until(() => !ghost, 2));
    }

    [Fact]
    public void ExtraLifeTouchedHeals() {
        // Restarting here resets the static fields again and reboots with seed 2; the prefs file
        // is left as the constructor's deletion left it.
        newStart(2); // a seed under which no ghost hurts Strasser on the way to the life
        play();
        ExtraLifeFadeOut life = null;
        // Strasser is kept at half stress while waiting, so ghosts cannot end the game first.
        Assert.True(until(() => {
            strasser.stress = .5f;
            return (life = all<ExtraLifeFadeOut>("ExtraLifeSpawnPoints").FirstOrDefault()) != null;
        }, 61));
        // The until bound of 61 s covers the life appearing only after 60 s since the level
        // loaded.
        Assert.True(Time.timeSinceLevelLoad >= 60);
        run("60");
        // The key is picked once, from the life's x against 0, and held for up to 4 s until
        // touching it destroys the life.
        Assert.True(until(() => !life, 4, life.transform.position.x > 0 ? "RightArrow" : "LeftArrow"));
        // Touching the life drops stress from the .5 held while waiting to 0.
        Assert.Equal(0, strasser.stress);
        Assert.Equal("Heal", strasser.AudioSource.clip.name);
    }

    [Fact]
    public void TimeCountsAndStopsAtGameOver() {
        play();
        var time = find<Text>("Time");
        run("600");
        // 600 frames are 10 s, shown as minutes:seconds.
        Assert.Equal("00:10", time.text);
        die();
        var atDeath = time.text;
        run("180");
        // Three more seconds after death leave the clock unchanged.
        Assert.Equal(atDeath, time.text);
    }

    [Fact]
    public void DeathEndsTheGameAndShowsTheMenu() {
        play();
        var again = find<Image>("Again");
        die();
        Assert.False(MenuScript.IsStrasserAlive);
        Assert.Contains(strasser.GetComponent<Animator>().lastTrigger, new[] { "cry", "burn" });
        Assert.Matches("Crying|Burning", strasser.AudioSource.clip.name);
        // Replace turns \n into the platform's newline, so the comparison holds on every OS; 0
        // because nothing was caught.
        Assert.Equal("Best score:\n0".Replace("\n", System.Environment.NewLine), find<Text>("BestScore").text);
        // The saved time is whole seconds, so truncation at either second edge is allowed.
        Assert.InRange(PlayerPrefs.GetInt("time"), (int)Time.timeSinceLevelLoad - 1, (int)Time.timeSinceLevelLoad);
        // Counts taken at death; later neither grows, so spawning has stopped.
        int items = all<FallingItemScript>("Items").Length, ghosts = all<GhostController>("Ghosts").Length;
        run("50");
        // After 50 frames the Again image is still invisible, yet both buttons already accept
        // clicks; it then fades in over the next 100 frames.
        Assert.Equal(0, again.color.a);
        Assert.True(find<Button>("Again").interactable && find<Button>("Reset").interactable);
        run("40");
        Assert.InRange(again.color.a, .2f, .6f);
        run("60");
        Assert.InRange(again.color.a, .75f, .8f);
        Assert.True(all<FallingItemScript>("Items").Length <= items && all<GhostController>("Ghosts").Length <= ghosts);
    }

    [Fact]
    public void AgainRestartsWithMusicGoingOn() {
        play();
        die();
        // Setting Score to 10 makes the reset to 0 by Again observable.
        FallingItemScript.Score = 10;
        var music = find<AudioSource>("Music");
        // If the same track keeps playing at a later time after the restart, the music was not
        // started over.
        var (track, at) = (music.clip.name, music.time);
        run("click Again", "1");
        // A different controller means the scene was built anew.
        Assert.NotEqual(strasser, find<StrasserController>("Strasser"));
        Assert.Equal(0, FallingItemScript.Score);
        Assert.Equal("00:00", find<Text>("Time").text);
        Assert.True(MenuScript.IsStrasserAlive);
        music = find<AudioSource>("Music");
        Assert.Equal(track, music.clip.name);
        Assert.True(music.isPlaying && music.time > at);
    }

    [Fact]
    public void ResetSetsBestScoresToZero() {
        play();
        // Surviving 10 s makes the saved best time nonzero before Reset clears it.
        run("600");
        die();
        Assert.NotEqual(0, PlayerPrefs.GetInt("time"));
        run("click Reset");
        Assert.Equal(0, PlayerPrefs.GetInt("time"));
        Assert.Equal(0, PlayerPrefs.GetInt("score"));
        Assert.EndsWith("00:00", find<Text>("BestTime").text);
    }

    [Fact]
    public void MusicPlaysTracksAndShowsTheirNames() {
        play();
        var music = find<AudioSource>("Music");
        var button = find<Button>("Music");
        // The Music button's colour fades almost out within 4 s while the current track name is
        // shown.
        Assert.True(until(() => button.colors.normalColor.a < .05f, 4));
        var track = music.clip;
        Assert.Equal(track.name, find<Text>("TrackName").text);
        Assert.True(until(() => music.clip != track, 30));
        Assert.True(music.isPlaying);
        // One named track is expected at pitch 1.2, every other at 1.
        Assert.Equal(music.clip.name == "Bensound - Creepy" ? 1.2f : 1, music.pitch);
        Assert.Equal(music.clip.name, find<Text>("TrackName").text);
        run("60");
        // A track change brings the button back to partial alpha, then it fades again.
        Assert.InRange(button.colors.normalColor.a, .5f, .9f);
        Assert.True(until(() => button.colors.normalColor.a < .05f, 3));
        // A pointer entering keeps the button fully opaque, and leaving returns it to partial
        // alpha.
        run("enter Music", "30");
        Assert.Equal(1, button.colors.normalColor.a);
        run("exit Music", "30");
        Assert.InRange(button.colors.normalColor.a, .5f, .9f);
        // A single track plays again when it ends, twice over, without hanging the game.
        find<GameMusic>("Music").Tracks = new List<AudioClip> { track };
        Assert.True(Task.Run(() => run("4800")).Wait(TimeSpan.FromSeconds(60)));
        Assert.Same(track, music.clip);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void VolumeSlidersSetSavedAndFadeOnHover() {
        play();
        run("slide MusicSlider 0.3", "slide SoundSlider 0.4");
        Assert.Equal(.3f, find<AudioSource>("Music").volume);
        Assert.Equal(.4f, strasser.AudioSource.volume);
        Assert.True(until(() => GameObject.Find("TempAudio"), 60));
        // The temporary sound object takes its volume from the sound slider too.
        Assert.Equal(.4f, find<AudioSource>("TempAudio").volume);
        var knob = find<Image>("SoundSliderKnob");
        // At rest the knob's alpha is .2 to .25; hovering over Volume raises it to at least .9,
        // and leaving brings it back.
        Assert.InRange(knob.color.a, .2f, .25f);
        run("enter Volume", "30");
        Assert.InRange(knob.color.a, .9f, 1);
        run("exit Volume", "40");
        Assert.InRange(knob.color.a, .2f, .25f);
        run("1 Escape");
        // Unlike the constructor, newStart keeps PlayerPrefs.txt, so the rebooted run reads the
        // saved volumes back in.
        newStart();
        play();
        Assert.Equal(.3f, find<Slider>("MusicSlider").value);
        Assert.Equal(.3f, find<AudioSource>("Music").volume);
        Assert.Equal(.4f, strasser.AudioSource.volume);
    }

    [Fact]
    public void IdleAnimationsPlayTheirSoundLater() {
        play();
        var animator = strasser.GetComponent<Animator>();
        Assert.True(until(() => animator.lastTrigger != null, 30));
        // The trigger's index in IdleAnimationSwitches selects, from this fixed list in the same
        // order, the sound expected for it.
        var sound = new[] { "Scratch", "Pants", "Sheep" }[strasser.IdleAnimationSwitches.IndexOf(animator.lastTrigger)];
        run("50");
        // The sound must not have played 50 frames after the trigger, but it must play within the
        // next 30.
        Assert.NotEqual(sound, strasser.AudioSource.clip?.name);
        Assert.True(until(() => strasser.AudioSource.clip?.name == sound, .5f));
    }

    [Fact]
    public void EscapeQuitsAndSaves() {
        // Escape quits even on the splash, before play.
        run("1 Escape");
        Assert.True(PlayerLoop.quitting);
        newStart();
        play();
        run("slide SoundSlider 0.5", "1 Escape");
        Assert.True(PlayerLoop.quitting);
        // Save writes key=value lines, and 0.5 formats as "0.5" under the invariant culture.
        Assert.Contains("sound=0.5", File.ReadAllLines("PlayerPrefs.txt"));
    }

    [Fact]
    public void DebugColorsShowGroundAndDoubleJump() {
        play();
        strasser.DrawDebug = true;
        var material = strasser.GetComponent<Renderer>().sharedMaterial;
        run("1");
        // A frame on the ground shows gray, ten frames into a jump show red, and the frame after
        // the second jump shows white.
        Assert.Equal(Color.gray, material.color);
        run("1 Space", "10");
        Assert.Equal(Color.red, material.color);
        run("1 Space", "1");
        Assert.Equal(Color.white, material.color);
    }
}
