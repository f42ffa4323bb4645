// The start: it does the host's part that the Unity editor and engine do. It builds the four scenes
// from src/'s classes as the editor's scenes would, plays a frame for each typed line and prints
// what the screen and speakers would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Game stands in for the editor and the player. It keeps the live scene's clickable buttons, its
/// sliders and its watched labels. Each scene builder registered through Scene clears all three
/// before it builds, so Type only answers to the controls of the scene that was built last.
/// </summary>
public static class Game
{
    /// <summary>
    /// Several entries can share a name, such as Back on the level, settings and credits panels.
    /// Type clicks the first entry whose panel is active in the hierarchy, so only the Back of the
    /// visible panel answers.
    /// </summary>
    static readonly List<(string name, GameObject on, Action click)> buttons = new List<(string, GameObject, Action)>();
    static readonly Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
    static readonly Dictionary<string, Func<string>> watch = new Dictionary<string, Func<string>>();
    /// <summary>
    /// Holds each watched label's value as Type last reported it. A label is printed again only
    /// when it is new or its value has changed since then.
    /// </summary>
    static Dictionary<string, string> seen = new Dictionary<string, string>();

    // Assets, made once like the project's files.
    static AudioMixer musicMixer, sfxMixer;
    static AudioMixerGroup sfxGroup;

    /// <summary>
    /// Reads lines until the game calls Application.Quit or the input ends, and prints what each
    /// line changed.
    /// </summary>
    static void Main()
    {
        Console.Write(Start());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Console.Write(Type(line));
    }

    /// <summary>
    /// Reset clears the registered scenes, so all four are registered afresh on each call. Type("")
    /// then plays a frame, and the end of a frame is where Engine loads the scene that was asked
    /// for.
    /// </summary>
    public static string Start()
    {
        Engine.Reset();
        musicMixer = new AudioMixer { name = "musicMixer" };
        sfxMixer = new AudioMixer { name = "sfxMixer" };
        sfxGroup = new AudioMixerGroup { name = "SFX" };
        Scene("Start", BuildStart);
        // The two levels differ only in tempo, chart and song length. The songs are silent clips
        // of 6 and 7 seconds here.
        Scene("Level 1_Normal", () => BuildLevel(120f, "LRLRLLRR", 6f));
        Scene("Level 1_Hard", () => BuildLevel(180f, "LRLRLLRRLRRLLRLR", 7f));
        Scene("EndScene", BuildEnd);
        SceneManager.LoadScene("Start");
        return Type("");
    }

    /// <summary>
    /// One typed line: buttons and sliders first, then a frame with the keys named, or the seconds
    /// named; returns what changed.
    /// </summary>
    public static string Type(string line)
    {
        var said = new List<string>();
        var keys = new List<KeyCode>();
        double wait = 0;
        // Each word is tried in this order: an active button, a slider followed by a number, a
        // number of seconds, then a KeyCode name. For example, "MusicVolume -20 Space 0.5" sets
        // the slider to -20, presses Space for one frame, then plays 0.5 s.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];
            var button = buttons.FirstOrDefault(b => b.name == word && b.on.activeInHierarchy);
            // When no button matches, FirstOrDefault gives a default tuple whose click is null.
            if (button.click != null) button.click();
            else if (sliders.TryGetValue(word, out Slider slider) && slider.gameObject.activeInHierarchy
                && i + 1 < words.Length && float.TryParse(words[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                slider.value = value;
            else if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds)) wait += seconds;
            else if (Enum.TryParse(word, out KeyCode key)) keys.Add(key);
            else said.Add("nothing called " + word + " here");
        }
        // The keys are down for one frame only. A line of bare seconds plays no key frame, while
        // an empty line still plays a single frame so that pending work can run.
        if (keys.Count > 0 || wait == 0) Engine.Frame(keys.ToArray());
        // Seconds become frames of deltaTime, which is 1/64 s, so 0.5 gives 32 frames. The loop
        // stops early once the game has quit.
        for (int n = (int)Math.Round(wait / Time.deltaTime); n > 0 && !Engine.quit; n--) Engine.Frame();
        // Engine logs "scene <name>" when it loads a scene during a frame.
        if (Engine.log.Any(s => s.StartsWith("scene ")))
        {
            // A new scene's Start runs in its first frame, before the player sees it all anew.
            Engine.Frame();
            // Clearing seen makes every watched value of the new scene print once, even when it
            // matches a label with the same name from the old scene.
            seen.Clear();
        }
        said.AddRange(Engine.log);
        Engine.log.Clear();
        // Every watch is evaluated now; a hidden object reads as "hidden", not as its value.
        var now = watch.ToDictionary(w => w.Key, w => w.Value());
        said.AddRange(now.Where(w => !seen.TryGetValue(w.Key, out string old) || old != w.Value).Select(w => w.Key + ": " + w.Value));
        seen = now;
        return string.Concat(said.Select(s => "  " + s + "\n"));
    }

