// Builds the two scenes in code, as the Unity editor's scene files would: scene 0, the splash;
// scene 1, the game. Sprites and clips are blank, silent placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Host.Start calls Register before PlayerLoop.Boot(0), so the builder registered under index 0 is
/// there when the splash loads.
/// </summary>
public static class Scenes {

    public static void Register() {
        // The builders are passed as delegates, so a scene's objects are created only when that
        // scene is built, not at registration.
        PlayerLoop.AddScene(0, buildSplash);
        PlayerLoop.AddScene(1, buildGame);
    }

    static void buildSplash() {
        var splash = new GameObject("Splash").AddComponent<SplashScript>();
        splash.SpeedLimit = 0.03f;
        splash.MoveAmount = 0.005f;
        splash.MoveChance = 0.1f;
        splash.FadeInTime = 1.5f;
        splash.FadeOutTime = 3;
        // The second logo starts half faded in, so the controls show while it fades out.
        splash.SpriteRenderers = new[] { sprite(obj("Logo1", -2, 1), "Logo1", 3, 2, 0), sprite(obj("Logo2", 2, 1), "Logo2", 3, 2, .5f) };
        // The "presents" text is a child of Splash and starts at alpha 0.
        text(obj("SplashText", 0, -1, splash.transform), "presents").color = new Color(1, 1, 1, 0);
        splash.ControlsText = text(obj("Controls", 0, 2), "Arrows: run, Space: jump, Down: drop, Esc: quit");
        splash.Cursors = image(obj("Cursors", -3, 0), "Cursors");
        splash.SpaceBar = image(obj("SpaceBar", -1, 0), "SpaceBar");
        splash.EscKey = image(obj("EscKey", 1, 0), "EscKey");
        splash.ExtraLife = image(obj("ExtraLife", 3, 0), "ExtraLife");
        // The controls text and the four key images start disabled; show marks each of them
        // "(off)".
        foreach (var shown in new Behaviour[] { splash.ControlsText, splash.Cursors, splash.SpaceBar, splash.EscKey, splash.ExtraLife }) {
            shown.enabled = false;
        }
        var title = obj("Title", 0, 3).AddComponent<Title>();
        title.Bounces = 3;
        // The Title is scaled by 1.5, which show prints because it is not 1.
        title.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        foreach (var (name, x) in new[] { ("Ghost", -5f), ("Pumpkin", 0f), ("Bat", 5f) }) {
            // Three sprites, at x = -5, 0 and 5 on y = -3, each get their own MoveAround.
            sprite(obj(name, x, -3), name, 1, 1).gameObject.AddComponent<MoveAround>();
        }
    }

