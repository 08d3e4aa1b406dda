/// <summary>
/// The settings of the game about to load (CatanIsland, Santorini): how it is played, the room's title, its seats
/// and the time a turn may take. The host sets them before the scene loads.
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
