/*
 * Plays clips loaded by name from Resources under "Sound/" through a singleton that builds its own
 * GameObject on first use. Long sounds replace the clip of one source, so a new one cuts off the
 * last; short ones are one-shots on a second source, so they overlap.
 */
using UnityEngine;

/// <summary>
/// Duel's sounds, by clip name (Resources "Sound/..."): one source for the long sounds (win, lose),
/// one for the short operation sounds; nothing plays while the user has sound off.
/// </summary>
public class Duel_AudioManager : MonoBehaviour
{
    private static Duel_AudioManager instance = null;

    public static Duel_AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Awake runs inside AddComponent, so both sources exist before Instance returns.
                instance = new GameObject("Duel_AudioManager").AddComponent<Duel_AudioManager>();
            }
            return instance;
        }
    }

    public AudioSource longAudioSource;
    public AudioSource operateAudioSource;

    private void Awake()
    {
        longAudioSource = gameObject.AddComponent<AudioSource>();
        operateAudioSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayLongSound(string soundName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        longAudioSource.clip = Resources.Load<AudioClip>("Sound/" + soundName);
        longAudioSource.Play();
    }

    public void PlayOperateSound(string soundName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        operateAudioSource.clip = Resources.Load<AudioClip>("Sound/" + soundName);
        operateAudioSource.PlayOneShot(operateAudioSource.clip);
    }

    public void PlaySelfAudioSourceOneShot(AudioSource audioSource)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        // The caller's own source and clip are used; StopAllSound never stops it.
        audioSource.PlayOneShot(audioSource.clip);
    }

    public void StopAllSound()
    {
        longAudioSource.Stop();
        operateAudioSource.Stop();
    }
}