    static void buildGame() {
        // box returns its object, so sprite can wrap it; the 20 by 1 Ground centred on y = -4 has
        // its top at -3.5 and its ends at x = ±10.
        sprite(box(obj("Ground", 0, -4), 20, 1), "Ground", 20, 1);
        // A wall 1 wide centred at x = -10.5 has its inner face at -10, flush with the end of the
        // ground; the wall at 10.5 mirrors it.
        box(obj("Wall", -10.5f, 2), 1, 12);
        box(obj("Wall", 10.5f, 2), 1, 12);
        // Branches are solid 3 by 0.3 boxes tagged Branch, one low on the left and one higher on
        // the right.
        sprite(box(obj("Branch", -2, -1.6f, null, "Branch"), 3, .3f), "Branch", 3, .3f);
        sprite(box(obj("Branch", 2.5f, .3f, null, "Branch"), 3, .3f), "Branch", 3, .3f);

        // UI
        var score = text(obj("Score", -7, 5), "0");
        text(obj("Time", 7, 5), "00:00").gameObject.AddComponent<DisplayTimeScript>();
        // Five sprites, Stress0 to Stress4, are handed to Strasser; the bar starts showing
        // Stress0.
        var stressSprites = Enumerable.Range(0, 5).Select(i => blank("Stress" + i)).ToList();
        var hpBar = image(obj("HPbar", 0, 5), "Stress0");
        // Passing RectTransform to the constructor makes it the object's transform, which the cast
        // two lines below relies on.
        var hpFill = new GameObject("HPbarFill", typeof(RectTransform), typeof(Image));
        hpFill.GetComponent<Image>().sprite = blank("HPfill");
        hpFill.transform.position = new Vector3(0, 5);
        ((RectTransform)hpFill.transform).sizeDelta = new Vector2(200, 20);
        // The damage indicator is a 20 by 12 sprite at alpha 0 covering the play area.
        var damageIndicator = sprite(obj("DamageIndicator", 0, 0), "DamageIndicator", 20, 12, 0).gameObject;
        var indicator = damageIndicator.AddComponent<DamageIndicatorScript>();
        indicator.FadeinTransparency = .6f;
        indicator.FadeoutRate = .1f;
        indicator.FadeoutAmount = .1f;

        // Strasser: the ground rays start just below its collider.
        var strasserObject = obj("Strasser", 0, -2.7f, null, "Player");
        // Body 0.8 by 1.6 centred on y = -2.7 has its bottom at -3.5, the ground's top, so
        // Strasser starts standing on the ground.
        sprite(strasserObject, "Strasser", .8f, 1.6f);
        var body = strasserObject.AddComponent<Rigidbody2D>();
        // With the stub's gravity of -9.81, a scale of 4 pulls at about -39.24 per second squared.
        body.gravityScale = 4;
        body.drag = 4;
        // box returns the object, and its only collider so far is this 0.8 by 1.6 box, which
        // becomes the foot collider for the head trigger.
        var foot = box(strasserObject, .8f, 1.6f).GetComponent<Collider2D>();
        // Eight clips, each 1 second long; the first, the idle one, is the state the stub animator
        // always reports.
        strasserObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController {
            animationClips = new[] { "Strasser_Idle_v_0", "Strasser_Run", "Strasser_Jump", "Strasser_Scratch", "Strasser_Pants", "Strasser_Sheep", "Strasser_Cry", "Strasser_Burn" }
                .Select(n => new AnimationClip { name = n, length = 1 }).ToArray()
        };
        strasserObject.AddComponent<AudioSource>();
        var strasser = strasserObject.AddComponent<StrasserController>();
        strasser.MoveForce = 40;
        strasser.MaxGroundSpeed = 5;
        strasser.MaxAirSpeed = 4;
        strasser.JumpForce = 24;
        strasser.DoubleJumpFactor = .8f;
        strasser.GroundDetectorStart = -.05f;
        strasser.GroundDetectorDepth = .2f;
        strasser.AnimationSpeed = 1;
        strasser.IdleChangeChance = .2f;
        strasser.HPbarImage = hpBar.transform;
        strasser.HPbarFill = hpFill.transform;
        strasser.DamagePerHit = .25f;
        strasser.DamageCooldown = 1;
        strasser.StressSprites = stressSprites;
        strasser.IdleAnimationSwitches = new List<string> { "scratch", "pants", "sheep" };
        // Each chance list has as many entries as its switch list, and each sums to 1 (0.4 + 0.3 +
        // 0.3 and 0.5 + 0.5).
        strasser.IdleAnimationChances = new List<float> { .4f, .3f, .3f };
        strasser.DyingAnimationSwitches = new List<string> { "cry", "burn" };
        strasser.DyingAnimationChances = new List<float> { .5f, .5f };
        strasser.DamageIndicator = damageIndicator;
        // clips gives every clip a length of 1 second.
        strasser.JumpClips = clips("Jump1", "Jump2");
        strasser.HurtClips = clips("Hurt1", "Hurt2");
        strasser.HealClips = clips("Heal");
        strasser.BurningClips = clips("Burning");
        strasser.CryingClips = clips("Crying");
        strasser.IdlePantsClips = clips("Pants");
        strasser.IdleScratchClips = clips("Scratch");
        strasser.IdleSheepClips = clips("Sheep");
        strasser.ScoreClips = clips("Score1", "Score2");
        // Head is parented before it is placed, so its world y of -2 is 0.7 above Strasser's
        // centre; its 0.6 by 0.8 trigger spans -2.4 to -1.6, overlapping the body's top at -1.9.
        var head = obj("Head", 0, -2, strasserObject.transform).AddComponent<HeadTrigger>();
        box(head.gameObject, .6f, .8f, true);
        head.FootCollider = foot;

        // Falling items
        var items = obj("Items", 0, 7).AddComponent<ItemDropper>();
        box(items.gameObject, 8, 1, true);
        // Apple and Candy are 0.5 trigger prefabs tagged Item; each then gets a FallingItemScript.
        items.SpawnItems = new[] { "Apple", "Candy" }.Select(n => prefab(n, "Item", .5f)).ToList();
        items.SpawnItems.ForEach(i => i.AddComponent<FallingItemScript>());
        items.InitialDelay = 1;
        items.DropCooldown = 1.5f;
        items.DropVelocity = .05f;
        // The dropper gets the same list object as Strasser, not a copy.
        items.ScoreClips = strasser.ScoreClips;

        // Ghosts, spawned inside the box of Ghosts; extra lives at the spawn points.
        var ghosts = obj("Ghosts", 0, .5f).AddComponent<GhostSpawnScript>();
        box(ghosts.gameObject, 16, 7, true);
        // Three ghost prefabs sized 1, 2 and 0.5, all tagged DEATH; only the big one gets a death
        // sprite.
        ghosts.SpawnGhosts = new List<GameObject> { ghost("Ghost", 1) };
        ghosts.SpawnGhostsMaxi = new List<GameObject> { ghost("BigGhost", 2) };
        ghosts.SpawnGhostsMaxi[0].GetComponent<GhostController>().DeathSprite = blank("GhostDeath");
        ghosts.SpawnGhostsMini = new List<GameObject> { ghost("MiniGhost", .5f) };
        ghosts.InitialDelay = 2;
        ghosts.SpawnCooldown = 2;
        ghosts.CooldownPerLevelDecrease = 10;
        ghosts.LevelDuration = 20;
        ghosts.EachBossLevel = 3;
        // The extra life is a 0.6 trigger prefab tagged LIFE that starts fading after 5 and takes
        // 2 to fade.
        ghosts.ExtraLife = prefab("ExtraLife", "LIFE", .6f);
        var life = ghosts.ExtraLife.AddComponent<ExtraLifeFadeOut>();
        life.FadeDelay = 5;
        life.FadeTime = 2;
        // The two spawn points are children placed at (-6, -3) and (6, -3).
        ghosts.ExtraLifeSpawnPoints = obj("ExtraLifeSpawnPoints", 0, 0);
        obj("LifePoint", -6, -3, ghosts.ExtraLifeSpawnPoints.transform);
        obj("LifePoint", 6, -3, ghosts.ExtraLifeSpawnPoints.transform);
        ghosts.MoveChance = .2f;
        ghosts.MoveAmount = .02f;
        ghosts.SpeedLimit = .05f;
        ghosts.FadeTime = 1;
        ghosts.FadeCollThresh = .5f;
        ghosts.MaxVisibility = .8f;
        ghosts.ActiveTime = 6;
        ghosts.ExplodeTime = 1.5f;
        ghosts.SpawnClips = clips("GhostSpawn");
        ghosts.ExplodeClips = clips("Explode1", "Explode2");
        ghosts.SpawnClipChance = .5f;
        ghosts.StrasserRepelRadius = 1.5f;

        // Menu: the image of Again, its first, is the one that fades; it starts transparent.
        var menuObject = obj("Menu", 0, 1);
        var menu = menuObject.AddComponent<MenuScript>();
        strasser.MenuScript = menu;
        // The click handler is the menu's own AgainClicked, bound to this menu instance.
        menu.AgainButton = button(obj("Again", -1, 0, menuObject.transform), menu.AgainClicked);
        menu.AgainButton.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        menu.BestScoresTextfield = text(obj("BestScore", -2, 2, menuObject.transform), "");
        menu.BestTimeTextfield = text(obj("BestTime", 2, 2, menuObject.transform), "");
        // The chained assignment gives both best-score fields the same transparent white.
        menu.BestScoresTextfield.color = menu.BestTimeTextfield.color = new Color(1, 1, 1, 0);
        menu.InitialDelay = 1;
        menu.FadeInTime = 1;
        menu.MaxVisibility = .8f;
        // One button is stored in both ResetButton and ResetScoresButton.
        menu.ResetButton = menu.ResetScoresButton = button(obj("Reset", 1, 0, menuObject.transform), menu.ResetHighscores);
        // Normal and highlighted colours are transparent; the other ColorBlock fields keep their
        // defaults, and show prints a=0.00.
        menu.ResetButton.colors = new ColorBlock { normalColor = new Color(1, 1, 1, 0), highlightedColor = new Color(1, 1, 1, 0) };
        // Both menu buttons start non-interactable, so a "click" command does nothing to them
        // until something enables them.
        menu.AgainButton.interactable = menu.ResetButton.interactable = false;
        menu.ResetText = text(obj("ResetText", 1, 0, menu.ResetButton.transform), "Reset best scores");
        menu.ResetText.enabled = false;

        // Volume sliders: pointer over the panel fades knobs and backgrounds in.
        var volume = obj("Volume", 7, -5).AddComponent<HoverFade>();
        volume.SliderColor = Color.white;
        volume.FadeInTime = .3f;
        volume.FadeOutTime = .5f;
        volume.MinVisibility = .2f;
        volume.MaxVisibility = 1;
        // SoundSlider sits at (7, -5) and MusicSlider half a unit lower at (7, -5.5).
        var sound = slider("SoundSlider", 0, volume);
        var soundVolume = sound.gameObject.AddComponent<SoundVolume>();
        soundVolume.Strasser = strasser;
        soundVolume.Ghosts = ghosts.gameObject;
        // Sound volume is told about Strasser and the Ghosts object before it is subscribed to the
        // slider.
        sound.onValueChanged += soundVolume.SliderValueChanged;
        var music = slider("MusicSlider", -.5f, volume);
        music.onValueChanged += music.gameObject.AddComponent<MusicVolume>().SliderValueChanged;
        menu.SoundSlider = sound;
        menu.MusicSlider = music;
        // "enter Volume" and "exit Volume" in the input script reach FadeIn and FadeOut through
        // this component.
        var pointer = volume.gameObject.AddComponent<PointerEvents>();
        pointer.Enter = volume.FadeIn;
        pointer.Exit = volume.FadeOut;

        // Music: the fader comes before GameMusic, whose Awake starts the first fade.
        var musicObject = obj("Music", -7, -5);
        musicObject.AddComponent<AudioSource>();
        musicObject.AddComponent<Button>();
        musicObject.AddComponent<MusicDisplayFader>().FadeInTime = .3f;
        musicObject.GetComponent<MusicDisplayFader>().FadeOutTime = 2;
        var gameMusic = musicObject.AddComponent<GameMusic>();
        // Three tracks of 30, 25 and 20 seconds.
        gameMusic.Tracks = new List<AudioClip> { clip("Bensound - Creepy", 30), clip("Night Walk", 25), clip("Graveyard", 20) };
        gameMusic.TextFadeTime = 3;
        // An empty track-name text, a child of the Music object.
        text(obj("TrackName", -7, -5, musicObject.transform), "");
    }

