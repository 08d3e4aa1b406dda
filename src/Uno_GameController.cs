using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 游戏控制: the control on "Root". Deals from Uno_Data's deck, lays the local hand out, puts a cast card on the
/// reveal pile and passes the turn. Offline the other seats play through it too; online the server's messages
/// (handed on by NetRecvMsgBase as ReceiveMessage) drive it.
/// </summary>
public class Uno_GameController : MonoBehaviour {

    // The server's codes are not in the code: numbered here from 1 in the order a round runs. A request goes under
    // the code of its reply.
    public const int        CODE_DEAL           = 1;                        // {cards, revealCardID, curSeat}
    public const int        CODE_CAST           = 2;                        // {seat, cardID, nextSeat}
    public const int        CODE_CHOOSE_COLOR   = 3;                        // {seat, color}

    public static RunMode   runMode             = RunMode.Offline;
    private static Uno_GameController instance;

    public Uno_Data         gameData            = new Uno_Data();
    public int              curRevealCardID     = -1;                       // 翻开的牌
    public int              onlyColor           = -1;                       // 约定颜色
    public int              dealCardCount       = 7;                        // 每人发牌数

    public Transform                playerRoot;                             // six seats, each with an Uno_Player
    public Uno_CardsBtmController   cardsBtm;
    public Uno_ChoosePlayerNumDlg   choosePlayerNumDlg;
    public Uno_ChooseColorDlg       chooseColorDlg;
    public Uno_DoubtDlg             doubtDlg;
    public Uno_AudioManager         audioManager;
    public Sprite[]                 cardSprites;                            // one per card ID 0..53
    public Text                     textRevealCard;
    public Text                     textRemainCount;
    public Text                     textDirectColor;
    public GameObject               btn_Draw;
    public GameObject               btn_Pass;

    private List<Uno_Player>        playerList          = new List<Uno_Player>();
    private int                     localPlayerIndex;
    private int                     curPlayerIndex;
    private int                     direction           = 1;
    private Uno_CardInHand          localAnimCard;
    private Transform               drawCard;                               // drawn this turn: only it may be cast
    private int                     doubtColor          = -1;               // the pile's colour before a King
    private bool                    bGameOver;

    public static Uno_GameController Instance()
    {
        return instance;
    }

    void Awake () {
        instance = this;
        chooseColorDlg.gameObject.SetActive(false);
        doubtDlg.gameObject.SetActive(false);
        HideActBtns();
        // Offline the player count is chosen first; otherwise the room gives it and the server deals.
        if (runMode == RunMode.Offline || runMode == RunMode.Tutorial)  return;
        choosePlayerNumDlg.gameObject.SetActive(false);
        choosePlayerNumDlg.SetPlayersVisible(NetManager.Instance().userData.roomMemberDataList.Count);
        InitPlayers();
    }

    private void InitPlayers()
    {
        playerList.Clear();
        foreach (Transform seat in playerRoot)
        {
            if (seat.gameObject.activeSelf)     playerList.Add(seat.GetComponent<Uno_Player>());
        }
        UserData user = NetManager.Instance().userData;
        bool bOffline = runMode == RunMode.Offline || runMode == RunMode.Tutorial;
        localPlayerIndex = bOffline ? 0 : user.GetIndexOfRoomMemberDataByUserID(user.userid);
        for (int i = 0; i < playerList.Count; i++)
        {
            if (i == localPlayerIndex)          playerList[i].Init(user.nickname);
            else if (bOffline)                  playerList[i].Init("Robot" + i);
            else                                playerList[i].Init(user.roomMemberDataList[i].nickName);
        }
    }

    public Transform GetPlayerRoot()
    {
        return playerRoot;
    }

    public List<Uno_Player> GetPlayerList()
    {
        return playerList;
    }

    /// <summary>
    /// 开局: deals dealCardCount cards to each seat in turn, turns up the first reveal card, and the local player
    /// begins.
    /// </summary>
    public void StartGame()
    {
        InitPlayers();
        bGameOver   = false;
        direction   = 1;
        gameData.GenerateCards();
        for (int n = 0; n < dealCardCount; n++)
        {
            for (int i = 0; i < playerList.Count; i++)  DealCard(i, gameData.DrawOneCard());
        }
        PlaySound(Uno_AudioManager.ClipType.eFirstDraw);
        SetRevealCard(gameData.GetFirstRevealCardID(playerList.Count));
        PlaySound(Uno_AudioManager.ClipType.eRevealCard);
        curPlayerIndex = localPlayerIndex;
        StartTurn();
    }

