/*
 * Keeps one persistent AudioManager across scene loads and gives each configured Sound its own
 * AudioSource routed to the effects mixer group. After that, sounds can be played by name or by
 * array index.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{

    public Sound[] sounds;

    public static AudioManager audiomanager;

    public AudioMixerGroup sfxMixer;

    void Awake()
    {
        if (audiomanager != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            audiomanager = this;
        }

        foreach(Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;

            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.outputAudioMixerGroup = sfxMixer;
        }
    }

    public void Play(string name)
    {
        // The name must match an entry in sounds; the first match is played.
        Sound s = System.Array.Find(sounds, sound => sound.name == name);
        s.source.Play();
    }
    
    public void Play(int index)
    {
        sounds[index].source.Play();
    }
}
