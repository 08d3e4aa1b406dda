/*
 * Defines the string keys that name each field in game data passed in and out. Each value is
 * spelled exactly like its constant name, so a constant and its string must be renamed together.
 */
using UnityEngine;

public class Spice_BodyData 
{
	//global传出数据的key
	public const string code = "code";//传出数据body,根据code不同而不同
	public const string body = "body";

	public const string timeout = "timeout";//剩余时间

	public const string roundnum = "roundnum";//当前回合
	public const string userid = "userid";//玩家id

	public const string beforeSendBackSpice = "beforeSendBackSpice";

	/// <summary>
	/// The action integers defined in Spice_MsgAction run from 0 to 4.
	/// </summary>
	public const string actionData = "actionData";//玩家操作action=int类型,公用

	public const string spiceGroup = "spiceGroup";//SpiceGroup{cardid=int,num=int}

	public const string cardid = "cardid";//卡片id
	public const string cardids = "cardids";//卡片列表

	/// <summary>
	/// The only value given a meaning is 1.
	/// </summary>
	public const string gameOver = "gameOver";//1=游戏结束

	public const string playerDatas = "playerDatas";//全部玩家数据
	public const string tableData = "tableData";//全部桌面数据

	public const string gameRecoverData = "gameRecoverData";//桌面恢复数据

	public const string robotNum = "robotNum";//电脑列表

	public const string selectRobotItems = "selectRobotItems";//机器人对战

	public const string failedStatusCode = "failedStatusCode";//投降的错误码
	public const string surrenderPlayerId = "surrenderPlayerId";//投降的玩家id

	public const string leftTime = "leftTime";//白毛巾动画剩余时间
	public const string fromserver = "fromserver";
	//外传数据key
	public const string dataError = "dataError";//数据出错,字段是true/false
}
