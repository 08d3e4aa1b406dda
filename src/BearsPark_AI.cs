using System.Collections.Generic;

/// <summary>
/// The robots' choices: where to lay a tile (the most covered rewards, then the most points, then the most cells)
/// and where to lay a new park area (beside the park).
/// </summary>
public static class BearsPark_AI
{
	/// <summary>
	/// The best laying of one of the tiles the player holds, or null when none fits.
	/// </summary>
	public static BearsPark_ActionBean ComputPutACard(BearsPark_PlayerBean playerBean)
	{
		List<BearsPark_CardBean> held = new List<BearsPark_CardBean>(playerBean.cards_fence);
		foreach (List<BearsPark_CardBean> cards in new[] { playerBean.cards_wc, playerBean.cards_playerground, playerBean.cards_foodStreet, playerBean.cards_river, playerBean.cards_bjx, playerBean.cards_xm, playerBean.cards_gbx, playerBean.cards_wwx })
			if (cards.Count > 0)
				held.Add(cards[0]);
		Dictionary<long, BearsPark_MapPiceBean> park = Park(playerBean);
		BearsPark_ActionBean best = null;
		int bestValue = -1;
		foreach (BearsPark_CardBean cardBean in held)
		{
			ForEachFit(park, cardBean, (rotateIndex, xy, covered) =>
			{
				int value = cardBean.score * 10 + cardBean.pices.Count;
				foreach (BearsPark_MapPiceBean piceBean in covered)
					if (piceBean.actionType != 0)
						value += 100;
				if (value > bestValue)
				{
					bestValue = value;
					best = PutACardAction(playerBean, cardBean, rotateIndex, xy);
				}
				return false;
			});
		}
		return best;
	}

	/// <summary>
	/// A laying of the tile in any of its turns, or null when it fits nowhere in the player's park.
	/// </summary>
	public static BearsPark_ActionBean JudgeCardAllDirectionToPut(BearsPark_PlayerBean playerBean, BearsPark_CardBean cardBean)
	{
		BearsPark_ActionBean action = null;
		ForEachFit(Park(playerBean), cardBean, (rotateIndex, xy, covered) =>
		{
			action = PutACardAction(playerBean, cardBean, rotateIndex, xy);
			return true;
		});
		return action;
	}

	/// <summary>
	/// Lays the held park area of mapType at the first free place beside the player's park areas.
	/// </summary>
	public static BearsPark_ActionBean ComputPutMap(BearsPark_PlayerBean playerBean, int mapType)
	{
		int[][] sides = { new[] { 1, 0 }, new[] { 0, 1 }, new[] { -1, 0 }, new[] { 0, -1 } };
		foreach (BearsPark_MapBean mapBean in playerBean.finishedMaps)
			foreach (int[] side in sides)
			{
				int[] placeXy = { mapBean.placeXy[0] + side[0], mapBean.placeXy[1] + side[1] };
				if (!playerBean.finishedMaps.Exists(m => m.placeXy[0] == placeXy[0] && m.placeXy[1] == placeXy[1]))
					return new BearsPark_ActionBean { isrobot = true, isRobort = true, playerId = playerBean.playerId, seatNum = playerBean.seatNum, actionType = (int)DamnitAPlaceActionType.PutAMap, mapType = mapType, xy = placeXy };
			}
		return null;
	}

	static BearsPark_ActionBean PutACardAction(BearsPark_PlayerBean playerBean, BearsPark_CardBean cardBean, int rotateIndex, int[] xy)
	{
		return new BearsPark_ActionBean { isrobot = true, isRobort = true, playerId = playerBean.playerId, seatNum = playerBean.seatNum, actionType = (int)DamnitAPlaceActionType.PutACard, cardType = cardBean.type, cardRotateIndex = rotateIndex, xy = xy };
	}

	static long Key(int x, int y)
	{
		return ((long)x << 32) ^ (uint)y;
	}

	// The park's free cells (pits left out), by place.
	static Dictionary<long, BearsPark_MapPiceBean> Park(BearsPark_PlayerBean playerBean)
	{
		Dictionary<long, BearsPark_MapPiceBean> park = new Dictionary<long, BearsPark_MapPiceBean>();
		foreach (BearsPark_MapPiceBean piceBean in playerBean.allMapPices)
			if (!piceBean.filled && piceBean.actionType != (int)MapPiceActionType.SignScoreCard)
				park[Key(piceBean.mapXy[0], piceBean.mapXy[1])] = piceBean;
		return park;
	}

	// Calls fit for each turn and place where the tile lies on free cells only, until fit returns true.
	static void ForEachFit(Dictionary<long, BearsPark_MapPiceBean> park, BearsPark_CardBean cardBean, System.Func<int, int[], List<BearsPark_MapPiceBean>, bool> fit)
	{
		List<BearsPark_MapPiceBean> anchors = new List<BearsPark_MapPiceBean>(park.Values);
		for (int rotateIndex = 0; rotateIndex < 8; rotateIndex++)
		{
			List<int[]> xys = cardBean.pices.ConvertAll(p => BearsPark_Tool.RotateXy(p.xy, rotateIndex));
			foreach (BearsPark_MapPiceBean anchor in anchors)
			{
				List<BearsPark_MapPiceBean> covered = new List<BearsPark_MapPiceBean>();
				foreach (int[] p in xys)
				{
					if (!park.TryGetValue(Key(anchor.mapXy[0] + p[0], anchor.mapXy[1] + p[1]), out BearsPark_MapPiceBean piceBean))
						break;
					covered.Add(piceBean);
				}
				if (covered.Count == xys.Count && fit(rotateIndex, new int[] { anchor.mapXy[0], anchor.mapXy[1] }, covered))
					return;
			}
		}
	}
}
