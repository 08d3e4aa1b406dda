using System.Collections.Generic;

/// <summary>
/// A park tile: type 1 toilet, 2 playground, 3 food street, 4 river (green areas), 5-8 the houses of the four
/// bears, above 8 an enclosure (fence); score counts when it is placed. pices are its cells, the first at (0,0).
/// </summary>
public class BearsPark_CardBean
{
	public int type;
	public int score;
	public int bearType;
	public List<BearsPark_CardPiceBean> pices = new List<BearsPark_CardPiceBean>();
}

/// <summary>
/// One cell of a tile, relative to the tile's first cell.
/// </summary>
public class BearsPark_CardPiceBean
{
	public int[] xy;
}

/// <summary>
/// A bear statue: won by the player who fills a park area; it then stands on the area's pit (xyOnMap).
/// </summary>
public class BearsPark_ScoreCardBean
{
	public int score;
	public int[] xyOnMap;
}

/// <summary>
/// An achievement (gold card): type is its condition (BearsPark_Tool.JudgePlayerReceiveAGoldCard).
/// </summary>
public class BearsPark_GoldCardBean
{
	public int type;
	public int score;
}
