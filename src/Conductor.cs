/*
 * Tracks song playback position in seconds and beats from the audio DSP clock, starting the music
 * on the first frame GameManager reports that play has begun.
 */
using UnityEngine;

public class Conductor : MonoBehaviour
{
    public float songBpm;
    public float secPerBeat;
    public float songPosition;
    public float songPositionInBeats;
    public float dspSongTime;
    public AudioSource musicSource;
    private bool isPlaying;

    public static Conductor instance;
    // Start is called before the first frame update
    void Start()
    {

        // Seconds per beat, e.g. 120 BPM gives 60 / 120 = 0.5 s.
        secPerBeat = 60f / songBpm;
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.startPlaying)
        {
            if (!isPlaying)
            {
                dspSongTime = (float)AudioSettings.dspTime;
                musicSource.Play();
                isPlaying = true;
            }
            songPosition = (float)(AudioSettings.dspTime - dspSongTime);
            songPositionInBeats = songPosition / secPerBeat;
        }

    }
}
