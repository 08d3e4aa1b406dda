using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stones
{
    /// <summary>
    /// A room message of the game: code, the body as JSON text, and when the server sent it.
    /// </summary>
    [Serializable]
    public class ReceiveMessageBean
    {
        public int code;
        public string body;
        public long timestamp;
    }

    /// <summary>
    /// Gems by colour.
    /// </summary>
    [Serializable]
    public class StonesBean
    {
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public int gold;

        public int allStoneNum()
        {
            return white + blue + green + red + brown + gold;
        }
    }

    /// <summary>
    /// A development card: level 1-3, its colour (fcolor 1-5, 6 any), points, cost, and the east and
    /// honour expansions' marks (special, fnum 2 = counts twice, rcolor = takes two cards of that colour, fortresses).
    /// </summary>
    [Serializable]
    public class CardBean
    {
        public int id;
        public int level;
        public int fcolor;
        public int score;
        public int special;
        public int fnum;
        public int rcolor;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public List<int> fortresses = new List<int>();

        public int stonesNeed()
        {
            return white + blue + green + red + brown;
        }
    }

    /// <summary>
    /// A noble: the cards it asks for and its points. userid is -1 on the table, the owner once reserved.
    /// </summary>
    [Serializable]
    public class NobleCardBean
    {
        public int id;
        public int score;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public int userid = -1;
    }

    /// <summary>
    /// A city of the city expansion: the cards and points it asks for; any = cards of any one colour.
    /// </summary>
    [Serializable]
    public class CityCardBean
    {
        public int id;
        public int score;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public int any;
    }

    /// <summary>
    /// A skill card of the trade-way expansion: its id (PlayerSkill) and the cards it asks for.
    /// </summary>
    [Serializable]
    public class SkillCardBean
    {
        public int id;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
    }

    /// <summary>
    /// The decks by level, and the east decks.
    /// </summary>
    [Serializable]
    public class CardListBean
    {
        public List<CardBean> levelOne;
        public List<CardBean> levelTwo;
        public List<CardBean> levelThree;
        public List<CardBean> levelOneEast;
        public List<CardBean> levelTwoEast;
        public List<CardBean> levelThreeEast;
    }

    /// <summary>
    /// The table as dealt or synced. The lists are left null: a sync with none of them tells of a room that is gone.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public CardListBean cardList;
        public StonesBean chips;
        public List<NobleCardBean> nobleList;
        public List<CityCardBean> cityList;
        public List<SkillCardBean> skillList;
        public List<CardBean> frontCard;
    }

    /// <summary>
    /// A full sync: the table, the players, whose turn it is and what he is asked to do.
    /// </summary>
    public class SynData
    {
        public string msg;
        public GameData game;
        public int firstseat;
        public List<PlayerData> players;
        public PlayerBean player;
        public int newFillCardIndex;
        public int action;
        public int timeout;
    }

    /// <summary>
    /// One player in a sync.
    /// </summary>
    public class PlayerData
    {
        public int userid;
        public int seatnum;
        public int score;
        public int fortresses;
        public StonesBean chips;
        public List<NobleCardBean> nobleList;
        public List<NobleCardBean> bookNoble;
        public List<CardBean> book;
        public List<CardBean> white;
        public List<CardBean> blue;
        public List<CardBean> green;
        public List<CardBean> red;
        public List<CardBean> brown;
        public List<CardBean> goldGroup;
        public List<int> skillList = new List<int>();
    }

    /// <summary>
    /// A player: who sits where, and what he holds.
    /// </summary>
    public class PlayerBean
    {
        public int userid;
        public int seatnum;
        public int score;
        public int fortressNum;
        public int exp;
        public int gold;
        public int standings;
        public string nickname;
        public string iconurl;
        public bool isready;
        public bool isonline;
        public bool isvip;
        public bool isGetCityCard;
        public StonesBean stones;
        public List<CardBean> whiteCards;
        public List<CardBean> blueCards;
        public List<CardBean> greenCards;
        public List<CardBean> redCards;
        public List<CardBean> brownCards;
        public List<CardBean> goldCards;
        public List<CardBean> wanteds;
        public List<NobleCardBean> nobles;
        public List<NobleCardBean> orderNoble;
        public List<CityCardBean> citys = new List<CityCardBean>();
        public List<int> playerSkillList = new List<int>();
    }

    /// <summary>
    /// A move, as the client sends it and the server replays it.
    /// </summary>
    public class ChooseResult
    {
        public int userid;
        public int action;
        public int cardid;
        public int id;
        public int gold;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public int ccolor;
        public int removefortressid;
        public int reject;
        public bool isrobot;
        public bool free;
        public string level;
    }

    /// <summary>
    /// The end of an online game: the ranking and how long it took.
    /// </summary>
    public class GameOverData
    {
        public int surrenderPlayerId;
        public int gamecosttime;
        public int countor;
        public List<PlayerBean> playerlist;
    }

    /// <summary>
    /// A surrender request and the time left until it is allowed.
    /// </summary>
    public class SurrenderBean
    {
        public int playerId;
        public int leftTime;
    }

    /// <summary>
    /// What a player has picked this turn and has not yet played.
    /// </summary>
    public class UserActionBean
    {
        public bool hasPost;
        public bool isWanted;
        public bool isOrder;
        public bool boxOpened;
        public int pasteColor;
        public int indexOrder;
        public int index_click = -1;
        public GameObject card_click;
        public GameObject stone_gold;
        public Vector3 position_click;
        public List<GameObject> stones_click = new List<GameObject>();
        public List<GameObject> stones_pull = new List<GameObject>();
        public List<GameObject> orders = new List<GameObject>();
    }
}
