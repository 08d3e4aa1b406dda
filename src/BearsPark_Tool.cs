using System;
using System.Collections.Generic;

/// <summary>
/// BearsPark's board rules: turning a tile, laying a park area, covering cells with a tile, and the achievements and
/// full park areas a player has reached.
/// </summary>
public static class BearsPark_Tool
{
	/// <summary>
	/// Turns the tile's cells about its first cell: rotateIndex 0-3 quarter turns, 4-7 the same after flipping it.
	/// </summary>
	public static void ChangeCardBeanForRotateCard(BearsPark_CardBean cardBean, int rotateIndex)
	{
		foreach (BearsPark_CardPiceBean piceBean in cardBean.pices)
			piceBean.xy = RotateXy(piceBean.xy, rotateIndex);
	}

	public static int[] RotateXy(int[] xy, int rotateIndex)
	{
		int x = rotateIndex >= 4 ? -xy[0] : xy[0], y = xy[1];
		for (int i = 0; i < rotateIndex % 4; i++)
		{
			int t = x;
			x = -y;
			y = t;
		}
		return new int[] { x, y };
	}

	/// <summary>
	/// Lays the park area at placeXy (in areas): its cells get their place in the park.
	/// </summary>
	public static void ChangeMapBeanForAddMap(BearsPark_MapBean mapBean, int[] placeXy)
	{
		foreach (BearsPark_MapPiceBean piceBean in mapBean.pices)
			piceBean.mapXy = new int[] { placeXy[0] * 4 + piceBean.xy[0], placeXy[1] * 4 + piceBean.xy[1] };
	}

	/// <summary>
	/// The park's cell at xy, or null.
	/// </summary>
	public static BearsPark_MapPiceBean GetMapPice(BearsPark_PlayerBean playerBean, int x, int y)
	{
		foreach (BearsPark_MapPiceBean piceBean in playerBean.allMapPices)
			if (piceBean.mapXy[0] == x && piceBean.mapXy[1] == y)
				return piceBean;
		return null;
	}

	/// <summary>
	/// Covers the park's cells under the (already turned) tile with its first cell at xy; returns the cells covered.
	/// </summary>
	public static List<BearsPark_MapPiceBean> PlayerPutACard(BearsPark_PlayerBean playerBean, BearsPark_CardBean cardBean, int[] xy)
	{
		List<BearsPark_MapPiceBean> covered = new List<BearsPark_MapPiceBean>();
		foreach (BearsPark_CardPiceBean piceBean in cardBean.pices)
		{
			BearsPark_MapPiceBean mapPice = GetMapPice(playerBean, xy[0] + piceBean.xy[0], xy[1] + piceBean.xy[1]);
			if (mapPice != null && !mapPice.filled)
			{
				mapPice.filled = true;
				covered.Add(mapPice);
			}
		}
		return covered;
	}

	/// <summary>
	/// Hands each achievement the player reached and does not hold yet, while its pile lasts, to onReceive with
	/// the tiles and park areas that reach it. 1-4: three placed tiles of that green type; 5: a house of each
	/// bear; 6: three houses of one bear; 7: two enclosures; 8: an enclosure and a house of the same bear; 9: two
	/// full park areas; 10: four park areas.
	/// </summary>
	public static void JudgePlayerReceiveAGoldCard(BearsPark_PlayerBean playerBean, List<List<BearsPark_GoldCardBean>> goldCardBeansList, Action<int, List<BearsPark_CardBean>, List<BearsPark_MapBean>> onReceive)
	{
		for (int i = 0; i < goldCardBeansList.Count; i++)
		{
			List<BearsPark_GoldCardBean> golds = goldCardBeansList[i];
			if (golds.Count == 0 || playerBean.goldCards.Exists(g => g.type == golds[0].type))
				continue;
			List<BearsPark_CardBean> cards = new List<BearsPark_CardBean>();
			List<BearsPark_MapBean> maps = new List<BearsPark_MapBean>();
			if (ReachGold(playerBean, golds[0].type, cards, maps))
				onReceive(i, cards, maps);
		}
	}

	static bool ReachGold(BearsPark_PlayerBean playerBean, int type, List<BearsPark_CardBean> cards, List<BearsPark_MapBean> maps)
	{
		List<BearsPark_CardBean> placed = playerBean.finishedCards;
		switch (type)
		{
			case 1: case 2: case 3: case 4:
				cards.AddRange(placed.FindAll(c => c.type == type));
				return cards.Count >= 3;
			case 5:
				for (int t = 5; t <= 8; t++)
				{
					BearsPark_CardBean house = placed.Find(c => c.type == t);
					if (house == null)
						return false;
					cards.Add(house);
				}
				return true;
			case 6:
				for (int t = 5; t <= 8; t++)
					if (placed.FindAll(c => c.type == t).Count >= 3)
					{
						cards.AddRange(placed.FindAll(c => c.type == t));
						return true;
					}
				return false;
			case 7:
				cards.AddRange(placed.FindAll(c => c.type > (int)CardType8.HouseWWX));
				return cards.Count >= 2;
			case 8:
				foreach (BearsPark_CardBean fence in placed.FindAll(c => c.type > (int)CardType8.HouseWWX))
				{
					BearsPark_CardBean house = placed.Find(c => c.type > (int)CardType8.RiverHPX && c.type <= (int)CardType8.HouseWWX && c.bearType == fence.bearType);
					if (house != null)
					{
						cards.Add(fence);
						cards.Add(house);
						return true;
					}
				}
				return false;
			case 9:
				maps.AddRange(playerBean.finishedMaps.FindAll(m => m.isFull));
				return maps.Count >= 2;
			default:
				maps.AddRange(playerBean.finishedMaps);
				return maps.Count >= 4;
		}
	}

	/// <summary>
	/// Hands each of the player's park areas that has just become full (every cell but the pit covered) to onFinish.
	/// </summary>
	public static void JudgePlayerFinishAMap(BearsPark_PlayerBean playerBean, Action<BearsPark_MapBean> onFinish)
	{
		foreach (BearsPark_MapBean mapBean in playerBean.finishedMaps)
		{
			if (mapBean.isFull)
				continue;
			if (mapBean.pices.TrueForAll(p => p.filled || p.actionType == (int)MapPiceActionType.SignScoreCard))
			{
				mapBean.isFull = true;
				onFinish(mapBean);
			}
		}
	}
}