    /// <summary>
    /// What the player sees of a watched thing: a panel shown or hidden, a text, a position.
    /// </summary>
    public static string Screen(string label) => watch[label]();

    /// <summary>
    /// Wraps a builder so that loading a scene first drops the controls and watches of the old one.
    /// </summary>
    static void Scene(string name, Action build) => Engine.scenes[name] = () =>
    {
        buttons.Clear();
        sliders.Clear();
        watch.Clear();
        build();
    };

    static void BuildStart()
    {
        // The AudioManager gets eleven named sounds, each one a silent clip 0.5 s long, routed to
        // the SFX group.
        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.sfxMixer = sfxGroup;
        audio.sounds = new[] { "Hit1", "Hit2", "Hit3", "Hit4", "Hit5", "Countdown", "MenuPause", "Miss", "MenuClick1", "MenuClick2", "MenuClick3" }
            .Select(n => new Sound { name = n, clip = Clip(n, 0.5f), volume = 1f, pitch = 1f }).ToArray();

        var canvas = new GameObject("Canvas");
        var menu = canvas.AddComponent<Main_Menu>();
        Music(canvas, "MenuMusic");
        var main = Panel("Menu", canvas);
        var levels = Panel("LevelSelect", canvas);
        var settings = Panel("Settings", canvas);
        settings.SetActive(false);
        var credits = Panel("Credits", canvas);
        var background2 = Panel("Background2", canvas);

        var creditsText = new GameObject("CreditsText");
        var rect = creditsText.AddComponent<RectTransform>();
        rect.parent = credits.transform;
        creditsText.AddComponent<TextMeshProUGUI>().text = "Credits";
        // creditsText is a private serialized field of AutoScroll, so it is set through
        // reflection.
        Set(creditsText.AddComponent<AutoScroll>(), "creditsText", creditsText.GetComponent<TextMeshProUGUI>());
        // Watches the scrolling credits by their local y, rounded to whole units.
        Watch("CreditsText", creditsText, () => "y " + rect.localPosition.y.ToString("0", CultureInfo.InvariantCulture));

        Set(menu, "levelSelect", levels);
        Set(menu, "menuSelect", main);
        Set(menu, "creditsSelect", credits);
        Set(menu, "settingsSelect", settings);
        Set(menu, "background2", background2);
        menu.musicMixer = musicMixer;
        menu.sfxMixer = sfxMixer;
        // Both volume sliders run from -80 to 0, and moving one calls the matching Main_Menu
        // setter.
        menu.musicSlider = Volume("MusicVolume", settings, menu.SetMusicVolume);
        menu.sfxSlider = Volume("SFXVolume", settings, menu.SetSFXVolume);
        menu.blackFade = Fade<MenuFade>(canvas);

        buttons.Add(("PlayGame", main, menu.PlayGame));
        buttons.Add(("Settings", main, menu.Settings));
        buttons.Add(("Credits", main, menu.Credits));
        buttons.Add(("Quit", main, menu.Quit));
        buttons.Add(("PlayNormal", levels, menu.PlayNormal));
        buttons.Add(("PlayHard", levels, menu.PlayHard));
        foreach (var panel in new[] { levels, settings, credits }) buttons.Add(("Back", panel, menu.Back));
    }