    /// <summary>
    /// The parent is set before the position, so x and y are world coordinates and the stored local
    /// position is the offset from the parent.
    /// </summary>
    static GameObject obj(string name, float x, float y, Transform parent = null, string tag = "Untagged") {
        var gameObject = new GameObject(name);
        gameObject.tag = tag;
        gameObject.transform.parent = parent;
        gameObject.transform.position = new Vector3(x, y);
        return gameObject;
    }

    /// <summary>
    /// A sprite that carries only its name, which show prints.
    /// </summary>
    static Sprite blank(string name) => new Sprite { name = name };

    static AudioClip clip(string name, float length) => new AudioClip { name = name, length = length };

    static List<AudioClip> clips(params string[] names) => names.Select(n => clip(n, 1)).ToList();

    /// <summary>
    /// Width and height set the renderer size that its bounds use; alpha defaults to fully opaque.
    /// </summary>
    static SpriteRenderer sprite(GameObject gameObject, string name, float width, float height, float alpha = 1) {
        var renderer = gameObject.AddComponent<SpriteRenderer>();
        renderer.sprite = blank(name);
        renderer.size = new Vector2(width, height);
        renderer.color = new Color(1, 1, 1, alpha);
        return renderer;
    }

    /// <summary>
    /// Returns the object rather than the collider, so calls can be chained.
    /// </summary>
    static GameObject box(GameObject gameObject, float width, float height, bool trigger = false) {
        var collider = gameObject.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        return gameObject;
    }

