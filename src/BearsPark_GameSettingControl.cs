/// <summary>
/// The settings of the BearsPark game about to load: how it is played, the room's title, its seats and the time
/// a turn may take. NetRecvMsgBearsPark.ResetBeforeLoadBearsPark sets them before the scene loads.
/// </summary>
public class BearsPark_GameSettingControl
{
	static BearsPark_GameSettingControl instance;

	public GameMode mode;
	public string title;
	public int playerNum;
	public int timeout;

	public static BearsPark_GameSettingControl Instance()
	{
		if (instance == null)
			instance = new BearsPark_GameSettingControl();
		return instance;
	}
}
