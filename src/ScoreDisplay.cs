/*
 * Animates the results screen as a per-frame state machine. The score counts up, the letter grade
 * is shown, then the longest streak, then the perfect, good and miss counts, and finally the
 * buttons appear. Each stage advances scoreState itself when its counter reaches the value stored
 * in Score. Quit and Retry reset Score and fade the screen and music, and the scene loads only
 * when EndFade calls FadeComplete.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class ScoreDisplay : MonoBehaviour
{
    float delay = 0f;
    float letterGradeDelay = 0f;
    float displayValue = 0;
    float streakValue = 0f;
    float goodValue = 0f;
    float perfectValue = 0f;
    float missValue = 0f;

    public AudioSource scoreLevelMusic;

    public AudioManager music;

    private string levelToLoad;

    public Animator blackFade;
    public Animator letterGradeAnim;

    public TMP_Text scoreText, notesHitText, letterGrade, streakText;

    public GameObject buttons;

    public static ScoreDisplay instance;

    /// <summary>
    /// Stages run in the order CountingScore, LetterGrade, HighestStreak, NotesHit, Done, which
    /// differs from the declaration order.
    /// </summary>
    enum ScoreState {CountingScore, LetterGrade, NotesHit, HighestStreak, Done}
    ScoreState scoreState;

    // Start is called before the first frame update
    void Start()
    {
        // Set here so EndFade can reach this screen.
        instance = this;
        Cursor.visible = true;
        music = FindObjectOfType<AudioManager>();

        scoreState = ScoreState.CountingScore;

        buttons.gameObject.SetActive(false);
        
    }

    // Update is called once per frame
    void Update()
    {
        switch (scoreState)
        {
            case ScoreState.CountingScore:
                scoreText.gameObject.SetActive(true);
                ScoreCountUp();
                break;
            case ScoreState.LetterGrade:
                SetLetterGrade();
                break;
            case ScoreState.NotesHit:
                NotesCountUp();
                break;
            case ScoreState.HighestStreak:
                StreakCountUp();
                break;
            case ScoreState.Done:
                buttons.gameObject.SetActive(true);
                break;
        }
    }

    void ScoreCountUp()
    {
        delay += Time.deltaTime;
        // After a one-second pause the score climbs by 200,000 per second, e.g. 850,000 takes
        // about 4.25 s. It is clamped to the final value on the frame it overshoots.
        if (delay >= 1f)
        {
            displayValue += 200000f * Time.deltaTime;
            if (displayValue > Score.finalScore)
            {
                displayValue = Score.finalScore;
                scoreState = ScoreState.LetterGrade;
            }
            scoreText.text = ((int)displayValue).ToString();
        }
    }

    void SetLetterGrade()
    {
        // Thresholds are checked from the top, so the first one met wins, e.g. 920,000 gives AA.
        if (Score.finalScore >= 950000)
        {
            letterGrade.text = "S";
        }
        else if (Score.finalScore >= 930000)
        {
            letterGrade.text = "AAA";
        }
        else if (Score.finalScore >= 900000)
        {
            letterGrade.text = "AA";
        }
        else if (Score.finalScore >= 850000)
        {
            letterGrade.text = "A";
        }
        else if (Score.finalScore >= 750000)
        {
            letterGrade.text = "B";
        }
        else if (Score.finalScore >= 650000)
        {
            letterGrade.text = "C";
        }
        else if (Score.finalScore >= 400000)
        {
            letterGrade.text = "D";
        }
        else
        {
            letterGrade.text = "F";
        }

        // The trigger is set on every frame of this one-second stage.
        letterGradeAnim.SetTrigger("Zoom");
        letterGradeDelay += Time.deltaTime;
        if(letterGradeDelay >= 1f)
        {
            scoreState = ScoreState.HighestStreak;
        }
        
    }

    void StreakCountUp()
    {
        // Counts at 25 per second, e.g. a streak of 50 takes two seconds.
        streakValue += 25f * Time.deltaTime;
        if(streakValue > Score.longestStreak)
        {
            streakValue = Score.longestStreak;
            scoreState = ScoreState.NotesHit;
        }
        streakText.text = "Streak: x" + ((int)streakValue).ToString();
    }

    void NotesCountUp()
    {
        bool goodDone = false;
        bool perfDone = false;
        bool missDone = false;

        goodValue += 25f * Time.deltaTime;
        perfectValue += 25f * Time.deltaTime;
        missValue += 25f * Time.deltaTime;

        // All three counters rise together and each is clamped separately. The stage ends only on
        // a frame where all three have passed their totals, e.g. totals of 100, 10 and 5 finish
        // after about four seconds.
        if (goodValue > Score.amountOfGoodNotesHit) 
        {
            goodValue = Score.amountOfGoodNotesHit;
            goodDone = true;
        }

        if(missValue > Score.amountOfMisses)
        {
            missValue = Score.amountOfMisses;
            missDone = true;
        }

        if(perfectValue > Score.amountOfPerfectNotesHit)
        {
            perfectValue = Score.amountOfPerfectNotesHit;
            perfDone = true;
        }

        if(goodDone && perfDone && missDone)
        {
            scoreState = ScoreState.Done;
        }

        // Values are truncated for display, so a counter shows its total only once clamped.
        notesHitText.text = string.Format("Perfects: x{0}\n\nGoods:    x{1}\n\nMisses:   x{2}", ((int)perfectValue), ((int)goodValue), ((int)missValue));
        
    }

    public void Quit()
    {
        menuClick();
        Score.SetZero();
        FadeToLevel("Start");
    }

    public void Retry()
    {
        menuClick();
        Score.SetZero();
        // lastLevel was written by GameManager when the level ended.
        FadeToLevel(Score.lastLevel);
    }

    void menuClick()
    {
        // The integer overload excludes 4, so one of the three clicks is chosen.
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
        levelToLoad = levelName;
        // Fades the results music over one second alongside the screen fade.
        StartCoroutine(FadeAudioSource.StartFade(scoreLevelMusic, 1f, 0f));
        blackFade.SetTrigger("FadeOut");
    }

    public void FadeComplete()
    {
        SceneManager.LoadScene(levelToLoad);
    }
}
