using UnityEngine;

/// <summary>
/// The role cards' sprites (0 is the back, 1-8 the roles) and the district cards' sprites (1-30).
/// </summary>
public class Cita_SpriteManager
{
	private static Cita_SpriteManager instance;

	public static Cita_SpriteManager Instance()
	{
		if (instance == null)
		{
			instance = new Cita_SpriteManager();
		}
		return instance;
	}

	public Sprite GetHeroSprite(int heroid)
	{
		return Resources.Load<Sprite>("Citadels/Heros/hero_" + heroid);
	}

	public Sprite GetCardSprite(int cardid)
	{
		return Resources.Load<Sprite>("Citadels/Cards/card_" + cardid);
	}
}
