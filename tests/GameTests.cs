/*
 * Drives the whole game through Game.Type and reads what it shows through Game.Screen, one xUnit
 * test per behaviour. Game.Type takes a button name, a key name or a number, which the timing
 * checks treat as seconds of play, and returns the lines the engine said during that input. The
 * helpers chain those inputs: StartLevel reaches a running song, Hit waits for the front note and
 * presses its lane, and WaitFor steps time until a scene is active. All state lives in static
 * engine and Score fields, so the constructor resets them before every test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static state: one test at a time, each from a fresh engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. It zeroes the
    /// scores and saved slider positions before Game.Start, so nothing from an earlier test is
    /// still set when the engine starts.
    /// </summary>
    public GameTests()
    {
        Score.SetZero();
        Score.lastPosOfMusicVol = Score.lastPosOfSFXVol = 0;
        Game.Start();
    }

    /// <summary>
    /// Feeds each line to Game.Type in order and joins what was said. For example, Play("Credits",
    /// "Escape") returns the Credits output followed by the Escape output.
    /// </summary>
    static string Play(params string[] lines) => string.Concat(lines.Select(Game.Type));

    /// <summary>
    /// The 1.1 s covers the menu fade before the level scene loads. The 1.6 s covers the countdown,
    /// whose four steps of 0.38 s make 1.52 s before the song starts, so notes are already moving
    /// when this returns.
    /// </summary>
    static string StartLevel(string button = "PlayNormal") => Play("PlayGame", button, "1.1", "Space", "1.6");

    /// <summary>
    /// Plays frames until the front note is within window of the hitbox, then presses its lane.
    /// </summary>
    static string Hit(float window, string left = "LeftArrow", string right = "RightArrow")
    {
        // The front note is the one with the smallest x across both lanes. Entries that compare
        // equal to null are skipped, and First throws if no note is left.
        float hitbox = Object.FindObjectOfType<HitboxObject>().transform.position.x;
        NoteObject front = NoteContainer.leftNoteList.Concat(NoteContainer.rightNoteList)
            .Where(n => n != null).OrderBy(n => n.transform.position.x).First();
        string said = "";
        // Each pass plays one empty frame until the note is within window of the hitbox. The loop
        // is capped at 500 frames so a note that never arrives cannot hang the test. A note
        // already past the hitbox gives a negative distance, so it is pressed at once.
        for (int i = 0; i < 500 && front.transform.position.x - hitbox > window; i++) said += Game.Type("");
        // A note with kindOfNote true belongs to the right lane and gets the right key; otherwise
        // it gets the left key.
        return said + Game.Type(front.kindOfNote ? right : left);
    }

    static string WaitFor(string scene)
    {
        string said = "";
        // Steps 0.1 s at a time, for at most 300 steps or 30 s. The assert after the loop turns a
        // timeout into a test failure.
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != scene; i++) said += Game.Type("0.1");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        return said;
    }

    /// <summary>
    /// Screen values read like "y -1848", so the first two characters are dropped. The number is
    /// parsed with the invariant culture so the decimal point is read the same way on any machine.
    /// </summary>
    static float Y(string label) => float.Parse(Game.Screen(label).Substring(2), System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void PlayGameShowsTheLevelSelectAndBackOrEscapeReturns()
    {
        // The click sound is one of three variants, so any of them passes.
        Assert.Matches("sound MenuClick[123]", Game.Type("PlayGame"));
        Assert.Equal("shown", Game.Screen("LevelSelect"));
        Assert.Equal("shown", Game.Screen("Background2"));
        Assert.Equal("hidden", Game.Screen("Menu"));

        Assert.Matches("sound MenuClick[123]", Game.Type("Back"));
        Assert.Equal("shown", Game.Screen("Menu"));
        Assert.Equal("hidden", Game.Screen("LevelSelect"));
        Assert.Equal("hidden", Game.Screen("Background2"));

        // Escape closes the open Credits panel.
        Play("Credits", "Escape");
        Assert.Equal("hidden", Game.Screen("Credits"));
        // With no sub-panel open, Escape does nothing.
        Assert.DoesNotContain("MenuClick", Game.Type("Escape"));
    }

    [Fact]
    public void SlidersSetTheMixersAndKeepTheirPlaceAcrossScenes()
    {
        Game.Type("Settings");
        Assert.Equal("shown", Game.Screen("Settings"));
        Assert.Contains("musicMixer volume -20", Game.Type("MusicVolume -20"));
        Assert.Contains("sfxMixer sfxVolume -30", Game.Type("SFXVolume -30"));

        Play("Back");
        StartLevel();
        // Leaves the level through the pause menu and returns to the Start scene, where the
        // sliders are built again.
        Play("Escape", "Menu", "1.1", "Settings");
        Assert.Equal("-20", Game.Screen("MusicVolume"));
        Assert.Equal("-30", Game.Screen("SFXVolume"));
    }

    [Fact]
    public void CreditsScrollUpLoopAndStartFromTheBottomEachTime()
    {
        Play("Credits", "1");
        // The text starts near -1948 and climbs about 100 units a second, so after 1 s it sits
        // near -1848. After 38 more seconds it has looped back near the bottom.
        Assert.InRange(Y("CreditsText"), -1850f, -1846f);
        Game.Type("38");
        Assert.InRange(Y("CreditsText"), -1950f, -1900f);

        Play("Back", "Credits");
        // Reopening shows the start position again, with no time played.
        Assert.InRange(Y("CreditsText"), -1950f, -1946f);
    }

    [Fact]
    public void PlayNormalFadesTheMenuMusicThenLoadsTheLevel()
    {
        AudioSource music = Object.FindObjectOfType<Main_Menu>().GetComponent<AudioSource>();
        Game.Type("PlayGame");
        Assert.Contains("Fade FadeOut", Game.Type("PlayNormal"));
        Game.Type("0.5");
        // After half a second of the fade, the menu music is at 0.48.
        Assert.Equal("0.48", Game.Screen("Music volume"));

        // By 1.1 s in total the fade has ended, the level scene has loaded and the music is
        // silent.
        Assert.Contains("scene Level 1_Normal", Game.Type("0.6"));
        Assert.Equal(0f, music.volume);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Assert.Contains("quit", Game.Type("Quit"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void AnyKeyCountsDownThenTheSongPlaysAndNotesScroll()
    {
        Play("PlayGame", "PlayNormal", "1.1");
        Transform notes = Object.FindObjectOfType<BeatScroller>().transform;
        Assert.Contains("sound Countdown", Game.Type("Space"));
        Assert.Equal("hidden", Game.Screen("Instructions"));
        Assert.Equal("3", Game.Screen("Countdown"));
        // The countdown steps every 0.38 s: 3, 2, 1, GO!, and then the song starts.
        Game.Type("0.38");
        Assert.Equal("2", Game.Screen("Countdown"));
        Game.Type("0.38");
        Assert.Equal("1", Game.Screen("Countdown"));
        Game.Type("0.38");
        Assert.Equal("GO!", Game.Screen("Countdown"));
        float x = notes.position.x;

        Assert.Contains("sound Level1Song", Game.Type("0.38"));
        Assert.Equal("hidden", Game.Screen("Countdown"));
        // Notes stay still until the song starts.
        Assert.Equal(x, notes.position.x);
        Game.Type("0.5");
        // 120 BPM is a beat each 0.5 s, at 2 units a beat.
        Assert.Equal(x - 2f, notes.position.x, 3);
        Assert.Equal("Scrolling", Game.Screen("Background"));
        // The background holds the material itself: no copy is made, frame after frame.
        Assert.Equal(0, Engine.materialCopies);
    }

    [Fact]
    public void LaneKeysHitPerfectWithin022OfTheHitboxElseGood()
    {
        StartLevel();
        // A window of 0.1 falls inside the 0.22 Perfect range.
        string said = Hit(0.1f);
        Assert.Contains("PerfectEffect shown", said);
        Assert.Matches("sound Hit[1-5]", said);
        // Normal has eight notes, and 125000 is one eighth of the 1,000,000 that an all-Perfect
        // run scores.
        Assert.Equal("Score: 125000", Game.Screen("Score"));
        Assert.Equal("Streak: x1", Game.Screen("Streak"));

        // A and D act as the lane keys too. A window of 0.5 falls outside the Perfect range.
        Assert.Contains("GoodEffect shown", Hit(0.5f, "A", "D"));
        // A Good is worth half of a Perfect.
        Assert.Equal("Score: 187500", Game.Screen("Score"));
        Assert.Equal("Streak: x2", Game.Screen("Streak"));
        Assert.Equal((1, 1), (Score.amountOfPerfectNotesHit, Score.amountOfGoodNotesHit));
        Assert.Contains("GoodEffect gone", Game.Type("0.6"));
    }

    [Fact]
    public void AnEmptyPressOrANotePastTheRedBarIsAMiss()
    {
        StartLevel();
        Hit(0.1f);
        // The note was just hit, so this press finds no note in reach.
        string said = Game.Type("A");
        Assert.Equal("Streak: x0", Game.Screen("Streak"));
        Assert.Contains("MissEffect shown", said);
        Assert.Contains("sound Miss", said);
        // An empty press breaks the streak but does not count as a miss.
        Assert.Equal(0, Score.amountOfMisses);

        // After one more second the next note has passed the red bar, and that counts as the miss.
        Game.Type("1");
        Assert.Equal(1, Score.amountOfMisses);
    }

    [Fact]
    public void UpAndDownMoveAmongThreePlatformsNeverPastTheEnds()
    {
        StartLevel();
        // The player starts on the lowest of the platforms at y -1.5, -0.5 and 2.5, which are 2
        // apart. One step up reaches 0.5.
        Game.Type("UpArrow");
        Assert.Equal("y 0.5", Game.Screen("Player"));
        // Two steps up from 0.5 stop at the top platform, 2.5.
        Play("W", "UpArrow");
        Assert.Equal("y 2.5", Game.Screen("Player"));
        Game.Type("DownArrow");
        Assert.Equal("y 0.5", Game.Screen("Player"));
        // Two steps down from 0.5 stop at the bottom platform, -1.5.
        Play("S", "S");
        Assert.Equal("y -1.5", Game.Screen("Player"));
    }

    [Fact]
    public void EscapePausesResumeGoesOnRestartReloadsAndMenuLeaves()
    {
        StartLevel();
        Hit(0.1f);
        Transform notes = Object.FindObjectOfType<BeatScroller>().transform;
        string said = Game.Type("Escape");
        Assert.Equal("shown", Game.Screen("PauseMenu"));
        Assert.Contains("sound MenuPause", said);
        Assert.Contains("paused Level1Song", said);
        float x = notes.position.x;
        // While paused, a full second of frames leaves the notes where they were.
        Game.Type("1");
        Assert.Equal(x, notes.position.x);

        // Resuming runs the countdown again, so 1.6 s is played before the notes are checked.
        said = Play("Resume", "1.6");
        Assert.Equal("hidden", Game.Screen("PauseMenu"));
        Assert.Contains("sound Countdown", said);
        Assert.Contains("unpaused Level1Song", said);
        Assert.True(notes.position.x < x);

        Game.Type("Escape");
        Assert.Contains("scene Level 1_Normal", Game.Type("Restart"));
        Assert.Equal(0, Score.amountOfPerfectNotesHit);
        Assert.Equal("Score: 0", Game.Screen("Score"));
        // The lane lists hold the new scene's notes alone.
        Assert.Equal(8, NoteContainer.leftNoteList.Count + NoteContainer.rightNoteList.Count);

        Play("Space", "1.6", "Escape");
        // Leaving for the menu empties both lane lists.
        Assert.Contains("scene Start", Play("Menu", "1.1"));
        Assert.Empty(NoteContainer.leftNoteList);
        Assert.Empty(NoteContainer.rightNoteList);
    }

    [Fact]
    public void ClearingTheSongRecordsTheScoreAndFadesToTheResults()
    {
        StartLevel("PlayHard");
        // Hard has 16 notes, and each is hit Perfect.
        for (int i = 0; i < 16; i++) Hit(0.1f);
        Assert.Contains("Fade FadeOut", WaitFor("EndScene"));
        // All Perfect is 1,000,000, and the streak still running at the end counts.
        Assert.Equal(1000000, Score.finalScore);
        Assert.Equal(16, Score.longestStreak);
        Assert.Equal("Level 1_Hard", Score.lastLevel);
    }

    [Fact]
    public void ResultsCountUpGradeAndShowTheButtons()
    {
        StartLevel();
        // Four Perfects and one Good score 4 × 125000 + 62500 = 562500. The three notes left over
        // are missed.
        for (int i = 0; i < 4; i++) Hit(0.1f);
        Hit(0.5f);
        WaitFor("EndScene");
        Assert.Equal("hidden", Game.Screen("Buttons"));
        Game.Type("2");
        // After 2 s the score is still counting up toward 562500.
        Assert.InRange(int.Parse(Game.Screen("Score")), 1, 562499);

        Game.Type("6");
        Assert.Equal("562500", Game.Screen("Score"));
        // 562500 is at least the 400000 needed for D but below the 650000 needed for C.
        Assert.Equal("D", Game.Screen("Grade"));
        // The streak broken by the misses at the end is the longest.
        Assert.Equal("Streak: x5", Game.Screen("Streak"));
        // Four Perfects, one Good and three Misses account for all eight notes.
        Assert.Equal("Perfects: x4, Goods:    x1, Misses:   x3", Game.Screen("NotesHit"));
        Assert.Equal("shown", Game.Screen("Buttons"));
    }

    [Theory]
    [InlineData(950000, "S")]
    [InlineData(949999, "AAA")]
    [InlineData(900000, "AA")]
    [InlineData(850000, "A")]
    [InlineData(750000, "B")]
    [InlineData(650000, "C")]
    [InlineData(400000, "D")]
    [InlineData(399999, "F")]
    public void TheGradeFollowsTheScoreThresholds(int score, string grade)
    {
        Score.finalScore = score;
        // LoadScene only queues the scene, which is built at the end of a frame. The 7 s of play
        // then builds EndScene and lets the count-up run.
        SceneManager.LoadScene("EndScene");
        Game.Type("7");
        Assert.Equal(grade, Game.Screen("Grade"));
    }

    [Fact]
    public void RetryReplaysTheLevelAndQuitGoesToStart()
    {
        StartLevel();
        WaitFor("EndScene");
        // Three seconds pass before Retry is pressed.
        Game.Type("3");
        AudioSource music = Object.FindObjectOfType<ScoreDisplay>().scoreLevelMusic;
        Assert.Contains("Fade FadeOut", Game.Type("Retry"));
        Assert.Contains("scene Level 1_Normal", Game.Type("1.1"));
        Assert.Equal(0f, music.volume);

        Play("Space", "1.6");
        WaitFor("EndScene");
        Play("3", "Quit");
        Assert.Contains("scene Start", Game.Type("1.1"));
    }

    [Fact]
    public void OneAudioManagerPlaysEachSoundOnTheSfxGroup()
    {
        AudioManager first = AudioManager.audiomanager;
        // Each sound has its own source, and every source is routed to the SFX mixer group.
        Assert.All(first.sounds, s => Assert.Equal("SFX", s.source.outputAudioMixerGroup.name));
        Assert.Equal(first.sounds.Length, first.sounds.Select(s => s.source).Distinct().Count());
        first.Play("Miss");
        // The index is zero-based: 2 plays Hit3. Both sounds show up in the output of the next
        // frame.
        first.Play(2);
        Assert.Contains("sound Miss\n  sound Hit3", Game.Type(""));

        StartLevel();
        Play("Escape", "Menu");
        // The Start scene's own copy destroys itself.
        Assert.Contains("AudioManager gone", Game.Type("1.1"));
        Assert.Same(first, AudioManager.audiomanager);
        Assert.True(first != null);
    }

    [Fact]
    public void TheClosestNoteWithinReachIsFound()
    {
        Play("PlayGame", "PlayNormal", "1.1");
        var left = NoteContainer.leftNoteList;
        // The left notes stand at x 4, 8, 12 and 14, at y -1.5; the closest goes second in the list.
        (left[0], left[1]) = (left[1], left[0]);
        Assert.Equal(4f, NoteContainer.FindClosestLeftNote(new Vector3(0f, -1.5f), 100f).transform.position.x);
        // From x 3.2 the note at 4 is 0.8 away, within a reach of 0.875. From 3.1 it is 0.9 away,
        // so nothing is found.
        Assert.NotNull(NoteContainer.FindClosestLeftNote(new Vector3(3.2f, -1.5f), 0.875f));
        Assert.Null(NoteContainer.FindClosestLeftNote(new Vector3(3.1f, -1.5f), 0.875f));
        NoteContainer.rightNoteList.Clear();
        // An empty lane gives null, whatever the reach.
        Assert.Null(NoteContainer.FindClosestRightNote(new Vector3(6f, -1.5f), 100f));
    }
}
