/*
 * Plays game sounds through five AudioSource channels on one object, chosen by their position in
 * GetComponents<AudioSource>(): background, two game channels, click and cartoon. The object
 * therefore needs at least five AudioSources, in that order. Every Play method checks a CommonFunc
 * setting first, stops whatever its channel is playing, looks up the clip by name in audioClips
 * and starts it, so a new sound on a channel cuts off the old one. Instance creates the object on
 * first use from a prefab held by Spice_PrefabsManager.
 */
using UnityEngine;

public class Spice_AudioManager : MonoBehaviour
{

    /// <summary>
    /// Clips are matched by asset name against the string constants below; null entries are
    /// skipped.
    /// </summary>
    public AudioClip[] audioClips;

    public static Spice_AudioManager instance = null;
    public static Spice_AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Instantiating the prefab runs Awake, which already stores the new component in
                // instance because it is still null; the next line then assigns the same component
                // again.
                lock (lockHeler)
                {
                    if (instance == null)
                    {
                        GameObject gameObject = Instantiate(Spice_PrefabsManager.Instance().audioManager);
                        instance = gameObject.GetComponent<Spice_AudioManager>();
                    }
                }
            }
            return instance;
        }
    }

    private AudioSource bgmAudioSource;
    private AudioSource game1AudioSource;
    private AudioSource game2AudioSource;
    private AudioSource clickAudioSource;
    private AudioSource cartoonAudioSource;
    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    private static readonly object lockHeler = new object();
    /// <summary>
    /// Each constant must equal the name of a clip in audioClips, or GetAudioClip returns null for
    /// it.
    /// </summary>
    public const string music_background = "music_background";
    public const string music_cartoon_pick_1 = "music_cartoon_pick_1";
    public const string music_cartoon_pick_2 = "music_cartoon_pick_2";
    public const string music_cartoon_pick_3 = "music_cartoon_pick_3";
    public const string music_cartoon_pick_4 = "music_cartoon_pick_4";
    public const string music_cartoon_score_1 = "music_cartoon_score_1";
    public const string music_cartoon_score_2 = "music_cartoon_score_2";
    public const string music_click_common = "music_click_common";
    public const string music_click_dialog_button = "music_click_dialog_button";
    public const string music_click_dialog_button_confirm = "music_click_dialog_button_confirm";
    public const string music_click_dialog_button_upgrade = "music_click_dialog_button_upgrade";
    public const string music_click_dialog_purchase = "music_click_dialog_purchase";
    public const string music_click_gameover_goback = "music_click_gameover_goback";
    public const string music_click_goback = "music_click_goback";
    public const string music_click_select_card = "music_click_select_card";
    public const string music_countdown_5s = "music_countdown_5s";
    public const string music_countdown_10s = "music_countdown_10s";
    public const string music_discard_trader_card = "music_discard_trader_card";
    public const string music_discard_trader_produce = "music_discard_trader_produce";
    public const string music_discard_trader_transform = "music_discard_trader_transform";
    public const string music_discard_trader_upgrade = "music_discard_trader_upgrade";
    public const string music_game_start = "music_game_start";
    public const string music_get_spice = "music_get_spice";
    public const string music_lose = "music_lose";
    public const string music_pick_spice = "music_pick_spice";
    public const string music_pick_trader_card = "music_pick_trader_card";
    public const string music_put_spice = "music_put_spice";
    public const string music_put_spice_on_card = "music_put_spice_on_card";
    public const string music_score_gold_coin = "music_score_gold_coin";
    public const string music_score_sliver_coin = "music_score_sliver_coin";
    public const string music_spice_overflow_destroy = "music_spice_overflow_destroy";
    public const string music_trader_card_recycle = "music_trader_card_recycle";
    public const string music_win = "music_win";
    public const string music_your_turn = "music_your_turn";
    public const string music_get_score = "music_get_score";

    /// <summary>
    /// Only the first instance is recorded; later copies stay alive but are not reachable through
    /// Instance.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Clears the static reference on any destroy, so the next Instance call instantiates a fresh
    /// prefab.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Background music has its own setting, separate from the one that gates the other channels.
    /// </summary>
    public void PlayBackGroundSound()
    {
        if (!CommonFunc.EnablePlayBackgroundMusic())
        {
            return;
        }
        // Channel 0 is fetched again on each call rather than cached, so the component order on
        // the prefab is what defines the channel.
        bgmAudioSource = GetComponents<AudioSource>()[0];
        if (bgmAudioSource.isPlaying)
        {
            bgmAudioSource.Stop();
        }
        bgmAudioSource.clip = GetAudioClip(music_background);
        bgmAudioSource.Play();
    }

    /// <summary>
    /// Stopping is not gated by any setting, so music can be stopped even after the option to play
    /// it is turned off.
    /// </summary>
    public void StopBackGroundSound()
    {
        bgmAudioSource = GetComponents<AudioSource>()[0];
        if (bgmAudioSource.isPlaying)
        {
            bgmAudioSource.Stop();
        }
    }

    public void PlayGame1AudioSource(string audioName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        // Channel 1; a second sound here stops the first, while channel 2 can play alongside it.
        game1AudioSource = GetComponents<AudioSource>()[1];
        if (game1AudioSource.isPlaying)
        {
            game1AudioSource.Stop();
        }
        game1AudioSource.clip = GetAudioClip(audioName);
        game1AudioSource.Play();
    }

    public void StopGame1AudioSource()
    {
        game1AudioSource = GetComponents<AudioSource>()[1];
        if (game1AudioSource.isPlaying)
        {
            game1AudioSource.Stop();
        }
    }

    public void PlayGame2AudioSource(string audioName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        game2AudioSource = GetComponents<AudioSource>()[2];
        if (game2AudioSource.isPlaying)
        {
            game2AudioSource.Stop();
        }
        game2AudioSource.clip = GetAudioClip(audioName);
        game2AudioSource.Play();
    }

    public void StopGame2AudioSource()
    {
        game2AudioSource = GetComponents<AudioSource>()[2];
        if (game2AudioSource.isPlaying)
        {
            game2AudioSource.Stop();
        }
    }

    public void PlayClickAudioSource(string audioName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        // Channel 3 is kept apart for UI clicks, so a click does not cut off game sounds.
        clickAudioSource = GetComponents<AudioSource>()[3];
        if (clickAudioSource.isPlaying)
        {
            clickAudioSource.Stop();
        }
        clickAudioSource.clip = GetAudioClip(audioName);
        clickAudioSource.Play();
    }

    public void StopClickAudioSource()
    {
        clickAudioSource = GetComponents<AudioSource>()[3];
        if (clickAudioSource.isPlaying)
        {
            clickAudioSource.Stop();
        }
    }

    /// <summary>
    /// The switch maps 1 to 4 onto the four pick clips. Any other value from Spice_Tools.Random
    /// leaves audioName null, and GetAudioClip then returns no clip.
    /// </summary>
    public void PlayCartoonClickTraderCardAudio()
    {
        int random = Spice_Tools.Random(1, 5);
        string audioName = null;
        switch (random)
        {
            case 1:
                audioName = music_cartoon_pick_1;
                break;
            case 2:
                audioName = music_cartoon_pick_2;
                break;
            case 3:
                audioName = music_cartoon_pick_3;
                break;
            case 4:
                audioName = music_cartoon_pick_4;
                break;
        }
        PlayCartoonAudioSource(audioName);
    }

    /// <summary>
    /// The same pattern as the pick sounds, with only values 1 and 2 mapped to a score clip.
    /// </summary>
    public void PlayCartoonGetScoreCardAudio()
    {
        int random = Spice_Tools.Random(1, 3);
        string audioName = null;
        switch (random)
        {
            case 1:
                audioName = music_cartoon_score_1;
                break;
            case 2:
                audioName = music_cartoon_score_2;
                break;
        }
        PlayCartoonAudioSource(audioName);
    }

    public void PlayCartoonAudioSource(string audioName)
    {
        if (!CommonFunc.EnablePlayAudio())
        {
            return;
        }
        // Channel 4 is shared by both random cartoon helpers, so a new cartoon line stops the one
        // playing.
        cartoonAudioSource = GetComponents<AudioSource>()[4];
        if (cartoonAudioSource.isPlaying)
        {
            cartoonAudioSource.Stop();
        }
        cartoonAudioSource.clip = GetAudioClip(audioName);
        cartoonAudioSource.Play();
    }

    public void StopCartoonAudioSource()
    {
        cartoonAudioSource = GetComponents<AudioSource>()[4];
        if (cartoonAudioSource.isPlaying)
        {
            cartoonAudioSource.Stop();
        }
    }

    /// <summary>
    /// Does a linear search and returns the first clip whose name matches exactly. A null name or
    /// no match returns null.
    /// </summary>
    public AudioClip GetAudioClip(string audioName)
    {
        AudioClip audioClip = null;
        if (audioName == null)
        {
            return audioClip;
        }
        foreach (AudioClip curAudioClip in audioClips)
        {
            if (curAudioClip != null && curAudioClip.name.Equals(audioName))
            {
                audioClip = curAudioClip;
                break;
            }
        }
        return audioClip;
    }

    /// <summary>
    /// Stops all five channels regardless of the audio settings.
    /// </summary>
    public void StopAllSound()
    {
        StopBackGroundSound();
        StopGame1AudioSource();
        StopGame2AudioSource();
        StopClickAudioSource();
        StopCartoonAudioSource();
    }
}