    private void DealCard(int playerIndex, int cardID)
    {
        playerList[playerIndex].AddCard(cardID);
        if (playerIndex != localPlayerIndex)    return;
        GameObject card = new GameObject("Card_" + cardID);
        card.AddComponent<Image>();
        card.transform.SetParent(cardsBtm.transform, false);
        card.AddComponent<Uno_CardInHand>().Init(cardID, cardSprites[cardID]);
        cardsBtm.ArrangeBtmCard(cardsBtm.transform.childCount);
    }

    private void DrawCards(int playerIndex, int count)
    {
        for (int i = 0; i < count; i++)     DealCard(playerIndex, gameData.DrawOneCard());
        PlaySound(Uno_AudioManager.ClipType.eDraw);
    }

    private void SetRevealCard(int cardID)
    {
        curRevealCardID         = cardID;
        textRevealCard.text     = "Card_" + cardID;
        if (cardID < Uno_Data.CARDID_GENERAL)   onlyColor = Uno_Data.GetCardColor(cardID);
        RefreshDirectColor(cardID);
    }

    // The colour a card must match: the reveal card's, or the one chosen after a wild card.
    private int GetCurColor()
    {
        return curRevealCardID < Uno_Data.CARDID_GENERAL ? Uno_Data.GetCardColor(curRevealCardID) : onlyColor;
    }

    public void RefreshRemainCardCount(int count)
    {
        textRemainCount.text = count.ToString();
    }

    /// <summary>
    /// Shows the colour of the card (empty for a wild card before its colour is chosen) and the direction of play.
    /// </summary>
    public void RefreshDirectColor(int cardID)
    {
        textDirectColor.text = Uno_Data.GetColorString(Uno_Data.GetCardColor(cardID)) + (direction > 0 ? " →" : " ←");
    }

    public bool IsLocalPlayer(int playerIndex)
    {
        return playerIndex == localPlayerIndex;
    }

    public bool IsLocalPlayerTurn()
    {
        return !bGameOver && curPlayerIndex == localPlayerIndex;
    }

    public bool IsDrawCard(Transform trans)
    {
        return drawCard == null || drawCard == trans;
    }

    public bool IsLocalAnimCardNull()
    {
        return localAnimCard == null;
    }

    public void SetLocalAnimCard(Uno_CardInHand card)
    {
        localAnimCard = card;
    }

    // The tutorial's steps are not in the first commit: every step allows the cast.
    public bool CheckTutorialUnoStep()
    {
        return true;
    }

    public void EndGuideTurn()
    {
    }

    public void HideActBtns()
    {
        btn_Draw.SetActive(false);
        btn_Pass.SetActive(false);
    }

    private void StartTurn()
    {
        drawCard = null;
        if (runMode != RunMode.Offline && runMode != RunMode.Tutorial)  return;
        if (IsLocalPlayerTurn())
        {
            PlaySound(Uno_AudioManager.ClipType.eYourTurn);
            btn_Draw.SetActive(true);
        }
        else
        {
            Invoke("RobotTurn", 1.0f);
        }
    }

    private int GetNextIndex(int playerIndex, int step)
    {
        int count = playerList.Count;
        return ((playerIndex + direction * step) % count + count) % count;
    }

    private void NextTurn(int step)
    {
        curPlayerIndex = GetNextIndex(curPlayerIndex, step);
        StartTurn();
    }

    /// <summary>
    /// 摸牌: the drawn card may still be cast (then Btn_Pass keeps it); one that can't be cast ends the turn.
    /// </summary>
    public void Btn_Draw_Click()
    {
        if (!IsLocalPlayerTurn() || drawCard != null)   return;
        HideActBtns();
        DrawCards(localPlayerIndex, 1);
        if (gameData.CouldCastCard(playerList[localPlayerIndex].GetCardIDList()[playerList[localPlayerIndex].GetCardIDList().Count - 1]))
        {
            drawCard = cardsBtm.transform.GetChild(cardsBtm.transform.childCount - 1);
            btn_Pass.SetActive(true);
        }
        else
        {
            NextTurn(1);
        }
    }