    static Text text(GameObject gameObject, string content) {
        var text = gameObject.AddComponent<Text>();
        text.text = content;
        return text;
    }

    static Image image(GameObject gameObject, string sprite) {
        var image = gameObject.AddComponent<Image>();
        image.sprite = blank(sprite);
        return image;
    }

    static Button button(GameObject gameObject, Action onClick) {
        gameObject.AddComponent<Image>();
        var button = gameObject.AddComponent<Button>();
        button.onClick += onClick;
        return button;
    }

    /// <summary>
    /// Each slider starts at 1 and adds a knob, a background and an icon to the panel's arrays,
    /// starting from empty arrays when null; the sound slider is built first, so index 0 of each
    /// array is its part and index 1 the music slider's.
    /// </summary>
    static Slider slider(string name, float y, HoverFade panel) {
        var slider = obj(name, 7, -5 + y, panel.transform).AddComponent<Slider>();
        slider.value = 1;
        // Parts are named after the slider, e.g. SoundSliderKnob, and sit at the slider's own
        // position as its children.
        Image part(string kind) => image(obj(name + kind, 7, -5 + y, slider.transform), kind);
        panel.Knobs = (panel.Knobs ?? new Image[0]).Append(part("Knob")).ToArray();
        panel.Backgrounds = (panel.Backgrounds ?? new Image[0]).Append(part("Background")).ToArray();
        panel.Icons = (panel.Icons ?? new Image[0]).Append(part("Icon")).ToArray();
        return slider;
    }

    // A prefab: a trigger box with a sprite, kept out of the scene for Instantiate.
    static GameObject prefab(string name, string tag, float size) {
        // A trigger box and a sprite of the same square size, placed at the origin before
        // PlayerLoop.Prefab takes it.
        var gameObject = sprite(box(obj(name, 0, 0, null, tag), size, size, true), name, size, size).gameObject;
        PlayerLoop.Prefab(gameObject);
        return gameObject;
    }

    static GameObject ghost(string name, float size) {
        var ghost = prefab(name, "DEATH", size);
        ghost.AddComponent<GhostController>();
        return ghost;
    }
}

// Stands in for the scene's event trigger on the volume panel: pointer enter and exit call the
// methods wired to them.
public class PointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Both actions must be assigned before a pointer event arrives; the volume panel sets them
    /// right after adding this component.
    /// </summary>
    public Action Enter, Exit;

    public void OnPointerEnter(PointerEventData eventData) => Enter();
    public void OnPointerExit(PointerEventData eventData) => Exit();
}
