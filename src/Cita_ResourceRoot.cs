using UnityEngine;

/// <summary>
/// The prefabs Citadels instantiates: the rising score label (child "Text"), the flying role card
/// (an Image) and the audio manager (Cita_AudioManager on four AudioSources: music, hero, skill,
/// common).
/// </summary>
public class Cita_ResourceRoot : MonoBehaviour
{
	public GameObject prefab_AnimScoreRise;
	public GameObject prefab_ImageHeroCard;
	public GameObject prefab_AudioManager;

	void Awake()
	{
		// The audio prefab's four sources, where the scene left it blank.
		while (prefab_AudioManager.GetComponents<AudioSource>().Length < 4)
		{
			prefab_AudioManager.AddComponent<AudioSource>();
		}
	}
}
