/*
 * Keeps the Uno draw pile as a list of card IDs with a read position. IDs 0 to 51 are the four
 * colours with 13 values each, 52 is the general card and 53 the king. GenerateCards builds and
 * shuffles a full deck, and DrawOneCard reads it in order and reshuffles as soon as the last card
 * is read. Online play fills the list from server pushes instead. CouldCastCard checks a card
 * against Uno_GameController's face-up card and chosen colour.
 */
using System.Collections.Generic;

/// <summary>
/// 数据类
/// </summary>
public class Uno_Data
{
    /// <summary>
    /// Index of the last card drawn; -1 means none yet, so the next draw reads index 0.
    /// </summary>
    private int nIndex;

    public const int           MAX_CARD_NUM = 13;                                   // 每种颜色牌的数量
    public const int           DRAW2SKIP_NUM = 10;                                  // 加2/跳牌的数值
    public const int           REVERSE_NUM = 11;                                    // 转向牌的数值
    public const int           SKIP_NUM = 12;                                       // 跳牌的数值
    public const int           CARDID_KING = 53;                                    // 王牌的ID
    public const int           CARDID_GENERAL = 52;                                 // 百搭牌的ID

    public enum CardType
    {
        eBlue,
        eGreen,
        eRed,
        eYellow,
        eGeneral,
        eKing
    }

    public enum CardEffect
    {
        eDraw2,
        eDraw4,
        eDraw6,
        eSkip,
        eUno,
        eNoUno
    }

    private List<int> cardIDList = new List<int>();

    public static string GetColorString(int color)
    {
        switch ((CardType)color)
        {
            case CardType.eBlue:
                return "蓝色";
            case CardType.eGreen:
                return "绿色";
            case CardType.eRed:
                return "红色";
            case CardType.eYellow:
                return "黄色";
            default:
                return string.Empty;
        }
    }

    public static int GetCardColor(int nCardID)
    {
        // IDs below 52 give ID / 13 as the colour, so 30 gives 2, red. 52 gives 4, 53 gives 5 and
        // any higher ID gives -1.
        if (nCardID < CARDID_GENERAL)               return nCardID / MAX_CARD_NUM;
        else if (nCardID == CARDID_GENERAL)         return 4;
        else if (nCardID == CARDID_KING)            return 5;
        else                                        return -1;
    }

