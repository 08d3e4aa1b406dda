using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The Dominion match as the server last sent it, on the scene's "Root". The room messages come in
/// through ReceiveMessage: the state of the table (CODE_STATE), a question to this player about a
/// card another played (CODE_ASK) and a row of revealed cards to choose from (CODE_REVEAL). The
/// cards read it to know what the user may do; Dominion_GameProcedure lays it out.
/// </summary>
public class Dominion_Data : MonoBehaviour
{
    // The server's codes are not in the code: these follow NetSendMsgDominion's 301-303.
    public const int CODE_STATE = 311;
    public const int CODE_ASK = 312;
    public const int CODE_REVEAL = 313;

    public static Dominion_RunMode runMode = Dominion_RunMode.Play;
    static Dominion_Data instance;

    public int NowActionUserid;
    public Dominion_PlayerData NowActionPlayerData;
    public List<Dominion_PlayerData> playerDataList = new List<Dominion_PlayerData>();
    /// <summary>
    /// The supply's piles: card code to the cards left.
    /// </summary>
    public Dictionary<int, int> cardNumDic = new Dictionary<int, int>();

    public bool TimeoutFlag;
    public bool isOpenInteraction;
    public bool isEndAction;
    public bool isNeedSelectCard;
    public bool isCardBuyClose;
    public bool iswangzuo;
    public bool islastwangzuocard;
    public bool isjiachenplay;

    public int actionNum;
    public int buyNum;
    public int goldNum;
    public int canSelectCardNum;
    public int cardAddGoldNum;
    public int cardGetCardCode;
    public int zhixingCardCode;
    public int sentryHandledCount;

    public List<LibraryCard> libraryCardList = new List<LibraryCard>();
    public List<int> libraryReadyCardList = new List<int>();

    public static Dominion_Data Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A room message for the game, from NetRecvMsgDominion.
    /// </summary>
    public void ReceiveMessage(string message)
    {
        MessageBaseBean msg = JsonMapper.ToObject<MessageBaseBean>(message);
        Dominion_GameProcedure pro = GameObject.Find("Canvas").GetComponent<Dominion_GameProcedure>();
        switch (msg.code)
        {
            case CODE_STATE:
            case NetManager.CODE_DATA_SYNC:
                SetGameData(JsonMapper.ToObject<Dominion_GameDataBean>(msg.body));
                pro.RefreshTable();
                break;
            case CODE_ASK:
                Dominion_AskBean ask = JsonMapper.ToObject<Dominion_AskBean>(msg.body);
                zhixingCardCode = ask.cardcode;
                canSelectCardNum = ask.selectnum;
                isOpenInteraction = IsPlayer();
                pro.Ask(ask);
                break;
            case CODE_REVEAL:
                Dominion_RevealBean reveal = JsonMapper.ToObject<Dominion_RevealBean>(msg.body);
                zhixingCardCode = reveal.cardcode;
                isNeedSelectCard = reveal.isneedselect;
                sentryHandledCount = reveal.handledcount;
                isOpenInteraction = IsPlayer();
                pro.Reveal(reveal);
                break;
        }
    }

    void SetGameData(Dominion_GameDataBean data)
    {
        NowActionUserid = data.nowActionUserid;
        actionNum = data.actionNum;
        buyNum = data.buyNum;
        goldNum = data.goldNum;
        isEndAction = data.isEndAction;
        iswangzuo = data.iswangzuo;
        islastwangzuocard = data.islastwangzuocard;
        isjiachenplay = data.isjiachenplay;
        playerDataList = data.players;
        NowActionPlayerData = GetPlayerData(NowActionUserid);
        cardNumDic.Clear();
        foreach (Dominion_PileBean pile in data.piles)
            cardNumDic[pile.cardcode] = pile.cardnum;
        isOpenInteraction = IsPlayer() && NowActionUserid == NetManager.Instance().userData.userid;
        TimeoutFlag = false;
        isCardBuyClose = false;
        isNeedSelectCard = false;
        zhixingCardCode = 0;
        cardGetCardCode = 0;
        cardAddGoldNum = 0;
    }

    static bool IsPlayer()
    {
        return runMode == Dominion_RunMode.Play || runMode == Dominion_RunMode.AI;
    }

    public Dominion_PlayerData GetPlayerData(int userid)
    {
        return playerDataList.Find(p => p.userid == userid);
    }

    int CountHandCards(int userid, System.Predicate<CardBean> match)
    {
        Dominion_PlayerData player = GetPlayerData(userid);
        if (player == null)
            return 0;
        return player.handCardList.FindAll(code => match(CardBean.GetCardBean(code))).Count;
    }

    public bool CheckPlayerHasActionCard(int userid)
    {
        return CheckPlayerHasActionCardCount(userid) > 0;
    }

    public int CheckPlayerHasActionCardCount(int userid)
    {
        return CountHandCards(userid, c => c.cardtype == (int)CardType.Action);
    }

    public bool CheckPlayerHasCopperCard(int userid)
    {
        return CountHandCards(userid, c => c.cardcode == (int)CardKind.Copper) > 0;
    }

    public bool CheckPlayerHasGoldCard(int userid)
    {
        return CountHandCards(userid, c => c.cardtype == (int)CardType.Gold) > 0;
    }

    /// <summary>
    /// The number of the supply's piles that are empty.
    /// </summary>
    public int CheckNumberOfCardsNumEquelZero()
    {
        int count = 0;
        foreach (int num in cardNumDic.Values)
            if (num <= 0)
                count++;
        return count;
    }

    public int GetCardNumWithCardCode(int cardcode)
    {
        int num;
        return cardNumDic.TryGetValue(cardcode, out num) ? num : 0;
    }

    public void SetCardNumWithCardCode(int cardcode, int num)
    {
        cardNumDic[cardcode] = num;
    }
}

/// <summary>
/// A player's cards: in hand, in his deck (top first) and in his discard pile.
/// </summary>
public class Dominion_PlayerData
{
    public int userid;
    public List<int> handCardList = new List<int>();
    public List<int> readyCardList = new List<int>();
    public List<int> abandonCardList = new List<int>();
}

/// <summary>
/// One pile of the supply.
/// </summary>
public class Dominion_PileBean
{
    public int cardcode;
    public int cardnum;
}

/// <summary>
/// The state of the table (CODE_STATE): whose turn, his actions, buys and gold, the players' cards
/// and the supply.
/// </summary>
public class Dominion_GameDataBean
{
    public int nowActionUserid;
    public int actionNum;
    public int buyNum;
    public int goldNum;
    public bool isEndAction;
    public bool iswangzuo;
    public bool islastwangzuocard;
    public bool isjiachenplay;
    public List<Dominion_PlayerData> players = new List<Dominion_PlayerData>();
    public List<Dominion_PileBean> piles = new List<Dominion_PileBean>();
}

/// <summary>
/// A question to this player about a card (CODE_ASK): the hand's phase (HandCardStatus) while he
/// answers and how many cards he may choose.
/// </summary>
public class Dominion_AskBean
{
    public int cardcode;
    public int handcardstatus;
    public int selectnum;
}

/// <summary>
/// Cards revealed for a card (CODE_REVEAL): the Sentry's two, the Harbinger's discard pile, or others
/// to discard; whether this player chooses among them, and which of the Sentry's choices he is at
/// (0: which to trash, 1: which to take off).
/// </summary>
public class Dominion_RevealBean
{
    public int cardcode;
    public List<int> cards = new List<int>();
    public bool isneedselect;
    public int handledcount;
}
