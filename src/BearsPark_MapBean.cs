using System.Collections.Generic;

/// <summary>
/// A park area of 4x4 cells. placeXy is where it lies in the player's park, in areas (the start area at (0,0));
/// isFull once every cell but the pit is covered.
/// </summary>
public class BearsPark_MapBean
{
	public int type;
	public int[] placeXy;
	public bool isFull;
	public List<BearsPark_MapPiceBean> pices = new List<BearsPark_MapPiceBean>();
}

/// <summary>
/// One cell of a park area: xy on the area, mapXy in the player's park, actionType what covering it gives
/// (MapPiceActionType, 0 nothing), filled once covered.
/// </summary>
public class BearsPark_MapPiceBean
{
	public int[] xy;
	public int[] mapXy;
	public int actionType;
	public bool filled;
}
