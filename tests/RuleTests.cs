// The rules that the jobs rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the game through inherited helpers and checks one rule by a visible result.
/// </summary>
public class RuleTests : GameTest {

    [Fact]
    public void TimeStringIsMinutesSecondsThenHours() {
        Assert.Equal("00:00", DisplayTimeScript.getTimeString(0));
        Assert.Equal("00:59", DisplayTimeScript.getTimeString(59));
        Assert.Equal("01:00", DisplayTimeScript.getTimeString(60));
        Assert.Equal("59:59", DisplayTimeScript.getTimeString(3599));
        Assert.Equal("1:00:00", DisplayTimeScript.getTimeString(3600));
        Assert.Equal("1:02:05", DisplayTimeScript.getTimeString(3725));
    }

    [Fact]
    public void AnyKeySkipsTheSplash() {
        run("1 UpArrow");
        Assert.Equal(1, scene);
    }

    [Fact]
    public void NoDamageAgainWithinTheCooldown() {
        play();
        // Waits, with a limit of 30, for two harmful ghosts, so both touches below can meet one.
        Assert.True(until(() => all<GhostController>("Ghosts").Count(g => g.Harms) >= 2, 30));
        touchGhost();
        touchGhost();
        // Back-to-back touches add stress once, .25; after the wait a third touch reaches .5.
        Assert.Equal(.25f, strasser.stress);
        run("60");
        touchGhost();
        Assert.Equal(.5f, strasser.stress);
    }

    [Fact]
    public void ItemsScoreNothingAfterDeath() {
        play();
        die();
        var score = find<Text>("Score").text;
        var item = (GameObject)Object.Instantiate(find<ItemDropper>("Items").SpawnItems[0], strasser.transform.position, Quaternion.identity);
        run("2");
        // The item still exists, so the unchanged score is not explained by it vanishing.
        Assert.True(item);
        Assert.Equal(score, find<Text>("Score").text);
    }

    [Fact]
    public void AgainBeforeGameOverDoesNothing() {
        play();
        run("60", "click Again", "1");
        // The same player object shows that Again did not restart a running game.
        Assert.Equal(strasser, find<StrasserController>("Strasser"));
    }

    [Fact]
    public void LevelsShortenSpawnsBringBigGhostsThenOneExtraLife() {
        play();
        var spawner = find<GhostSpawnScript>("Ghosts");
        run("1201");
        Assert.Equal(1.8f, spawner.SpawnCooldown, 4);
        run("1200");
        // 1.62 is 1.8 times 0.9, checked to four decimal places.
        Assert.Equal(1.62f, spawner.SpawnCooldown, 4);
        Assert.Empty(all<ExtraLifeFadeOut>("ExtraLifeSpawnPoints"));
        run("600");
        // Mini ghosts are left out; every other ghost must be big.
        var ghosts = all<GhostController>("Ghosts").Where(g => g.name != "MiniGhost");
        Assert.NotEmpty(ghosts);
        Assert.All(ghosts, g => Assert.Equal("BigGhost", g.name));
        run("610");
        Assert.Single(all<ExtraLifeFadeOut>("ExtraLifeSpawnPoints"));
        run("600");
        // Exactly one extra life appeared, and it is not replaced once gone.
        Assert.Empty(all<ExtraLifeFadeOut>("ExtraLifeSpawnPoints"));
    }

    [Fact]
    public void NextTrackIsNeverTheSameTwiceInARow() {
        play();
        var music = find<GameMusic>("Music");
        for (int i = 0; i < 50; i++) {
            var before = GameMusic.AudioSource.clip;
            music.NewTrack();
            // Each of fifty draws is compared with the clip just before it.
            Assert.NotEqual(before, GameMusic.AudioSource.clip);
        }
    }

    [Fact]
    public void BestScoresAreKeptAcrossANewStart() {
        play();
        run("1200");
        die();
        int best = PlayerPrefs.GetInt("time");
        run("1 Escape");
        newStart();
        play();
        die();
        // A later, shorter run leaves the stored best time and its text unchanged.
        Assert.Equal(best, PlayerPrefs.GetInt("time"));
        Assert.EndsWith(DisplayTimeScript.getTimeString(best), find<Text>("BestTime").text);
    }
}
