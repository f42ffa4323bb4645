/*
 * Inspector-configured sound entry; AudioManager.Awake creates and fills its source at startup.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public string name;

    public AudioClip clip;

    [Range(0f,1f)]
    public float volume;

    public float pitch;

    [HideInInspector]
    public AudioSource source;
}