    /// <summary>
    /// The notes of the chart stand a beat apart, L in the left lane and R in the right.
    /// </summary>
    static void BuildLevel(float bpm, string chart, float songLength)
    {
        // No script order is set, so the chart's BeatScroller may start before GameManager does.
        var notes = Make("Notes", null, 0f, -1.5f);
        // Notes is the parent of every note, so scrolling it moves the whole chart at once.
        notes.AddComponent<BeatScroller>().beatTempo = bpm;
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        var canvas = new GameObject("Canvas");
        manager.scoreText = Words<TextMeshProUGUI>("Score", canvas, t => t.text);
        manager.streakText = Words<TextMeshProUGUI>("Streak", canvas, t => t.text);
        var countdownPanel = Panel("CountdownPanel", canvas);
        countdownPanel.AddComponent<Image>();
        manager.countDownDisplay = Words<Text>("Countdown", countdownPanel, t => t.text);
        manager.instructions = Panel("Instructions", canvas);
        manager.pauseMenuUI = Panel("PauseMenu", canvas);
        manager.pauseMenuUI.SetActive(false);
        buttons.Add(("Resume", manager.pauseMenuUI, manager.Resume));
        buttons.Add(("Restart", manager.pauseMenuUI, manager.Restart));
        buttons.Add(("Menu", manager.pauseMenuUI, manager.Menu));
        Set(manager, "blackFade", Fade<BlackFade>(canvas));

        var song = new GameObject("Song");
        manager.levelSong = song.AddComponent<AudioSource>();
        manager.levelSong.clip = Clip("Level1Song", songLength);
        var conductor = song.AddComponent<Conductor>();
        conductor.songBpm = bpm;
        conductor.musicSource = manager.levelSong;

        var platforms = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The three platforms sit at y = -2, 0 and 2, each 4 wide; the player starts at -1.5,
            // on the level of the note lane.
            platforms[i] = Make("Platform" + i, null, 0f, -2f + 2f * i);
            platforms[i].transform.localScale = new Vector3(4f, 0.5f, 1f);
        }
        var player = Make("Player", null, 0f, -1.5f);
        Set(manager, "playerAnimator", player.AddComponent<Animator>());
        var controller = player.AddComponent<PlayerController>();
        controller.teleportUp = KeyCode.UpArrow;
        controller.teleportDown = KeyCode.DownArrow;
        controller.platforms = platforms;
        Watch("Player", player, () => "y " + player.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture));

        // The hitbox's collider covers GetInput's reach of 0.875.
        var hitbox = Make("Hitbox", player, 0f, 0f);
        hitbox.AddComponent<HitboxObject>();
        hitbox.AddComponent<GetInput>();
        // A note touches the hitbox while their centres are less than (1.75 + 0.25) / 2 = 1 apart
        // in x and (1 + 0.25) / 2 = 0.625 apart in y.
        hitbox.AddComponent<Collider2D>().size = new Vector2(1.75f, 1f);
        Set(manager, "hitboxTransform", hitbox.transform);
        Set(manager, "missEffect", Effect("MissEffect"));
        // The two walls are thin upright colliders, at x -1.5 and -3. The tag doubles as the
        // object's name.
        Wall("redbar", -1.5f);
        Wall("deletewall", -3f);

        var good = Effect("GoodEffect");
        var perfect = Effect("PerfectEffect");
        for (int i = 0; i < chart.Length; i++)
        {
            // Note i starts 4 + 2i along the Notes parent, one beat apart; the eighth note of the
            // Normal chart starts at x = 18. An R in the chart marks kindOfNote true.
            var note = Make(chart[i] == 'R' ? "RightNote" : "LeftNote", notes, 4f + 2f * i, 0f);
            note.tag = "note";
            note.AddComponent<Collider2D>().size = new Vector2(0.25f, 0.25f);
            var noteObject = note.AddComponent<NoteObject>();
            noteObject.kindOfNote = chart[i] == 'R';
            noteObject.goodEffect = good;
            noteObject.perfectEffect = perfect;
        }

        var background = Make("Background", null, 0f, 0f);
        var sprite = background.AddComponent<SpriteRenderer>();
        sprite.material = new Material { name = "Still" };
        background.AddComponent<ScrollManager>().scrolling = new Material { name = "Scrolling" };
        // The watch reads sharedMaterial, because reading material would make and count a new
        // copy.
        Watch("Background", background, () => sprite.sharedMaterial.name);
    }

    static void BuildEnd()
    {
        var canvas = new GameObject("Canvas");
        var display = canvas.AddComponent<ScoreDisplay>();
        display.scoreLevelMusic = Music(canvas, "ResultsMusic");
        display.scoreText = Words<TextMeshProUGUI>("Score", canvas, t => t.text);
        display.letterGrade = Words<TextMeshProUGUI>("Grade", canvas, t => t.text);
        // The grade's Zoom clip lasts 0.5 s and has no end event.
        display.letterGradeAnim = display.letterGrade.gameObject.AddComponent<Animator>();
        display.letterGradeAnim.AddClip("Zoom", 0.5f);
        display.streakText = Words<TextMeshProUGUI>("Streak", canvas, t => t.text);
        // Double line breaks in the notes-hit text are shown as commas, so the label fits on one
        // output line.
        display.notesHitText = Words<TextMeshProUGUI>("NotesHit", canvas, t => t.text?.Replace("\n\n", ", "));
        display.buttons = Panel("Buttons", canvas);
        buttons.Add(("Retry", display.buttons, display.Retry));
        buttons.Add(("Quit", display.buttons, display.Quit));
        display.blackFade = Fade<EndFade>(canvas);
    }

    static GameObject Make(string name, GameObject parent, float x, float y)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root of the scene.
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static void Watch(string label, GameObject go, Func<string> value) =>
        watch[label] = () => go.activeInHierarchy ? value() ?? "" : "hidden";

    static GameObject Panel(string name, GameObject parent)
    {
        var go = Make(name, parent, 0f, 0f);
        Watch(name, go, () => "shown");
        return go;
    }

    static T Words<T>(string name, GameObject parent, Func<T, string> text) where T : Component, new()
    {
        var words = Make(name, parent, 0f, 0f).AddComponent<T>();
        Watch(name, words.gameObject, () => text(words));
        return words;
    }

    static Slider Volume(string name, GameObject parent, Action<float> moved)
    {
        var slider = Make(name, parent, 0f, 0f).AddComponent<Slider>();
        slider.minValue = -80f;
        slider.maxValue = 0f;
        // onValueChanged is a plain Action here, so the menu's setter receives the new value
        // directly.
        slider.onValueChanged = moved;
        sliders[name] = slider;
        Watch(name, slider.gameObject, () => slider.value.ToString(CultureInfo.InvariantCulture));
        return slider;
    }

    // Music that plays from the start, on the object whose script fades it.
    static AudioSource Music(GameObject on, string name)
    {
        var music = on.AddComponent<AudioSource>();
        // The music clip is 120 s long, far longer than any level is likely to be played here.
        music.clip = Clip(name, 120f);
        music.playOnAwake = true;
        // Every music source uses the same label "Music volume", so a scene's later Music call
        // replaces the earlier watch.
        Watch("Music volume", on, () => music.volume.ToString("0.00", CultureInfo.InvariantCulture));
        return music;
    }

    // A blank placeholder: a name and a length, no sound.
    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    // The fade's "FadeOut" clip ends by calling OnFadeComplete on the fade's own script.
    static Animator Fade<T>(GameObject canvas) where T : Component, new()
    {
        var fade = Make("Fade", canvas, 0f, 0f);
        fade.AddComponent<T>();
        var animator = fade.AddComponent<Animator>();
        // The fade clip runs 1 s and then sends OnFadeComplete to every script on the Fade object.
        animator.AddClip("FadeOut", 1f, "OnFadeComplete");
        return animator;
    }

    static GameObject Effect(string name)
    {
        // The effect is a prefab: it is not in Engine's list of objects, so only its clones take
        // part in frames.
        var effect = Engine.Prefab(name);
        effect.AddComponent<EffectObject>();
        return effect;
    }

    static void Wall(string tag, float x)
    {
        var wall = Make(tag, null, x, 0f);
        wall.tag = tag;
        wall.AddComponent<Collider2D>().size = new Vector2(0.1f, 10f);
    }

    // The editor's inspector sets serialized private fields.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
