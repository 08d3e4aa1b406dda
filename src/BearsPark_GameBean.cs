using System.Collections.Generic;

/// <summary>
/// The table: the tile piles by kind, the two piles of park areas, the bear statues and the achievement piles.
/// </summary>
public class BearsPark_GameBean
{
	public List<BearsPark_CardBean> wcCards, playgrounds, foodStreets, rivers, houses_bjx, houses_xm, houses_gbx, houses_wwx, fences;
	public List<BearsPark_MapBean> maps1, maps2;
	public List<BearsPark_ScoreCardBean> scoreCards;
	public List<List<BearsPark_GoldCardBean>> goldCardBeansList;
}

/// <summary>
/// A reconnect snapshot (code Recover): the turn, what the current player may still do, the table and the players.
/// </summary>
public class BearsPark_RecoverBean : AlvaraBaseRecoverBean
{
	public int seatNum;
	public int currentPlayerId;
	public int actionType;
	public bool isTimeOut;
	public bool needPutMap;
	public List<int> coveredResources;
	public BearsPark_GameBean gameBean;
	public List<BearsPark_PlayerBean> playerBeans;
}

/// <summary>
/// One line of the ranking.
/// </summary>
public class BearsPark_GameOverPlayerBean
{
	public int playerId, seatNum, score, addExp, addGold, addStanding, sortnum;
	public bool isVip, isEscape;
	public string nickname, iconUrl;
	public List<string> skinUrlList;
}

/// <summary>
/// The game-over body (code 125): the players in rank order.
/// </summary>
public class BearsPark_GameOverBean : AlvaraBaseGameOverBean
{
	public List<BearsPark_GameOverPlayerBean> players;
}