    /// <summary>
    /// Builds the 108-card deck. Each colour gets one 0 and two of each value from 1 to 12, which
    /// is 25 per colour and 100 in all; then come four general and four king cards.
    /// </summary>
    private void InitCardIDList(List<int> list)
    {
        list.Clear();
        for (int i = 0; i < (int)CardType.eGeneral; i++)
        {
            for (int j = 0; j < MAX_CARD_NUM; j++)
            {
                list.Add(i * MAX_CARD_NUM + j);
                if (j != 0)
                {
                    list.Add(i * MAX_CARD_NUM + j);
                }
            }
        }
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                list.Add(CARDID_GENERAL + i);
            }
        }
    }

    private void RandomCards()
    {
        int     rIdx    = 0;
        int     old     = 0;
        int     max     = cardIDList.Count;
        for (int i = 0; i < max; i++)
        {
            // Each position is swapped with a random position anywhere in the list. Range's upper
            // bound is exclusive, so rIdx stays a valid index.
            rIdx        = UnityEngine.Random.Range(0, max);
            old         = cardIDList[i];
            cardIDList[i] = cardIDList[rIdx];
            cardIDList[rIdx] = old;
        }
    }

    private void InitRemainCards()
    {
        List<int>           allList    = new List<int>();
        // The new pile starts from a full deck, which is handed to each player's ClearCardInHeap
        // before it replaces cardIDList.
        InitCardIDList(allList);

        List<Uno_Player> players = Uno_GameController.Instance().GetPlayerList();
        for (int i = 0; i < players.Count; i++)
        {
            players[i].ClearCardInHeap(allList);
        }

        cardIDList.Clear();
        cardIDList          = allList;
    }

    /// <summary>
    /// 开局首次发牌时，需要初始化牌的数据
    /// </summary>
    public void GenerateCards()
    {
        nIndex              = -1;
        InitCardIDList(cardIDList);
        RandomCards();
    }

    /// <summary>
    /// 当牌用完后，重新洗牌
    /// </summary>
    public void ShuffleCards()
    {
        nIndex      = -1;
        InitRemainCards();
        RandomCards();
    }

    public int GetFirstRevealCardID(int playerCount)
    {
        // With 4 players dealt 7 each, the reveal position is 28. A general or king there is
        // swapped with the first plain card after it, so the first face-up card is never wild if a
        // plain card follows.
        int index = playerCount * Uno_GameController.Instance().dealCardCount;
        if (cardIDList[index] == CARDID_GENERAL || cardIDList[index] == CARDID_KING)
        {
            for(int i = index + 1; i < cardIDList.Count; i++)
            {
                if (cardIDList[i] != CARDID_GENERAL && cardIDList[i] != CARDID_KING)
                {
                    int tmp = cardIDList[i];
                    cardIDList[i] = cardIDList[index];
                    cardIDList[index] = tmp;
                    break;
                }
            }
        }
        // DrawOneCard reads at nIndex + 1, so the swapped card comes out when exactly that many
        // cards have been drawn since the shuffle.
        int card = DrawOneCard();
        return card;
    }

    /// <summary>
    /// 抽一张牌
    /// </summary>
    public int DrawOneCard()
    {
        int     val     = -1;
        nIndex          += 1;
        // Past the end of the list the result stays -1.
        if (nIndex < cardIDList.Count)
        {
            val         = cardIDList[nIndex];
        }
        // Reading the last card reshuffles at once, so the count reported below is the new pile's
        // size: nIndex is back at -1, which gives cardIDList.Count.
        if (nIndex == cardIDList.Count - 1)
        {
            ShuffleCards();
        }

        Uno_GameController.Instance().RefreshRemainCardCount(cardIDList.Count - nIndex - 1);
        return val;
    }

    public void ClearCardIDList()
    {
        nIndex = -1;
        cardIDList.Clear();
    }

    /// <summary>
    /// 联网模式下，页面逻辑是响应服务器的步骤的。每push一张牌，页面就要发一张牌。
    /// </summary>
    public void PushOneCardFromServer(int cardID)
    {
        // Pushed cards are only appended; nIndex does not move.
        cardIDList.Add(cardID);
    }

    /// <summary>
    /// 根据上家出的牌面，判断自己能否出牌
    /// </summary>
    public bool CouldCastCard(int cardID)
    {
        int         upCard          = Uno_GameController.Instance().curRevealCardID;
        int         upColor         = GetCardColor(upCard);
        int         myColor         = GetCardColor(cardID);
        if (upColor != -1 && myColor != -1)
        {
            if (upColor == (int)CardType.eGeneral || upColor == (int)CardType.eKing)    // 当出牌是王牌或是百搭牌的时候，需要根据约定颜色来看待一下
            {
                // After a general or king, only the chosen colour or another wild card may follow.
                if (Uno_GameController.Instance().onlyColor == myColor)     return true;
                if (myColor == (int)CardType.eGeneral || myColor == (int)CardType.eKing)    return true;
            }
            else
            {
                if (upColor == myColor)                                     return true;
                // Values match across colours: 15 is green 2 and 41 is yellow 2, and both leave 2
                // after % 13.
                if (upCard % MAX_CARD_NUM == cardID % MAX_CARD_NUM)         return true;
                if (myColor == (int)CardType.eGeneral || myColor == (int)CardType.eKing)    return true;
            }
        }
        return false;
    }

    public static string DebugCardID(int cardID)
    {
        string str = string.Empty;
        if (cardID < CARDID_GENERAL)
        {
            // Values 0 to 9 are number cards, 10 is draw two, 11 reverse and 12 skip.
            int num         = cardID % MAX_CARD_NUM;
            int color       = GetCardColor(cardID);
            if (0 <= num && num <= 9)
            {
                str = string.Format("card ID: {0}, >> {1}, {2}", cardID, (CardType)color, num);
            }
            else if (num == DRAW2SKIP_NUM)
            {
                str = string.Format("card ID: {0}, >> {1}, {2}", cardID, (CardType)color, "Draw2");
            }
            else if (num == REVERSE_NUM)
            {
                str = string.Format("card ID: {0}, >> {1}, {2}", cardID, (CardType)color, "Reverse");
            }
            else if (num == SKIP_NUM)
            {
                str = string.Format("card ID: {0}, >> {1}, {2}", cardID, (CardType)color, "Skip");
            }
        }
        else if (cardID == CARDID_GENERAL)
        {
            str = string.Format("card ID: {0}, >> {1}", cardID, "General");
        }
        else if (cardID == CARDID_KING)
        {
            str = string.Format("card ID: {0}, >> {1}", cardID, "King");
        }
        else
        {
            str = string.Format("Card ID is wrong : {0}", cardID);
        }

        return str;
    }
}
