/// <summary>
/// A player's action (DamnitAPlaceActionType): take a park area from pile mapIndex (1|2), take a tile of
/// cardType, lay the area mapType at xy, or lay the tile cardType turned cardRotateIndex with its first cell at xy.
/// </summary>
public class BearsPark_ActionBean
{
	public bool isrobot;
	public bool isRobort;
	public int playerId;
	public int seatNum;
	public int actionType;
	public int cardType;
	public int mapIndex;
	public int mapType;
	public int cardRotateIndex;
	public int[] xy;
}

/// <summary>
/// A room message of BearsPark; datarecord marks what the server keeps for the replay.
/// </summary>
public class BearsPark_MessageBean : AlvaraBaseMessageBean
{
	public bool datarecord;
}
