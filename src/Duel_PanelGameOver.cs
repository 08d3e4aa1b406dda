/*
 * Fills and shows the end-of-match panel, and adds the final scoring bonuses to both players. Show
 * puts whichever player `gameOverData.winner` names in slot 1 and that player's opponent in slot
 * 2. It fills each column from that player's `Duel_PlayerInfo`, picks the win-type badges, writes
 * the local player's rewards, plays a sound, and activates the panel last. CalculateScore adds its
 * points straight into the `score` fields of the two `Duel_PlayerInfo` objects that `Duel_Game`
 * holds, so each call adds them again; Show only reads `score`. The four button handlers do
 * nothing in Tutorial or Replay mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Duel_PanelGameOver : MonoBehaviour
{
    // 用户-1
    public Text textName_1;
    public Text textWar_1;
    public Text textGold_1;
    public Text textWonder_1;
    public Text textScience_1;
    public Text textScore_1;
    public Image imageAvatar_1;
    public Image imageWinType_1;
    public Image iconSelf_1;

    // 用户-2
    public Text textName_2;
    public Text textWar_2;
    public Text textGold_2;
    public Text textWonder_2;
    public Text textScience_2;
    public Text textScore_2;
    public Image imageAvatar_2;
    public Image imageWinType_2;
    public Image iconSelf_2;

    public Text textEXP;
    public Text textGold;
    public Text textStanding;
    /// <summary>
    /// Indexed by the integer value of `Duel_WinType`, so the array order must follow the enum
    /// values and hold an entry for every value used in Show.
    /// </summary>
    public Sprite[] spriteWinType;

    public void Show(Duel_GameOverData gameOverData)
    {
        // With no data nothing is filled and the panel stays in its current state.
        if(gameOverData ==  null)
        {
            return;
        }
        Duel_Game.Instance().UpdateTableEraCardStatePanelShowOrClose(true);

        // The opponent is looked up from the same winner id, so the two columns always hold
        // different players of the same match.
        Duel_PlayerInfo playerInfo1 = Duel_Game.Instance().GetPlayerInfoById(gameOverData.winner);
        Duel_PlayerInfo playerInfo2 = Duel_Game.Instance().GetOppoPlayerInfoById(gameOverData.winner);

        //// 有没有建好的奇迹数量
        int wonderNum1 = 0;
        int wonderNum2 = 0;
        // Only wonders with `isBuilt` set count, e.g. four wonders in the dictionary with two
        // built shows "2".
        foreach (Duel_WonderCardBean wonder in playerInfo1.wonders.Values)
        {
            if (wonder.isBuilt)
            {
                wonderNum1++;
            }
        }
        foreach (Duel_WonderCardBean wonder in playerInfo2.wonders.Values)
        {
            if (wonder.isBuilt)
            {
                wonderNum2++;
            }
        }


        textName_1.text = playerInfo1.nickname;
        textWar_1.text = playerInfo1.forcePoint.ToString();
        textGold_1.text = playerInfo1.rGold.ToString();
        textWonder_1.text = wonderNum1.ToString();
        // Counts distinct science kinds owned, not the total number of science items; see
        // CalculateScienceNum.
        textScience_1.text = CalculateScienceNum(playerInfo1).ToString();
        textScore_1.text = playerInfo1.score.ToString();
        // The avatar loads asynchronously through an `AsyncImageDownload` component that must sit
        // on this same GameObject.
        this.GetComponent<AsyncImageDownload>().SetAsyncImage(playerInfo1.avatarurl, imageAvatar_1);
        // The self marker appears only on the column holding the local player's id.
        iconSelf_1.gameObject.SetActive(playerInfo1.playerId == Duel_Game.Instance().GetSelfID());


        textName_2.text = playerInfo2.nickname.ToString();
        textWar_2.text = playerInfo2.forcePoint.ToString();
        textGold_2.text = playerInfo2.rGold.ToString();
        textWonder_2.text = wonderNum2.ToString();
        textScience_2.text ="" + CalculateScienceNum(playerInfo2);
        textScore_2.text = playerInfo2.score.ToString();
        this.GetComponent<AsyncImageDownload>().SetAsyncImage(playerInfo2.avatarurl, imageAvatar_2);
        iconSelf_2.gameObject.SetActive(playerInfo2.playerId == Duel_Game.Instance().GetSelfID());


        // Military, Score and Surrender show a badge on the slot-1 player only; Draw shows the
        // same badge on both; Surrendered shows it on slot 2 only. Any other value leaves both
        // badges as they were.
        switch (gameOverData.winType)
        {
            case Duel_GameOverData.Duel_WinType.Military:
            case Duel_GameOverData.Duel_WinType.Score:
            case Duel_GameOverData.Duel_WinType.Surrender:
                imageWinType_1.sprite = spriteWinType[(int)gameOverData.winType];
                imageWinType_1.gameObject.SetActive(true);
                imageWinType_2.gameObject.SetActive(false);
                break;
            case Duel_GameOverData.Duel_WinType.Draw:
                imageWinType_1.sprite = spriteWinType[(int)gameOverData.winType];
                imageWinType_2.sprite = spriteWinType[(int)gameOverData.winType];
                imageWinType_1.gameObject.SetActive(true);
                imageWinType_2.gameObject.SetActive(true);
                break;
            case Duel_GameOverData.Duel_WinType.Surrendered:
                imageWinType_1.gameObject.SetActive(false);
                imageWinType_2.sprite = spriteWinType[(int)gameOverData.winType];
                imageWinType_2.gameObject.SetActive(true);
                break;
        }

        // 奖励
        foreach (Duel_GameOverData.Duel_GameOverPlayerInfo item in gameOverData.playerlist)
        {
            // Matches against the network user id rather than `Duel_Game`'s self id. Once a match
            // is found the loop breaks, so entries before it only reset the texts to 0. If no
            // entry matches, all three show 0, and an empty list leaves the texts untouched.
            if (item.playerId == NetManager.Instance().userData.userid)
            {
                textEXP.text = item.addExp + "<color=#28CA00FF>经验</color>";
                textGold.text = item.addGold + "<color=#FECA00FF>金币</color>";
                textStanding.text = item.addStanding + "<color=#FF0301FF>战力</color>";
                // A standing change of zero or more offers the doubling ad button, and a loss
                // offers the protect button; each appears only if `CouldPlayAdInGame` allows it
                // with the same flag later passed to `PlayAdsInGame`. Nothing in this panel hides
                // them again.
                if (item.addStanding >= 0)
                {
                    if (CommonFunc.CouldPlayAdInGame(true))
                    {
                        transform.Find("Content/Buttons/BtnDiamond").gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (CommonFunc.CouldPlayAdInGame(false))
                    {
                        transform.Find("Content/Buttons/BtnProtect").gameObject.SetActive(true);
                    }
                }
                break;
            }
            else
            {
                textEXP.text = 0 + "<color=#28CA00FF>经验</color>";
                textGold.text = 0 + "<color=#FECA00FF>金币</color>";
                textStanding.text = 0 + "<color=#FF0301FF>战力</color>";
            }
        }

        // A draw plays the win sound; otherwise the win sound plays only when the slot-1 player is
        // the local player.
        if (gameOverData.winType != Duel_GameOverData.Duel_WinType.Draw)
        {
            if (playerInfo1.playerId == Duel_Game.Instance().GetSelfPlayerInfo().playerId)
            {
                Duel_AudioManager.Instance.PlayLongSound("Sound_GameWin");
            }
            else
            {
                Duel_AudioManager.Instance.PlayLongSound("Sound_GameLose");
            }
        }
        else
        {
            Duel_AudioManager.Instance.PlayLongSound("Sound_GameWin");
        }

        // Activated last, so all fields are filled before the panel becomes visible.
        this.gameObject.SetActive(true);
    }



    public void Dismiss()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 计算科学数量
    /// </summary>
    /// <param name="playerInfo"></param>
    /// <returns></returns>
    private int CalculateScienceNum(Duel_PlayerInfo playerInfo)
    {
        // Counts keys whose value is above zero, e.g. {1:2, 3:0, 5:1} gives 2; a null dictionary
        // gives 0.
        int num = 0;
        if (playerInfo.ownScience != null)
        {
            List<int> sciences = new List<int>(playerInfo.ownScience.Keys);
            foreach (int science in sciences)
            {
                if (playerInfo.ownScience[science] > 0)
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 统计分数
    /// </summary>
    public void CalculateScore()
    {
        // 玩家自己
        Duel_PlayerInfo selfPlayerInfo = Duel_Game.Instance().GetSelfPlayerInfo();
        // 对手
        Duel_PlayerInfo oppoPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfo();

        // 军事分数
        CalculateScore_Military();
        // 科学分数
        CalculateScore_Science();
        // 公会分数：自己的
        CalculateScore_Guild(selfPlayerInfo);
        // 公会分数：对手的
        CalculateScore_Guild(oppoPlayerInfo);
        // 金币分数
        CalculateScore_Gold();
    }

    /// <summary>
    /// 军事分数
    /// </summary>
    private void CalculateScore_Military()
    {
        // 玩家自己
        Duel_PlayerInfo selfPlayerInfo = Duel_Game.Instance().GetSelfPlayerInfo();
        // 对手
        Duel_PlayerInfo oppoPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfo();
        // The conflict indicator is signed: positive values favour the self player and negative
        // values favour the opponent.
        Duel_TableGameData tableGameData = Duel_Game.Instance().GetTableGameData();

        // Bands are ≥6 → 10, 3..5 → 5, 1..2 → 2, with the same bands mirrored for the opponent; 0
        // gives nobody points. E.g. -4 gives the opponent 5.
        if (tableGameData.conflictIndicator >= 6)
        {
            selfPlayerInfo.score += 10;
        }
        else if (tableGameData.conflictIndicator >= 3 && tableGameData.conflictIndicator < 6)
        {
            selfPlayerInfo.score += 5;
        }
        else if (tableGameData.conflictIndicator >= 1 && tableGameData.conflictIndicator < 3)
        {
            selfPlayerInfo.score += 2;
        }
        else if (tableGameData.conflictIndicator <= -1 && tableGameData.conflictIndicator > -3)
        {
            oppoPlayerInfo.score += 2;
        }
        else if (tableGameData.conflictIndicator <= -3 && tableGameData.conflictIndicator > -6)
        {
            oppoPlayerInfo.score += 5;
        }
        else if (tableGameData.conflictIndicator <= -6)
        {
            oppoPlayerInfo.score += 10;
        }
    }

    /// <summary>
    /// 科学分数
    /// </summary>
    private void CalculateScore_Science()
    {
        // 玩家自己
        Duel_PlayerInfo selfPlayerInfo = Duel_Game.Instance().GetSelfPlayerInfo();
        // 对手
        Duel_PlayerInfo oppoPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfo();

        // Self is checked first and the opponent only if self lacks card 406, so at most one
        // player gains. The gain is 3 per entry in that player's `ownDevelop`, e.g. 4 entries
        // gives 12.
        if (selfPlayerInfo.HasDevelopCard(406))
        {
            selfPlayerInfo.score += selfPlayerInfo.ownDevelop.Count * 3;
        }
        else if (oppoPlayerInfo.HasDevelopCard(406))
        {
            oppoPlayerInfo.score += oppoPlayerInfo.ownDevelop.Count * 3;
        }
    }

    /// <summary>
    /// 公会分数
    /// </summary>
    private void CalculateScore_Guild(Duel_PlayerInfo playerInfo)
    {
        // 对手
        Duel_PlayerInfo oppoPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfoById(playerInfo.playerId);

        // Only cards listed under key 7 of `earCards` are scored here; a player with no such key
        // gets nothing.
        if (!playerInfo.earCards.ContainsKey(7))
        {
            return;
        }

        // Assumes `GetOppoPlayerInfoById` returns the other player of the match, so each card
        // compares the two players.
        List<int> guildCards = playerInfo.earCards[7];

        foreach (int cardId in guildCards)
        {
            Duel_EraCard_Data cardInfo = Duel_Game.Instance().GetCardInfo(cardId);
            Duel_EraCard_Data.AdvancedSameTypeReward advancedSameTypeReward = cardInfo.worth.advReward;

            // A card without a reward or with an empty type list scores nothing, and only the
            // first element type is read.
            if (advancedSameTypeReward != null && advancedSameTypeReward.elementTypes != null && advancedSameTypeReward.elementTypes.Length > 0)
            {
                int type = advancedSameTypeReward.elementTypes[0];

                int playerCardNum = 0;
                int oppoCardNum = 0;

                int maxScore = 0;

                // Every case awards based on the larger of the two players' values, so the owner
                // can score from the opponent's cards.
                switch (type)
                {
                    // 军事公会
                    case 1:
                    // Types 1 and 2 both count keys 1 and 2 together, e.g. own 3+1=4 against the
                    // opponent's 5 gives 5.
                    case 2:
                        if (playerInfo.earCards.ContainsKey(1))
                        {
                            playerCardNum += playerInfo.earCards[1].Count;
                        }
                        if (playerInfo.earCards.ContainsKey(2))
                        {
                            playerCardNum += playerInfo.earCards[2].Count;
                        }

                        if (oppoPlayerInfo.earCards.ContainsKey(1))
                        {
                            oppoCardNum += oppoPlayerInfo.earCards[1].Count;
                        }
                        if (oppoPlayerInfo.earCards.ContainsKey(2))
                        {
                            oppoCardNum += oppoPlayerInfo.earCards[2].Count;
                        }

                        maxScore = playerCardNum >= oppoCardNum ? playerCardNum : oppoCardNum;
                        playerInfo.score += maxScore;
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        // Types 3 to 6 count only the list under the matching key; a missing key
                        // counts as 0.
                        if (playerInfo.earCards.ContainsKey(type))
                        {
                            playerCardNum = playerInfo.earCards[type].Count;
                        }

                        if (oppoPlayerInfo.earCards.ContainsKey(type))
                        {
                            oppoCardNum = oppoPlayerInfo.earCards[type].Count;
                        }

                        maxScore = playerCardNum >= oppoCardNum ? playerCardNum : oppoCardNum;
                        playerInfo.score += maxScore;
                        break;
                    // 金币公会
                    case 9:
                        // Here the compared values are gold, not cards, and the larger one is
                        // divided by 3 with integer division, e.g. 10 against 7 gives 3.
                        playerCardNum = playerInfo.rGold;
                        oppoCardNum = oppoPlayerInfo.rGold;

                        maxScore = playerCardNum >= oppoCardNum ? playerCardNum : oppoCardNum;
                        playerInfo.score += maxScore / 3;
                        break;
                    // 奇迹公会
                    case 8:
                        // Built wonders only; the larger count is doubled, e.g. 3 against 2 gives
                        // 6.
                        foreach (Duel_WonderCardBean wonder in playerInfo.wonders.Values)
                        {
                            if (wonder.isBuilt)
                            {
                                playerCardNum++;
                            }
                        }
                        foreach (Duel_WonderCardBean wonder in oppoPlayerInfo.wonders.Values)
                        {
                            if (wonder.isBuilt)
                            {
                                oppoCardNum++;
                            }
                        }

                        maxScore = playerCardNum >= oppoCardNum ? playerCardNum : oppoCardNum;
                        playerInfo.score += maxScore * 2;
                        break;
                    // Type 7 and any unlisted type add nothing.
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 金币分数
    /// </summary>
    private void CalculateScore_Gold()
    {
        // 玩家自己
        Duel_PlayerInfo selfPlayerInfo = Duel_Game.Instance().GetSelfPlayerInfo();
        // 对手
        Duel_PlayerInfo oppoPlayerInfo = Duel_Game.Instance().GetOppoPlayerInfo();

        // Each player gains a third of their own gold rounded down, e.g. 8 gold gives 2.
        selfPlayerInfo.score += selfPlayerInfo.rGold / 3;
        oppoPlayerInfo.score += oppoPlayerInfo.rGold / 3;
    }

    public void BtnGameContinue()
    {
        // Tutorial and Replay ignore the button entirely.
        if (Duel_Game.runMode == RunMode.Tutorial || Duel_Game.runMode == RunMode.Replay)
        {
            return;
        }

        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");

        Duel_AudioManager.Instance.StopAllSound();

        switch (Duel_Game.runMode)
        {
            // Non-online modes switch the mode back to Online before leaving the room and loading
            // the Hall scene; an online match ends through `CommonFunc.FinishGame` instead.
            case RunMode.Single:
            case RunMode.Watch:
            case RunMode.Tutorial:
                Duel_Game.runMode = RunMode.Online;
                NetManager.Instance().RequestLeaveRoom();
                UnityEngine.SceneManagement.SceneManager.LoadScene("Hall");
                break;
            case RunMode.Online:
                CommonFunc.FinishGame();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 点击分享按钮
    /// </summary>
    public void BtnGameShared()
    {
        if (Duel_Game.runMode == RunMode.Tutorial || Duel_Game.runMode == RunMode.Replay)
        {
            return;
        }

        // The `GlobalListener` object is looked up by name on each click and must exist in the
        // scene.
        GlobalListener gl = GameObject.Find("GlobalListener").GetComponent<GlobalListener>();
        gl.ShareSDK_ShareScore();
        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");
    }

    /// <summary>
    /// 结算后点击广告按钮-保星星
    /// </summary>
    public void OnClickButtonProtect()
    {
        if (Duel_Game.runMode == RunMode.Tutorial || Duel_Game.runMode == RunMode.Replay)
        {
            return;
        }

        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");
        // The button object is handed to the ad call; the false flag matches the one used when
        // Show enabled this button.
        CommonFunc.PlayAdsInGame(false, transform.Find("Content/Buttons/BtnProtect").gameObject);
    }

    /// <summary>
    /// 结算后点击广告按钮-免费翻倍
    /// </summary>
    public void OnClickDiamond()
    {
        if (Duel_Game.runMode == RunMode.Tutorial || Duel_Game.runMode == RunMode.Replay)
        {
            return;
        }
        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");
        // The true flag matches the one used when Show enabled this button after a non-negative
        // standing change.
        CommonFunc.PlayAdsInGame(true, transform.Find("Content/Buttons/BtnDiamond").gameObject);
    }
}
