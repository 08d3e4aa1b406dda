using UnityEngine;

/// <summary>
/// The spices' sprites: 0 yellow, 1 red, 2 green, 3 brown, 4 an empty slot; opponents' seats use a
/// dimmed set (isAdd50Cd).
/// </summary>
public class Spice_SpriteManager
{
	private static Spice_SpriteManager instance;

	public static Spice_SpriteManager Instance()
	{
		if (instance == null)
		{
			instance = new Spice_SpriteManager();
		}
		return instance;
	}

	public Sprite GetSpiceSprite(bool isAdd50Cd, int index)
	{
		return Resources.Load<Sprite>((isAdd50Cd ? "SpiceRoad/SpicesCd/spice_" : "SpiceRoad/Spices/spice_") + index);
	}
}
