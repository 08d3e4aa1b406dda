using UnityEngine;

/// <summary>
/// The prefabs Spice Road instantiates: the audio manager (Spice_AudioManager on five AudioSources:
/// background, game1, game2, click, cartoon), the master's hand card (a holder with child
/// "HandTraderCard"), an opponent's hand card, and the rising spice-bonus label (a Text).
/// </summary>
public class Spice_PrefabsManager : MonoBehaviour
{
	private static Spice_PrefabsManager instance;

	public GameObject audioManager;
	public GameObject handCardPos;
	public GameObject playerHandTraderCard;
	public GameObject animAddSpiceScore;

	public static Spice_PrefabsManager Instance()
	{
		if (instance == null)
		{
			instance = GameObject.Find("PrefabsManager").GetComponent<Spice_PrefabsManager>();
		}
		return instance;
	}

	void Awake()
	{
		// The audio prefab's five sources, where the scene left it blank.
		while (audioManager.GetComponents<AudioSource>().Length < 5)
		{
			audioManager.AddComponent<AudioSource>();
		}
	}

	void OnDestroy()
	{
		instance = null;
	}
}
