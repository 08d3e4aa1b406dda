/// <summary>
/// BearsPark's name for the settings of the game about to load (GameSettingControl): Instance() is the one
/// singleton, which NetRecvMsgBearsPark.ResetBeforeLoadBearsPark fills before the scene loads.
/// </summary>
public class BearsPark_GameSettingControl : GameSettingControl
{
}
