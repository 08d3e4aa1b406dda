using UnityEngine;

/// <summary>
/// Code values travel under the Spice_BodyData.code key, so changing a value breaks matching with
/// the other side.
/// </summary>
public class Spice_MsgCode
{
	//loading/游戏准备开始
	public const int CODE_INIT_PLAYERS_DATA = 301;//初始化玩家数据,包括发牌
	//playing/游戏开始阶段
	public const int CODE_PLAYER_ACTION_START = 302;//玩家操作开始
	public const int CODE_PLAYER_ACTION_COMPLETE = 303;//玩家操作结束
	public const int CODE_PLAYER_SEND_BACK_SPICE_START = 304;//玩家还香料开始
	public const int CODE_PLAYER_SEND_BACK_SPICE_COMPLETE = 305;//玩家还香料结束
	public const int CODE_SELECT_ROBOT_START = 310;//电脑思考选择
	public const int CODE_SELECT_ROBOT_COMPLETE = 311;//电脑思考选择
	public const int CODE_PLAYER_ADMIT_DEFEAT_TO_JUDGE = 312;//手动投降弹窗确认
	/// <summary>
	/// Game-over and surrender-failed codes sit outside the 3xx range used by the other game
	/// messages, so code ranges cannot be used to tell message groups apart.
	/// </summary>
	public const int CODE_GAME_OVER = 125;//游戏结束
	public const int CODE_PLAYER_ADMIT_DEFEAT_FAILED = 127;//投降失败

	//resume/游戏恢复
	public const int CODE_DATA_SYNC_START = 320;//数据同步开始
	/// <summary>
	/// Sync-complete is 100 while sync-start is 320; the two are not consecutive values.
	/// </summary>
	public const int CODE_DATA_SYNC = 100;//数据同步结束
	public const int CODE_PLAYER_DATA_ERROR = 500;//数据出错
}
