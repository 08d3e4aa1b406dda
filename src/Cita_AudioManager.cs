/*
 * Plays the game's sounds on four AudioSource components of one object, one channel per kind of
 * sound, and looks each clip up by name in audioClips. Index 0 holds background music, 1 hero
 * actions and special sounds, 2 hero skills and game-over sounds, and 3 common sounds. Each play
 * method checks CommonFunc.EnablePlayBackgroundMusic, stops whatever its channel is playing and
 * then starts the new clip. The static Instance creates the object from the AudioManager prefab on
 * first use. OnDestroy clears it, so a later access creates a new one.
 */
using UnityEngine;

public class Cita_AudioManager : MonoBehaviour
{
	/// <summary>
	/// Names must match the clip names in audioClips exactly, because GetAudioClip compares by
	/// name.
	/// </summary>
	public const string Music_Bg = "music_bg";

	public const string Music_Hero_Killer = "music_hero_action_killer";

	public const string Music_Hero_Thief = "music_hero_action_thief";

	public const string Music_Hero_Magician = "music_hero_action_magician";

	public const string Music_Hero_King = "music_hero_action_king";

	public const string Music_Hero_Businessman = "music_hero_action_businessman";

	public const string Music_Hero_Monk = "music_hero_action_monk";

	public const string Music_Hero_Architect = "music_hero_action_architect";

	public const string Music_Hero_General = "music_hero_action_general";

	public const string Music_HeroSkill_Businesstax = "music_heroskill_businesstax";

	public const string Music_HeroSkill_Destroycard = "music_heroskill_destroycard";

	public const string Music_HeroSkill_Exchangecards = "music_heroskill_exchangecards";

	public const string Music_HeroSkill_Generaltax = "music_heroskill_generaltax";

	public const string Music_HeroSkill_Kill = "music_heroskill_kill";

	public const string Music_HeroSkill_Kingtax = "music_heroskill_kingtax";

	public const string Music_HeroSkill_Monktax = "music_heroskill_monktax";

	public const string Music_HeroSkill_Resetcards = "music_heroskill_resetcards";

	public const string Music_HeroSkill_Steal = "music_heroskill_steal";

	public const string Music_HeroSkill_Gaincard2 = "music_heroskill_gaincard2";

	public const string Music_Button_Common = "music_button_common";

	public const string Music_Dilog_Button = "music_dilog_button";

	public const string Music_Game_Winner = "music_game_winner";

	public const string Music_Game_Lose = "music_game_lose";

	public const string Music_Coin_Get = "music_coin_get";

	public const string Music_Coin_Losed = "music_coin_losed";

	public const string Music_Handout_Card = "music_handout_card";

	public const string Music_Countdown_Time5 = "music_countdown_time5";

	public const string Music_Countdown_Time10 = "music_countdown_time10";

	public const string Music_Builded_Card = "music_builded_card";

	public const string Music_Button_Round_End = "music_button_round_end";

	public const string Music_Selecthero_Start = "music_selecthero_start";

	public const string Music_Selecthero_Start_Self = "music_selecthero_start_self";

	public const string Music_Place_HeroCard = "music_place_herocard";

	public const string Music_Gain_Card = "music_gain_card";

	public const string Music_Selected_Hero_Finished = "music_selected_hero_finished";

	public const string Music_Card_Splode = "music_card_splode";

	/// <summary>
	/// Set by Awake or by the Instance getter; cleared when any Cita_AudioManager is destroyed.
	/// </summary>
	public static Cita_AudioManager instance = null;

	public AudioClip[] audioClips;

	private AudioSource bgmAudioSource;

	private AudioSource heroAudioSource;

	private AudioSource skillAudioSource;

	private AudioSource commonAudioSource;

	public float lowPitchRange = 0.95f;

	public float highPitchRange = 1.05f;

	/// <summary>
	/// Held while the getter checks again and creates the instance.
	/// </summary>
	private static readonly object lockHeler = new object();

	public static Cita_AudioManager Instance
	{
		get
		{
			// Double check: the lock is taken only while no instance exists.
			if (instance == null)
			{
				lock (lockHeler)
				{
					if (instance == null)
					{
						// If the prefab is active, the new object's Awake runs during Instantiate
						// and already sets instance; the assignment below stores the same
						// component.
						GameObject gameObject = UnityEngine.Object.Instantiate(Cita_Game.Instance().resourceRoot.prefab_AudioManager);
						instance = gameObject.GetComponent<Cita_AudioManager>();
					}
				}
			}
			return instance;
		}
	}

