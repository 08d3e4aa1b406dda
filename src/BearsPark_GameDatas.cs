using System.Collections.Generic;

/// <summary>
/// BearsPark's tiles, park areas and achievements. A tile's cells are (x,y) pairs, its first cell at (0,0). A park
/// area is 4 rows of 4 cells, each cell what covering it gives: 0 nothing, 1 a green tile, 2 up to a house, 3 up to an
/// enclosure, 4 a new park area, 5 the pit (MapPiceActionType). An achievement pile lists its cards top first.
/// </summary>
public static class BearsPark_GameDatas
{
	// The templates of tile types 1-8: toilet, playground, food street, river, the houses of the four bears.
	public static List<BearsPark_CardBean> cards = new List<BearsPark_CardBean>
	{
		Card(1, 0, 0, 0, 0),
		Card(2, 0, 0, 0, 0, 1, 0),
		Card(3, 0, 0, 0, 0, 1, 0, 0, 1),
		Card(4, 0, 0, 0, 0, 1, 0, 2, 0, 3, 0),
		Card(5, 0, 1, 0, 0, 1, 0, 2, 0, 1, 1),
		Card(6, 0, 2, 0, 0, 0, 1, 0, 2, 1, 2),
		Card(7, 0, 3, 0, 0, 1, 0, 1, 1, 2, 1),
		Card(8, 0, 4, 0, 0, 1, 0, 0, 1, 1, 1),
	};

	// The enclosures, two for each bear.
	public static List<BearsPark_CardBean> cards_fence = new List<BearsPark_CardBean>
	{
		Card(9, 8, 1, 0, 0, 1, 0, 0, 1, 1, 1, 0, 2),
		Card(10, 6, 1, 0, 0, 0, 1, 0, 2, 0, 3, 1, 3),
		Card(11, 8, 2, 0, 0, 2, 0, 0, 1, 1, 1, 2, 1),
		Card(12, 6, 2, 0, 0, 1, 0, 1, 1, 1, 2, 2, 2),
		Card(13, 8, 3, 0, 0, 0, 1, 0, 2, 1, 2, 2, 2),
		Card(14, 6, 3, 0, 0, 1, 0, 2, 0, 3, 0, 1, 1),
		Card(15, 8, 4, 0, 0, 1, 0, 2, 0, 1, 1, 1, 2),
		Card(16, 6, 4, 0, 0, 1, 0, 1, 1, 2, 1, 3, 1),
	};

	public static List<BearsPark_MapBean> normalMapList = new List<BearsPark_MapBean>
	{
		Map(5, "1005", "0200", "0040", "1003"),
		Map(6, "5001", "0020", "0400", "3000"),
		Map(7, "0100", "1040", "0002", "3005"),
		Map(8, "2000", "0041", "0100", "5030"),
		Map(9, "0105", "0400", "2010", "0003"),
		Map(10, "3000", "0140", "0020", "1500"),
		Map(11, "0010", "5040", "1000", "0203"),
		Map(12, "1002", "0400", "0031", "0500"),
		Map(13, "0501", "0040", "2100", "0030"),
		Map(14, "0030", "1004", "0200", "5100"),
		Map(15, "1000", "0045", "3001", "0020"),
		Map(16, "0201", "0400", "5010", "3000"),
	};

	// The start areas, by type 1-4.
	public static List<BearsPark_MapBean> StartMapList = new List<BearsPark_MapBean>
	{
		Map(1, "0100", "2040", "0010", "5000"),
		Map(2, "0010", "0402", "1000", "0005"),
		Map(3, "5000", "0140", "0002", "0100"),
		Map(4, "0005", "0410", "2000", "0010"),
	};

	// The achievements by type 1-10 (BearsPark_Tool.JudgePlayerReceiveAGoldCard).
	public static List<List<BearsPark_GoldCardBean>> goldList = new List<List<BearsPark_GoldCardBean>>
	{
		Gold(1, 6, 4, 2),
		Gold(2, 6, 4, 2),
		Gold(3, 6, 4, 2),
		Gold(4, 6, 4, 2),
		Gold(5, 10, 7, 4),
		Gold(6, 8, 5, 3),
		Gold(7, 8, 5, 3),
		Gold(8, 8, 5, 3),
		Gold(9, 8, 5, 3),
		Gold(10, 8, 5, 3),
	};

	static BearsPark_CardBean Card(int type, int score, int bearType, params int[] xys)
	{
		BearsPark_CardBean card = new BearsPark_CardBean { type = type, score = score, bearType = bearType };
		for (int i = 0; i < xys.Length; i += 2)
			card.pices.Add(new BearsPark_CardPiceBean { xy = new int[] { xys[i], xys[i + 1] } });
		return card;
	}

	static BearsPark_MapBean Map(int type, params string[] rows)
	{
		BearsPark_MapBean map = new BearsPark_MapBean { type = type };
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
				map.pices.Add(new BearsPark_MapPiceBean { xy = new int[] { x, y }, actionType = rows[y][x] - '0' });
		return map;
	}

	static List<BearsPark_GoldCardBean> Gold(int type, params int[] scores)
	{
		List<BearsPark_GoldCardBean> list = new List<BearsPark_GoldCardBean>();
		foreach (int score in scores)
			list.Add(new BearsPark_GoldCardBean { type = type, score = score });
		return list;
	}
}
