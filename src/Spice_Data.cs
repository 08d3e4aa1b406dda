/*
 * Defines the serializable state of a game: the table with its draw piles, face-up cards and
 * coins; each player's spices and cards; actions; recovery snapshots; room members and results. It
 * also defines constant classes for card function, card type and spice colour. Spice_TableData
 * deals cards at random, without replacement, from piles copied out of the card helper.
 * Spice_SpiceGroup stores counts per colour and maps a position in a row of tokens to its colour,
 * in the order yellow, red, green, brown.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Face-up trader cards carry the spices paid onto them; the piles hold the IDs still to be drawn.
/// </summary>
[Serializable]
public class Spice_TableData
{
    public int goldCoinNum;
    public int silverCoinNum;
    public List<int> traderCardPile = new List<int>();
    public List<int> scoreCardPile = new List<int>();
    public List<Spice_TableTraderCardData> traderCards = new List<Spice_TableTraderCardData>();
    public List<int> scoreCards = new List<int>();

    /// <summary>
    /// The piles are copies of the card helper's lists, so drawing leaves the catalogue whole.
    /// </summary>
    public void InitData(int totalPlayerNum)
    {
        // Needs Spice_CardHelper.InitCards to have run first; otherwise the getter returns null
        // and the List constructor throws ArgumentNullException.
        this.traderCardPile = new List<int>(Spice_CardHelper.Instance().GetCommonTraderCards());
        this.scoreCardPile = new List<int>(Spice_CardHelper.Instance().GetScoreCards());
        goldCoinNum = 0;
        silverCoinNum = 0;
        traderCards.Clear();
        scoreCards.Clear();
        // Six trader cards and five score cards are dealt face up, or fewer if a pile runs short.
        traderCards.AddRange(GetRandomTraderCards(6));
        scoreCards.AddRange(GetRandomScoreCards(5));
        // Two coins of each kind per player; for example, 3 players gives 6 gold and 6 silver.
        goldCoinNum = totalPlayerNum * 2;
        silverCoinNum = totalPlayerNum * 2;
    }

    /// <summary>
    /// Removes the face-up entries with this ID, then draws one replacement whether or not a match
    /// was found. Nothing is added once the pile is empty.
    /// </summary>
    public void TakeTurnTraderCard(int cardid)
    {
        for (int i = 0; i < traderCards.Count; i++)
        {
            if (traderCards[i].ID == cardid)
            {
                traderCards.RemoveAt(i);
            }
        }
        traderCards.AddRange(GetRandomTraderCards(1));
    }

    public void TakeTurnScoreCard(int cardid)
    {
        for (int i = 0; i < scoreCards.Count; i++)
        {
            if (scoreCards[i] == cardid)
            {
                scoreCards.RemoveAt(i);
            }
        }
        scoreCards.AddRange(GetRandomScoreCards(1));
    }

    /// <summary>
    /// Each draw removes the card from the pile, so it cannot be dealt twice. The result has fewer
    /// than num cards when the pile runs out, and each new card starts with no spices paid onto it.
    /// </summary>
    public List<Spice_TableTraderCardData> GetRandomTraderCards(int num)
    {
        List<Spice_TableTraderCardData> traderCards = new List<Spice_TableTraderCardData>();
        for (int i = 0; i < num; i++)
        {
            if (traderCardPile.Count > 0)
            {
                int index = Spice_Tools.Random(0, traderCardPile.Count);
                Spice_TableTraderCardData tableTraderCardData = new Spice_TableTraderCardData();
                tableTraderCardData.ID = traderCardPile[index];
                traderCards.Add(tableTraderCardData);
                traderCardPile.RemoveAt(index);
            }
        }
        return traderCards;
    }

    /// <summary>
    /// The same drawing rule as for trader cards, but the result holds bare score card IDs.
    /// </summary>
    public List<int> GetRandomScoreCards(int num)
    {
        List<int> scoreCards = new List<int>();
        for (int i = 0; i < num; i++)
        {
            if (scoreCardPile.Count > 0)
            {
                int index = Spice_Tools.Random(0, scoreCardPile.Count);
                scoreCards.Add(scoreCardPile[index]);
                scoreCardPile.RemoveAt(index);
            }
        }
        return scoreCards;
    }
}

[Serializable]
public class Spice_TableTraderCardData
{
    public int ID;
    /// <summary>
    /// A list of spice values for this card; the two-argument constructor stores the caller's list
    /// itself, so later changes by the caller show here.
    /// </summary>
    public List<int> paySpiceOnCardList = new List<int>();

    public Spice_TableTraderCardData()
    {

    }

    public Spice_TableTraderCardData(int ID)
    {
        this.ID = ID;
    }

    public Spice_TableTraderCardData(int ID, List<int> paySpiceOnCardList)
    {
        this.ID = ID;
        this.paySpiceOnCardList = paySpiceOnCardList;
    }
};

/// <summary>
/// Filled by Spice_CardHelper.ParseCardData. function is compared with the Spice_CardFunction
/// constants, and the two content strings are kept as raw text.
/// </summary>
public class Spice_CardData
{
    public int ID;
    public int function;
    public int type;
    public int num;
    public string content1;
    public string content2;
    public int designid;

    public Spice_CardData()
    {

    }
}

[Serializable]
public class Spice_PlayerData
{
    public string nickName;
    public int userid;
    public string iconUrl;
    public List<string> skinUrlList;
    public int seatNum;
    public bool isvip;
    public int actionNo;
    public int goldCoin;
    public int silverCoin;
    public int score;
    public Spice_SpiceGroup spiceGroup = new Spice_SpiceGroup();
    public List<int> traderCards = new List<int>();
    public List<int> usedTraderCards = new List<int>();
    public List<int> scoreCards = new List<int>();

    public Spice_PlayerData()
    {

    }
}

/// <summary>
/// Spice counts per colour; the field order matches the Spice_SpiceType values 0 to 3.
/// </summary>
[Serializable]
public class Spice_SpiceGroup
{
    public int yellow_num;
    public int red_num;
    public int green_num;
    public int brown_num;

    public Spice_SpiceGroup()
    {

    }

    /// <summary>
    /// Treats the spices as a row with all yellows first, then reds, greens and browns. For
    /// example, yellow 2, red 1, green 0, brown 3 gives indexes 0 and 1 yellow, 2 red, 3 to 5
    /// brown, and 6 or more -1. A negative index returns 0.
    /// </summary>
    public int GetSpiceTypeByIndex(int index)
    {
        if (index < yellow_num)
        {
            return 0;
        }
        else if (index < yellow_num + red_num)
        {
            return 1;
        }
        else if (index < yellow_num + red_num + green_num)
        {
            return 2;
        }
        else if (index < yellow_num + red_num + green_num + brown_num)
        {
            return 3;
        }
        return -1;
    }

    public int GetTotalNum()
    {
        return yellow_num + red_num + green_num + brown_num;
    }
}

public class Spice_RoomMemberData
{
    public string nickName;
    public int userid;
    public string iconUrl;
    public List<string> skinUrlList;
    public int seatNum;
    public int level;
    public bool readyStatus;
    public bool offLine;
    public bool speakStatus;
    public bool isvip;
    public Spice_UserGameData userGameData;
    public string title = string.Empty;
    public int voiceMemberID = -1;
}

public class Spice_UserGameData
{
    public int gameid;
    public int userid;
    public string gamename;
    public string gameiconurl;
    public int score;
    public int exp;
    public int level;
    public int totalbout;
    public int winbout;
    public int losebout;
    public int escapebout;
    public int standings;
    public bool unlocked;

    public Spice_UserGameData()
    {

    }
}

public class Spice_PlayerResultClient
{
    public int userid;
    public int addGold;
    public int addStanding;
    public int addExp;
    public string avatarUrl;
    public string nickname;
    public int sortnum;
    public int iswin;
    public int score;
    public int seatnum;

    public Spice_PlayerResultClient()
    {

    }
}

/// <summary>
/// A snapshot of table, players, turn and remaining time, used to rebuild a game in progress.
/// </summary>
public class Spice_GameRecoverData
{
    public int currentPlayerId;
    public Spice_TableData tableData;
    public List<Spice_PlayerData> playerDataList;
    public int timeLeft;
    public int nowMsgCode;
    public bool isMovie;
    public int roundNum;

    public Spice_GameRecoverData()
    {

    }
}

[Serializable]
public class Spice_ActionData
{
    /// <summary>
    /// upgradeSpiceGroup lists each colour change with its count; coinNo and transformTimes hold
    /// single values for the action.
    /// </summary>
    public int actionid;
    public int cardid;
    public Spice_TableData tableData;
    public List<Spice_UpgradeSpice> upgradeSpiceGroup;
    public int coinNo;
    public int transformTimes;

    public Spice_ActionData()
    {

    }
}

[Serializable]
public class Spice_UpgradeSpice
{
    public int fromSpiceType;
    public int toSpiceType;
    public int upgradeTimes;

    public Spice_UpgradeSpice()
    {

    }

    public Spice_UpgradeSpice(int fromSpiceType, int toSpiceType, int upgradeTimes)
    {
        this.fromSpiceType = fromSpiceType;
        this.toSpiceType = toSpiceType;
        this.upgradeTimes = upgradeTimes;
    }
}

public class Spice_SelectRobotItem
{
    public int robotNum;
    public bool canSelect;
    public bool needVip;
    public string clickedMessage = string.Empty;
}

/// <summary>
/// Matches the second field of each card record and decides which list InitCards adds the card to.
/// </summary>
public class Spice_CardFunction
{
    public const int Origin = 0;
    public const int Common = 1;
    public const int Score = 2;
}

public class Spice_CardType
{
    public const int Produce = 0;
    public const int Upgrade = 1;
    public const int Transform = 2;
    public const int Score = 3;
}

/// <summary>
/// The same values serve as the type digit in GetSpiceGroup strings and as the result of
/// GetSpiceTypeByIndex; None matches the -1 returned for an index past the end.
/// </summary>
public class Spice_SpiceType
{
    public const int None = -1;
    public const int Yellow = 0;
    public const int Red = 1;
    public const int Green = 2;
    public const int Brown = 3;
}