    public void Btn_Pass_Click()
    {
        if (!IsLocalPlayerTurn())   return;
        HideActBtns();
        NextTurn(1);
    }

    public void CastFromLocalPlayer(Transform trans, int cardID)
    {
        HideActBtns();
        trans.SetParent(null);
        Destroy(trans.gameObject);
        cardsBtm.ArrangeBtmCard(cardsBtm.transform.childCount);
        Cast(localPlayerIndex, cardID);
    }

    // A robot casts the first card the rule allows, else draws one and casts it if it can.
    private void RobotTurn()
    {
        if (bGameOver || IsLocalPlayerTurn())   return;
        List<int> hand  = playerList[curPlayerIndex].GetCardIDList();
        int idx         = hand.FindIndex(id => gameData.CouldCastCard(id));
        if (idx < 0)
        {
            DrawCards(curPlayerIndex, 1);
            idx = hand.Count - 1;
            if (!gameData.CouldCastCard(hand[idx]))
            {
                NextTurn(1);
                return;
            }
        }
        Cast(curPlayerIndex, hand[idx]);
    }

    private void Cast(int playerIndex, int cardID)
    {
        int prevColor = GetCurColor();
        playerList[playerIndex].RemoveCard(cardID);
        SetRevealCard(cardID);
        if (playerList[playerIndex].GetCardIDList().Count == 0)
        {
            GameOver(playerIndex);
            return;
        }
        int value = cardID % Uno_Data.MAX_CARD_NUM;
        if (cardID >= Uno_Data.CARDID_GENERAL)
        {
            PlaySound(cardID == Uno_Data.CARDID_KING ? Uno_AudioManager.ClipType.eKing : Uno_AudioManager.ClipType.eGeneral);
            doubtColor                  = prevColor;
            chooseColorDlg.playerIndex  = playerIndex;
            chooseColorDlg.cardType     = (Uno_Data.CardType)Uno_Data.GetCardColor(cardID);
            chooseColorDlg.cardID       = cardID;
            if (IsLocalPlayer(playerIndex))     chooseColorDlg.gameObject.SetActive(true);
            else                                chooseColorDlg.OnClick_Choose(GetMostColor(playerIndex));
        }
        else if (value == Uno_Data.SKIP_NUM)
        {
            PlaySound(Uno_AudioManager.ClipType.eSkip);
            NextTurn(2);
        }
        else if (value == Uno_Data.REVERSE_NUM)
        {
            PlaySound(Uno_AudioManager.ClipType.eReverse);
            direction = -direction;
            RefreshDirectColor(cardID);
            NextTurn(1);
        }
        else if (value == Uno_Data.DRAW2SKIP_NUM)
        {
            PlaySound(Uno_AudioManager.ClipType.eDraw2);
            DrawCards(GetNextIndex(playerIndex, 1), 2);
            NextTurn(2);
        }
        else
        {
            PlaySound(Uno_AudioManager.ClipType.eCast);
            NextTurn(1);
        }
    }

    // The colour a robot holds most; ties and a hand of wild cards go to the lowest colour.
    private int GetMostColor(int playerIndex)
    {
        int[] counts = new int[4];
        foreach (int id in playerList[playerIndex].GetCardIDList())
        {
            int color = Uno_Data.GetCardColor(id);
            if (color >= 0 && color < counts.Length)    counts[color]++;
        }
        int most = 0;
        for (int i = 1; i < counts.Length; i++)
        {
            if (counts[i] > counts[most])   most = i;
        }
        return most;
    }

    /// <summary>
    /// After a General card the next player plays; after a King the next player may doubt it: the local player
    /// through the doubt dialog, a robot takes the cards without doubting.
    /// </summary>
    public void AfterChooseColor(int playerIndex, Uno_Data.CardType cardType, int color)
    {
        int next = GetNextIndex(playerIndex, 1);
        if (cardType == Uno_Data.CardType.eKing)
        {
            if (IsLocalPlayer(next))    doubtDlg.ShowDlg(next, playerIndex, doubtColor);
            else                        DoubtProcedure(false, next, playerIndex);
        }
        else
        {
            NextTurn(1);
        }
    }

