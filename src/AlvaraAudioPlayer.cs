using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects through the AudioSource beside it; sounds holds the clips a game
/// picks by index.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AlvaraAudioPlayer : MonoBehaviour
{
    public List<AudioClip> sounds;

    public void playSound(AudioClip clip)
    {
        GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
