/*
 * Runs one play session: it waits for a key, plays a countdown, then starts the level song and
 * sets startPlaying, the flag the other gameplay scripts poll each frame. Note scripts report hits
 * and misses through NoteHit and NoteMissed, which update score, streak and sounds. Escape pauses,
 * and Resume reruns the countdown. Once the song stops with both note lists empty, the results go
 * into the static Score and the scene fades to EndScene. Scene changes go through FadeToLevel,
 * which starts a fade and leaves OnCompleteFade to load the stored scene name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GameManager : MonoBehaviour
{
    public AudioManager music;

    public bool startPlaying;

    public static GameManager instance;

    [SerializeField] private Animator blackFade;

    [SerializeField] private Animator playerAnimator;

    public GameObject pauseMenuUI;

    public GameObject instructions;

    public TMP_Text scoreText;
    public TMP_Text streakText;

    int currentScore = 0;

    float scorePerPerfectNote;
    float scorePerGoodNote;

    string levelToLoad;

    [SerializeField] private int countDownTimer = 3;
    public Text countDownDisplay;

    /// <summary>
    /// streakTracker is the current run of hits; highestStreak is only updated when a miss ends a
    /// run.
    /// </summary>
    int streakTracker;
    int highestStreak;

    [SerializeField] private GameObject missEffect;

    [SerializeField] private Transform hitboxTransform;

    GameObject countDownPanel;

    bool countdownStarted;
    bool musicPaused;

    public AudioSource levelSong;

    void Awake()
    {
        // Other scripts read GameManager.instance in their Start and Update.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;
        scoreText.text = "Score: 0";
        streakText.text = "Streak: x0";

        countDownPanel = countDownDisplay.GetComponentInParent<Image>().gameObject;
        countDownDisplay.text = "PRESS ANY BUTTON TO BEGIN";

        music = FindObjectOfType<AudioManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!startPlaying && !countdownStarted)
        {
            if (Input.anyKeyDown)
            {
                // Set first so later key presses do not start a second countdown while this one
                // runs.
                countdownStarted = true;
                instructions.SetActive(false);
                music.Play("Countdown");
                StartCoroutine(CountDownTimer());
            }
        }

        if (startPlaying)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Cursor.visible = true;
                // Clearing startPlaying freezes every script that polls it, and musicPaused tells
                // the countdown to unpause the song rather than restart it.
                startPlaying = false;
                musicPaused = true;
                music.Play("MenuPause");
                pauseMenuUI.SetActive(true);
                levelSong.Pause();
            }
        }

        // The level ends once the song has stopped during play and both lane lists are empty. A
        // paused song is not playing either.
        if (!levelSong.isPlaying && startPlaying)
        {
            if (NoteContainer.rightNoteList.Count == 0 && NoteContainer.leftNoteList.Count == 0)
            {
                Score.lastLevel = SceneManager.GetActiveScene().name;
                Score.finalScore = currentScore;

                // The current run never passed through NoteMissed, so it may be the longest.
                if(streakTracker > highestStreak)
                {
                    Score.longestStreak = streakTracker;
                }
                else
                {
                    Score.longestStreak = highestStreak;
                }

                FadeToLevel("EndScene");
            }
        } 
    }

    public void NoteHit(NoteObject.HitType hitType)
    {
        streakTracker++;
        streakText.text = "Streak: x" + streakTracker.ToString();
        switch (hitType)
        {
            case NoteObject.HitType.Good:
                Score.amountOfGoodNotesHit++;
                // Points are rounded per hit, e.g. 300 notes give 3333.33 per perfect, which
                // rounds to 3333, so 300 perfects total 999,900.
                currentScore += Mathf.RoundToInt(scorePerGoodNote);
                break;
            case NoteObject.HitType.Perfect:
                Score.amountOfPerfectNotesHit++;
                currentScore += Mathf.RoundToInt(scorePerPerfectNote);
                break;
        }

        // Random.Range with floats can return its maximum, and a cast of 5.0 yields 5, which is
        // folded back to 0 to keep the index within 0 to 4. The sounds array therefore needs at
        // least five entries.
        int num = (int)Random.Range(0f, 5f);
        if (num >= 5)
        {
            num = 0;
        }
        music.Play(num);
        scoreText.text = "Score: " + currentScore.ToString();
    }

    public void NoteMissed()
    {
        if(streakTracker > highestStreak)
        {
            highestStreak = streakTracker;
        }
        streakTracker = 0;
        streakText.text = "Streak: x" + streakTracker.ToString();
        Vector3 effectSpawnPos = new Vector3(hitboxTransform.position.x - 1.5f, hitboxTransform.position.y + 1) ;
        Instantiate(missEffect, effectSpawnPos, missEffect.transform.rotation);
        music.Play("Miss");
    }

    public void SetScore(int amountOfNotes)
    {
        // Splits 1,000,000 points across the notes, e.g. 400 notes give 2500 per perfect and 1250
        // per good; amountOfNotes is expected to be positive.
        scorePerPerfectNote = 1000000f / amountOfNotes;
        scorePerGoodNote = scorePerPerfectNote / 2;
    }

    IEnumerator CountDownTimer()
    {
        if (!countDownPanel.activeSelf)
        {
            countDownDisplay.gameObject.SetActive(true);
            countDownPanel.SetActive(true);
        }
       
        // Shows 3, 2, 1 and then GO!, each held 0.36975 s; afterwards the count is reset to 3 so
        // Resume can reuse the coroutine.
        while (countDownTimer > 0)
        {
            countDownDisplay.text = countDownTimer.ToString();
            yield return new WaitForSeconds(0.36975f);
            countDownTimer--;
        }

        countDownDisplay.text = "GO!";
        yield return new WaitForSeconds(0.36975f); 
        countDownDisplay.gameObject.SetActive(false);
        countDownPanel.SetActive(false);
        startPlaying = true;
        countDownTimer = 3;
        // After a pause the song continues from where it stopped; otherwise it starts from the
        // beginning.
        if (musicPaused)
        {
            levelSong.UnPause();
        }
        else
        {
            levelSong.Play();
        }
        
    }

    public void Resume()
    {
        Cursor.visible = false;
        pauseMenuUI.SetActive(false);
        music.Play("Countdown");
        StartCoroutine(CountDownTimer());
        
    }

    public void Restart()
    {
        // The note lists are static and outlive the scene, so they are emptied before reloading;
        // new notes register themselves in Awake.
        NoteContainer.leftNoteList.Clear();
        NoteContainer.rightNoteList.Clear();
        NoteContainer.leftNoteList.TrimExcess();
        NoteContainer.rightNoteList.TrimExcess();

        Score.SetZero();
        menuClick();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Menu()
    {
        menuClick();
        Score.SetZero();
        FadeToLevel("Start");
    }

    void menuClick()
    {
        // Random.Range with ints excludes the maximum, so rand is 1, 2 or 3.
        int rand = Random.Range(1, 4);

        switch (rand)
        {
            case 1:
                music.Play("MenuClick1");
                break;
            case 2:
                music.Play("MenuClick2");
                break;
            case 3:
                music.Play("MenuClick3");
                break;
        }
    }

    private void FadeToLevel(string levelName)
    {
        // The name is stored for OnCompleteFade, which BlackFade calls when the fade finishes.
        levelToLoad = levelName;
        blackFade.SetTrigger("FadeOut");
    }

    public void OnCompleteFade()
    {
        SceneManager.LoadScene(levelToLoad);
    }
}