	private void Awake()
	{
		// A second manager leaves the existing instance in place.
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void PlayBackGroundSound()
	{
		// This same setting gates every play method here, not only background music.
		if (!CommonFunc.EnablePlayBackgroundMusic())
		{
			return;
		}
		// Channel sources are fetched by index on every call, so the object needs at least four
		// AudioSource components in this order.
		bgmAudioSource = GetComponents<AudioSource>()[0];
		if (bgmAudioSource.isPlaying)
		{
			bgmAudioSource.Stop();
		}
		bgmAudioSource.clip = GetAudioClip("music_bg");
		bgmAudioSource.Play();
	}

	public void StopBackGroundSound()
	{
		bgmAudioSource = GetComponents<AudioSource>()[0];
		if (bgmAudioSource.isPlaying)
		{
			bgmAudioSource.Stop();
		}
	}

	public void PlaySoundHeroAciton(int heroid)
	{
		if (!CommonFunc.EnablePlayBackgroundMusic())
		{
			return;
		}
		heroAudioSource = GetComponents<AudioSource>()[1];
		if (heroAudioSource.isPlaying)
		{
			heroAudioSource.Stop();
		}
		string text = string.Empty;
		// Hero ids 1 to 8 map to action sounds, with 5 as monk and 6 as businessman. Any other id
		// leaves the name empty.
		switch (heroid)
		{
		case 1:
			text = "music_hero_action_killer";
			break;
		case 2:
			text = "music_hero_action_thief";
			break;
		case 3:
			text = "music_hero_action_magician";
			break;
		case 4:
			text = "music_hero_action_king";
			break;
		case 6:
			text = "music_hero_action_businessman";
			break;
		case 5:
			text = "music_hero_action_monk";
			break;
		case 7:
			text = "music_hero_action_architect";
			break;
		case 8:
			text = "music_hero_action_general";
			break;
		}
		heroAudioSource.clip = GetAudioClip(text);
		heroAudioSource.Play();
	}

	public void StopSoundHero()
	{
		heroAudioSource = GetComponents<AudioSource>()[1];
		if (heroAudioSource.isPlaying)
		{
			heroAudioSource.Stop();
		}
	}

	public void PlaySoundHeroSkill(int skillid)
	{
		if (!CommonFunc.EnablePlayBackgroundMusic())
		{
			return;
		}
		skillAudioSource = GetComponents<AudioSource>()[2];
		if (skillAudioSource.isPlaying)
		{
			skillAudioSource.Stop();
		}
		string text = string.Empty;
		// Skill ids are not contiguous: only 0 to 4, 6, 8, 10, 12 and 13 have sounds, and any
		// other id leaves the name empty.
		switch (skillid)
		{
		case 0:
			text = "music_heroskill_kill";
			break;
		case 1:
			text = "music_heroskill_steal";
			break;
		case 2:
			text = "music_heroskill_resetcards";
			break;
		case 3:
			text = "music_heroskill_exchangecards";
			break;
		case 4:
			text = "music_heroskill_kingtax";
			break;
		case 8:
			text = "music_heroskill_businesstax";
			break;
		case 6:
			text = "music_heroskill_monktax";
			break;
		case 10:
			text = "music_heroskill_gaincard2";
			break;
		case 13:
			text = "music_heroskill_destroycard";
			break;
		case 12:
			text = "music_heroskill_generaltax";
			break;
		}
		skillAudioSource.clip = GetAudioClip(text);
		skillAudioSource.Play();
	}

	public void StopSoundHeroSkill()
	{
		skillAudioSource = GetComponents<AudioSource>()[2];
		if (skillAudioSource.isPlaying)
		{
			skillAudioSource.Stop();
		}
	}

	public void PlaySoundGameCommon(string strclip)
	{
		// An empty name returns before the setting is checked.
		if (strclip.Length <= 0)
		{
			return;
		}
		if (!CommonFunc.EnablePlayBackgroundMusic())
		{
			return;
		}
		commonAudioSource = GetComponents<AudioSource>()[3];
		if (commonAudioSource.isPlaying)
		{
			commonAudioSource.Stop();
		}
		commonAudioSource.clip = GetAudioClip(strclip);
		commonAudioSource.Play();
	}

	public void StopSoundGameCommon()
	{
		commonAudioSource = GetComponents<AudioSource>()[3];
		if (commonAudioSource.isPlaying)
		{
			commonAudioSource.Stop();
		}
	}

	public void PlaySpecialSound(string strclip)
	{
		if (strclip.Length > 0)
		{
			if (!CommonFunc.EnablePlayBackgroundMusic())
			{
				return;
			}
			// Shares channel 1 with PlaySoundHeroAciton, so a special sound cuts off a hero action
			// sound, and the reverse.
			heroAudioSource = GetComponents<AudioSource>()[1];
			if (heroAudioSource.isPlaying)
			{
				heroAudioSource.Stop();
			}
			heroAudioSource.clip = GetAudioClip(strclip);
			heroAudioSource.Play();
		}
	}

	public void StopSpecialSound()
	{
		heroAudioSource = GetComponents<AudioSource>()[1];
		if (heroAudioSource.isPlaying)
		{
			heroAudioSource.Stop();
		}
	}

	public void PlayGameOver(string strClip)
	{
		if (!CommonFunc.EnablePlayBackgroundMusic())
		{
			return;
		}
		// Uses the skill channel, so the game-over sound stops any skill sound that is playing.
		skillAudioSource = GetComponents<AudioSource>()[2];
		if (skillAudioSource.isPlaying)
		{
			skillAudioSource.Stop();
		}
		skillAudioSource.clip = GetAudioClip(strClip);
		skillAudioSource.Play();
	}

	/// <summary>
	/// Linear search that returns the first clip whose name matches exactly. Null entries are
	/// skipped, and a null name or no match gives null.
	/// </summary>
	public AudioClip GetAudioClip(string audioName)
	{
		AudioClip result = null;
		if (audioName == null)
		{
			return result;
		}
		AudioClip[] array = audioClips;
		foreach (AudioClip audioClip in array)
		{
			if (audioClip != null && audioClip.name.Equals(audioName))
			{
				return audioClip;
			}
		}
		return null;
	}

	/// <summary>
	/// StopSoundHero and StopSpecialSound both stop channel 1; the second finds it already stopped.
	/// </summary>
	public void StopAllSound()
	{
		StopBackGroundSound();
		StopSoundHero();
		StopSoundHeroSkill();
		StopSoundGameCommon();
		StopSpecialSound();
	}
}
