/// <summary>
/// One of a player's wonders, as the server sends it; only built wonders count.
/// </summary>
public class Duel_WonderCardBean
{
    public bool isBuilt;
}
