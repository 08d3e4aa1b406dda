using UnityEngine;

/// <summary>
/// Duel's sprites the panels pick by id: spriteDevelop holds the ten progress tokens 401-410 in
/// order.
/// </summary>
public class Duel_SpriteManager : MonoBehaviour
{
    public Sprite[] spriteDevelop;

    public Sprite GetSpriteDevelop(int developId)
    {
        return spriteDevelop[developId - 401];
    }
}