    /// <summary>
    /// 质疑: a King may only be cast without a card of the pile's colour. Caught, its caster draws 4 and the next
    /// player plays; otherwise the next player draws 4, or 6 when he doubted, and loses his turn.
    /// </summary>
    public void DoubtProcedure(bool bDoubt, int nextIndex, int castIndex)
    {
        if (runMode != RunMode.Offline && runMode != RunMode.Tutorial)  return;
        if (bDoubt && playerList[castIndex].GetCardIDList().Exists(id => Uno_Data.GetCardColor(id) == doubtColor))
        {
            DrawCards(castIndex, 4);
            curPlayerIndex = castIndex;
            NextTurn(1);
        }
        else
        {
            DrawCards(nextIndex, bDoubt ? 6 : 4);
            curPlayerIndex = nextIndex;
            NextTurn(1);
        }
    }

    public void PlaySoundClickChooseColor()
    {
        PlaySound(Uno_AudioManager.ClipType.eChooseColor);
    }

    public void PlayerSoundClickDoubt(bool bDoubt)
    {
        PlaySound(bDoubt ? Uno_AudioManager.ClipType.eChanllenge : Uno_AudioManager.ClipType.eNoChanllenge);
    }

    private void PlaySound(Uno_AudioManager.ClipType clipType)
    {
        audioManager.PlaySound(clipType);
    }

    // The game ends when a hand is empty; the others rank by the cards they still hold.
    private void GameOver(int winnerIndex)
    {
        bGameOver = true;
        HideActBtns();
        CancelInvoke();
        PlaySound(IsLocalPlayer(winnerIndex) ? Uno_AudioManager.ClipType.eWin : Uno_AudioManager.ClipType.eLose);
        List<Uno_Player> ranking = new List<Uno_Player>(playerList);
        ranking.Sort((a, b) => a.GetCardIDList().Count.CompareTo(b.GetCardIDList().Count));
        List<PlayerGameResult> results = new List<PlayerGameResult>();
        for (int i = 0; i < ranking.Count; i++)
        {
            results.Add(new PlayerGameResult { sortnum = i + 1, iswin = i == 0 ? 1 : 0, nickname = ranking[i].GetPlayerName(), score = ranking[i].GetCardIDList().Count });
        }
        CommonFunc.ShowGameOverDlg("Root", runMode == RunMode.Online, 0, results);
    }

    /// <summary>
    /// 联网: the server deals the local hand (each card pushed, then dealt), tells each cast and the colour chosen.
    /// </summary>
    public void ReceiveMessage(string message)
    {
        MessageBaseBean msg = JsonMapper.ToObject<MessageBaseBean>(message);
        JsonData body = JsonMapper.ToObject(msg.body);
        switch (msg.code)
        {
            case CODE_DEAL:
                gameData.ClearCardIDList();
                foreach (JsonData id in body["cards"])  gameData.PushOneCardFromServer((int)id);
                for (int i = 0; i < body["cards"].Count; i++)   DealCard(localPlayerIndex, gameData.DrawOneCard());
                SetRevealCard((int)body["revealCardID"]);
                curPlayerIndex = (int)body["curSeat"];
                break;
            case CODE_CAST:
                int seat    = (int)body["seat"];
                int cardID  = (int)body["cardID"];
                if (IsLocalPlayer(seat) && localAnimCard != null)
                {
                    playerList[seat].RemoveCard(cardID);
                    localAnimCard.transform.SetParent(null);
                    Destroy(localAnimCard.gameObject);
                    localAnimCard = null;
                    cardsBtm.ArrangeBtmCard(cardsBtm.transform.childCount);
                }
                SetRevealCard(cardID);
                curPlayerIndex = (int)body["nextSeat"];
                if (IsLocalPlayer(seat) && cardID >= Uno_Data.CARDID_GENERAL)
                {
                    chooseColorDlg.playerIndex  = seat;
                    chooseColorDlg.cardType     = (Uno_Data.CardType)Uno_Data.GetCardColor(cardID);
                    chooseColorDlg.cardID       = cardID;
                    chooseColorDlg.gameObject.SetActive(true);
                }
                break;
            case CODE_CHOOSE_COLOR:
                chooseColorDlg.gameObject.SetActive(false);
                onlyColor = (int)body["color"];
                RefreshDirectColor(onlyColor * Uno_Data.MAX_CARD_NUM);
                break;
        }
    }
}
