/// <summary>
/// The table as the server sends it: the conflict marker from -9 to 9, positive towards the
/// opponent's capital (in favour of self).
/// </summary>
public class Duel_TableGameData
{
    public int conflictIndicator;
}
