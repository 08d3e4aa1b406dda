using System.Collections.Generic;

/// <summary>
/// A BearsPark player: the tiles he holds by kind, the tiles he placed, his park areas and their cells, his
/// achievements, bear statues and score.
/// </summary>
public class BearsPark_PlayerBean : AlvaraBasePlayerBean
{
	public int score;
	public List<BearsPark_CardBean> finishedCards, cards_wc, cards_playerground, cards_foodStreet, cards_river, cards_bjx, cards_xm, cards_gbx, cards_wwx, cards_fence;
	public List<BearsPark_MapBean> finishedMaps, maps;
	public List<BearsPark_MapPiceBean> allMapPices;
	public List<BearsPark_GoldCardBean> goldCards;
	public List<BearsPark_ScoreCardBean> scoreCards;

	public BearsPark_PlayerBean()
	{
		finishedCards = new List<BearsPark_CardBean>();
		cards_wc = new List<BearsPark_CardBean>();
		cards_playerground = new List<BearsPark_CardBean>();
		cards_foodStreet = new List<BearsPark_CardBean>();
		cards_river = new List<BearsPark_CardBean>();
		cards_bjx = new List<BearsPark_CardBean>();
		cards_xm = new List<BearsPark_CardBean>();
		cards_gbx = new List<BearsPark_CardBean>();
		cards_wwx = new List<BearsPark_CardBean>();
		cards_fence = new List<BearsPark_CardBean>();
		finishedMaps = new List<BearsPark_MapBean>();
		maps = new List<BearsPark_MapBean>();
		allMapPices = new List<BearsPark_MapPiceBean>();
		goldCards = new List<BearsPark_GoldCardBean>();
		scoreCards = new List<BearsPark_ScoreCardBean>();
	}
}
