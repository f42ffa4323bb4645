/*
 * Drives the start menu: it switches between the main, level-select, settings and credits panels
 * and plays a random click sound on each button. It also saves volume slider positions in Score so
 * they survive scene changes. Starting a level fades the menu music and the screen together, and
 * the load happens only when FadeComplete is called back through MenuFade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Main_Menu : MonoBehaviour
{
    [SerializeField] private GameObject levelSelect;
    [SerializeField] private GameObject menuSelect;
    [SerializeField] private GameObject creditsSelect;
    [SerializeField] private GameObject settingsSelect;
    [SerializeField] private GameObject background2;

    public AudioMixer musicMixer;
    public AudioMixer sfxMixer;

    private AudioManager music;

    private AudioSource mainMenuMusic;

    public static Main_Menu instance;

    public Slider musicSlider;
    public Slider sfxSlider;

    private string levelToLoad;

    public Animator blackFade;

    private void Awake()
    {
        background2.SetActive(false);
        levelSelect.SetActive(false);
        creditsSelect.SetActive(false);

        // The lists are static, so notes left from a previous level would remain without this
        // reset.
        NoteContainer.leftNoteList.Clear();
        NoteContainer.rightNoteList.Clear();
        NoteContainer.leftNoteList.TrimExcess();
        NoteContainer.rightNoteList.TrimExcess();

        music = FindObjectOfType<AudioManager>();
        // The menu music is the AudioSource on this same object.
        mainMenuMusic = GetComponent<AudioSource>();
        instance = this;


    }
    private void Update()
    {
        // Escape acts only while a sub-panel is open, returning to the main panel.
        if (levelSelect.activeSelf || settingsSelect.activeSelf || creditsSelect.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }
    }
    public void PlayGame()
    {
        menuClick();
        menuSelect.SetActive(false);
        background2.SetActive(true);
        levelSelect.SetActive(true);
    }

    public void PlayNormal()
    {
        menuClick();
        FadeToLevel("Level 1_Normal");
    }

    public void PlayHard()
    {
        menuClick();
        FadeToLevel("Level 1_Hard");
    }

    public void Back()
    {
        menuClick();
        background2.SetActive(false);
        menuSelect.SetActive(true);
        levelSelect.SetActive(false);
        creditsSelect.SetActive(false);
        settingsSelect.SetActive(false);
    }

    public void Settings()
    {
        menuClick();
        // Restores the sliders from the values stored the last time they were moved.
        musicSlider.value = Score.lastPosOfMusicVol;
        sfxSlider.value = Score.lastPosOfSFXVol;
        settingsSelect.SetActive(true);
    }

    public void Credits()
    {
        menuClick();
        creditsSelect.SetActive(true);
    }

    public void SetMusicVolume(float volume)
    {
        
        // Sets the exposed mixer parameter directly; the stored position is truncated, e.g. -12.7
        // becomes -12.
        musicMixer.SetFloat("volume", volume);
        Score.lastPosOfMusicVol = (int)volume;
    }

    public void SetSFXVolume(float volume)
    {
        sfxMixer.SetFloat("sfxVolume", volume);
        Score.lastPosOfSFXVol = (int)volume;
    }

    public void Quit()
    {
        menuClick();
        Application.Quit();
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
        // The music fades over one second while the fade animation runs.
        StartCoroutine(FadeAudioSource.StartFade(mainMenuMusic, 1f, 0f));
        blackFade.SetTrigger("FadeOut");
    }

    public void FadeComplete()
    {
        SceneManager.LoadScene(levelToLoad);
    }
}
