/// <summary>
/// The settings of the game about to load (CatanIsland, Santorini; BearsPark and Bricks call it by names of their
/// own): how it is played, the room's title, its seats and the time a turn may take. A game's ResetBeforeLoad*
/// method, or else the host, sets them before the scene loads.
/// </summary>
public class GameSettingControl
{
    static GameSettingControl instance;

    public GameMode mode;
    public string title;
    public int playerNum;
    public int timeout;

    public static GameSettingControl Instance()
    {
        if (instance == null)
            instance = new GameSettingControl();
        return instance;
    }
}
