using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Duel's hub on "Root": keeps the two players and the table from the server's data, shows them on
/// the panels under "Canvas", and hands the server's conflict moves and game over to their panels.
/// </summary>
public class Duel_Game : MonoBehaviour
{
    // The server's codes are not in the code: 100 is the hall's data sync (the whole game as it
    // stands), 125 the game over as in Spice_MsgCode, 301 the first of the game's own codes there.
    public const int CODE_GAME_DATA = 100;
    public const int CODE_CONFLICT_MOVE = 301;
    public const int CODE_GAME_OVER = 125;

    /// <summary>
    /// The game as the server sends it.
    /// </summary>
    public class Duel_GameData
    {
        public Duel_TableGameData tableGameData;
        public List<Duel_PlayerInfo> playerInfos;
    }

    /// <summary>
    /// The conflict marker moved from startPosition to endPosition for playerId; losedGold holds
    /// the military tokens (2, 5) his opponent lost on the way.
    /// </summary>
    public class Duel_ConflictMoveData
    {
        public int playerId;
        public int startPosition;
        public int endPosition;
        public int[] losedGold;
    }

    public static RunMode runMode;

    private static Duel_Game instance = null;

    public static Duel_Game Instance()
    {
        return instance;
    }

    public Duel_SpriteManager spriteManager;

    private Duel_TableGameData tableGameData = new Duel_TableGameData();
    private List<Duel_PlayerInfo> playerInfos = new List<Duel_PlayerInfo>();

    private Duel_PanelGameOver panelGameOver;
    private Duel_PanelLeftConflict panelLeftConflict;
    private Duel_PanelPlayerInfo panelPlayerSelfInfo;
    private Duel_PanelPlayerInfo panelPlayerOpponentInfo;
    private Duel_PanelPlayerDevelopCard panelSelfDevelopCard;
    private Duel_PanelPlayerDevelopCard panelOpponentDevelopCard;
    private GameObject panelTableEraCardState;

    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    private void Awake()
    {
        instance = this;
        Transform canvas = GameObject.Find("Canvas").transform;
        panelGameOver = canvas.Find("PanelGameOver").GetComponent<Duel_PanelGameOver>();
        panelLeftConflict = canvas.Find("PanelLeftConflict").GetComponent<Duel_PanelLeftConflict>();
        panelPlayerSelfInfo = canvas.Find("PanelPlayerSelfInfo").GetComponent<Duel_PanelPlayerInfo>();
        panelPlayerOpponentInfo = canvas.Find("PanelPlayerOpponentInfo").GetComponent<Duel_PanelPlayerInfo>();
        panelSelfDevelopCard = canvas.Find("PanelPlayerSelfInfo/PanelDevelopCard").GetComponent<Duel_PanelPlayerDevelopCard>();
        panelOpponentDevelopCard = canvas.Find("PanelPlayerOpponentInfo/PanelDevelopCard").GetComponent<Duel_PanelPlayerDevelopCard>();
        panelTableEraCardState = canvas.Find("PanelTableEraCardState").gameObject;
    }

    private void Start()
    {
        if (runMode == RunMode.Tutorial)
        {
            Duel_PanelGuideNotice.Instance().Show();
        }
    }

    public void ReceiveMessage(MessageBaseBean msg)
    {
        switch (msg.code)
        {
            case CODE_GAME_DATA:
                Duel_GameData gameData = JsonSerializer.Deserialize<Duel_GameData>(msg.body, jsonOptions);
                tableGameData = gameData.tableGameData;
                playerInfos = gameData.playerInfos;
                RefreshPanels();
                break;
            case CODE_CONFLICT_MOVE:
                Duel_ConflictMoveData move = JsonSerializer.Deserialize<Duel_ConflictMoveData>(msg.body, jsonOptions);
                tableGameData.conflictIndicator = move.endPosition;
                panelLeftConflict.PlayWarFireAnimation(move.startPosition, move.endPosition, move.losedGold, move.playerId);
                break;
            case CODE_GAME_OVER:
                Duel_GameOverData gameOverData = JsonSerializer.Deserialize<Duel_GameOverData>(msg.body, jsonOptions);
                // A civilian victory (or a draw) is decided by the points the end of the game adds.
                if (gameOverData.winType == Duel_GameOverData.Duel_WinType.Score || gameOverData.winType == Duel_GameOverData.Duel_WinType.Draw)
                {
                    panelGameOver.CalculateScore();
                }
                panelGameOver.Show(gameOverData);
                break;
        }
    }

    private void RefreshPanels()
    {
        Duel_PlayerInfo self = GetSelfPlayerInfo();
        Duel_PlayerInfo oppo = GetOppoPlayerInfo();
        panelPlayerSelfInfo.Refresh_ResPanel(self);
        panelPlayerSelfInfo.SaveOldGoldAndScore(self);
        panelPlayerOpponentInfo.Refresh_ResPanel(oppo);
        panelPlayerOpponentInfo.SaveOldGoldAndScore(oppo);
        panelSelfDevelopCard.Refresh_Develop(self);
        panelOpponentDevelopCard.Refresh_Develop(oppo);
        panelLeftConflict.RefreshPanel(tableGameData.conflictIndicator);
    }

    public void UpdateTableEraCardStatePanelShowOrClose(bool bShow)
    {
        panelTableEraCardState.SetActive(bShow);
    }

    /// <summary>
    /// The user's id, or (watching) the first player's, whose side the table is seen from.
    /// </summary>
    public int GetSelfID()
    {
        int userid = NetManager.Instance().userData.userid;
        return GetPlayerInfoById(userid) != null || playerInfos.Count == 0 ? userid : playerInfos[0].playerId;
    }

    public Duel_PlayerInfo GetPlayerInfoById(int playerId)
    {
        return playerInfos.Find(p => p.playerId == playerId);
    }

    public Duel_PlayerInfo GetOppoPlayerInfoById(int playerId)
    {
        return playerInfos.Find(p => p.playerId != playerId);
    }

    public Duel_PlayerInfo GetSelfPlayerInfo()
    {
        return GetPlayerInfoById(GetSelfID());
    }

    public Duel_PlayerInfo GetOppoPlayerInfo()
    {
        return GetOppoPlayerInfoById(GetSelfID());
    }

    public Duel_PanelPlayerInfo GetOppoPanelPlayerInfoById(int playerId)
    {
        return playerId == GetSelfID() ? panelPlayerOpponentInfo : panelPlayerSelfInfo;
    }

    public Duel_TableGameData GetTableGameData()
    {
        return tableGameData;
    }

    public Duel_EraCard_Data GetCardInfo(int cardId)
    {
        Duel_EraCard_Data card;
        Duel_EraCard_Data.Cards.TryGetValue(cardId, out card);
        return card;
    }

    public Duel_SpriteManager GetSpriteManager()
    {
        return spriteManager;
    }
}
