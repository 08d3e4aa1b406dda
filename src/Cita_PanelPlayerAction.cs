/*
 * Drives the local player's turn bar: a main page with take-coin-or-card, build and end-turn
 * buttons, a reset page and an abandon-card page. The buttons read the selected hand cards from
 * panelPlayerList[0] and send build, skill or turn-end messages, and in tutorial mode the main
 * buttons only advance the guide. The three interactable_ fields hold the main buttons' enabled
 * state while another page is open, so returning through OnClickedResetCancel restores it. Show()
 * resets those saved states to start-of-turn values, and SavaMainButtonStatus copies the live
 * states into them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cita_PanelPlayerAction : MonoBehaviour {

    [SerializeField]
    GameObject objectActionMain;
    [SerializeField]
    GameObject objectActionReset;
    [SerializeField]
    GameObject objectActionAbandonCard;

    public Button btnCoinOrCard;
    public Button btnBuildCard;
    public Button btnActionStop;

    //按钮是否可点击
    bool interactable_stop = false;
    bool interactable_select = true;
    bool interactable_build = true;

    public void Show()
    {
        RestMainButtonStatus();
        Show(0);
    }

    public void Show(int playerActionType)
    {
        objectActionMain.SetActive(false);
        objectActionReset.SetActive(false);
        objectActionAbandonCard.SetActive(false);
        // Only 0, 1 and 3 open a page; any other value shows the panel with all three pages
        // hidden.
        switch (playerActionType)
        {
            case 0:
                objectActionMain.SetActive(true);
                break;
            case 1:
                objectActionReset.SetActive(true);
                break;
            case 3:
                objectActionAbandonCard.SetActive(true);
                break;
        }
        gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }


	//选择金币或者卡牌的接收发送消息点击事件
    public void OnClickedSelectCoinOrCard()
    {
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            Cita_GameGuide.Instance().OnStepFinish();
            return;
        }

        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        // Opening the coin-or-card dialog sends nothing yet; that dialog sends the choice.
        Cita_Game.Instance().panelSelectCoinOrCardAction.Show();
    }

	//建造按钮点击事件  点击卡牌进行建造
    public void OnClickedBuild()
    {
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            Cita_GameGuide.Instance().OnStepFinish();
            return;
        }
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");//建造卡牌
        //点击设置选择卡得到他的ID
        List<int> cardids = Cita_Game.Instance().panelPlayerList[0].GetSelectedCardid();
        //如果选择了卡牌的话执行操作
        if (cardids != null && cardids.Count > 0)
        {
            Cita_PlayerData playerData = Cita_Game.Instance().GetPlayerDataByUserid(NetManager.Instance().userData.userid);
            if (playerData == null)
            {
                return;
            }
            Cita_CardData cardData = Cita_CardHelper.Instance().GetCardDataByID(cardids[0]);
            // A card that is already built is refused unless card 27 is among the player's
            // buildings.
            if (playerData.buildCards.Contains(cardids[0]))
            {
	            //没有建造ID为27的建筑时 不能建造相同的建筑
                if (!playerData.buildCards.Contains(27))
                {
                    CommonFunc.ShowMessage("您不能建造相同的建筑！");
                    return;
                }
            }
	        //卡牌类型为4 并且已建造ID为23的建筑
            if (cardData.type == 4 && playerData.buildCards.Contains(23))
            {
	            //当数据不为空并且他的游戏金币的数据  >= 建筑ID号的成本值-1
                if (playerData != null && playerData.coin >= cardData.cost - 1)
                {
	                //发送建造卡牌的消息
                    Cita_Game_SendMessage.Instance().SendPlayerActionBuildCard(cardids[0]);
                }
                else
                {
                    CommonFunc.ShowMessage("金币不足，无法建造！");
                }
            }
            else
            {
	           //数据不为空并且玩家的金币>=被选卡牌的成本值
                if (playerData != null && playerData.coin >= cardData.cost)
                {
	            //发送建造卡牌的消息 参数是选择卡的ID
                    Cita_Game_SendMessage.Instance().SendPlayerActionBuildCard(cardids[0]);
                }
                else
                {
                    CommonFunc.ShowMessage("金币不足，无法建造！");
                }
            }
        }
        else
        {
            // With nothing selected, no message is sent to the server.
            CommonFunc.ShowMessage("请选择需要建造的卡牌！");
        }
    }

	//结束当前行动点击事件
    public void OnClickedActionComplete()
    {
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            Cita_GameGuide.Instance().OnStepFinish();
            return;
        }

        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
		//结束当前操作按钮类型
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_round_end");
        // The hero id sent with the turn end comes from the current turn's user, not from the
        // local user's data.
        int userid = Cita_Game.Instance().GetCurrentUserid();
	    //发送一条玩家行动完成的消息 参数是当前玩家的英雄ID
        Cita_Game_SendMessage.Instance().SendPlayerActionComplete(Cita_Game.Instance().GetPlayerDataByUserid(userid).heroid);
        Dismiss();
    }

	//玩家操作中的玩家丢弃卡牌操作
    public void OnClickedActionAbandonCard()
    {
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        List<int> cardids = Cita_Game.Instance().panelPlayerList[0].GetSelectedCardid();
	    //如果没有选择卡牌的话
        if (cardids == null || cardids.Count == 0)
        {
            CommonFunc.ShowMessage("请选择需要重置的卡牌");
            return;
        }
        // Abandoning sends the selected ids in abandonCards, while the reset confirm below sends
        // them in cards.
        Cita_SkillData skillData = new Cita_SkillData(101);
        skillData.abandonCards = cardids;
	    //发送玩家行动使用技能的消息
        Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillData);
        // Returns to the main page. OnClickedResetCancel plays its own button sound, restores the
        // saved button states and sets hand-card selection back to building.
        OnClickedResetCancel();
    }

	//取消按钮
    public void OnClickedResetCancel()
    {
	    //不是联网或单机模式就返回
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");

        //显示主操作面板
        objectActionMain.SetActive(true);
        //隐藏其他操作面板
        objectActionReset.SetActive(false);
        objectActionAbandonCard.SetActive(false);
	    //恢复按钮的点击状态
        UpdateButtonClickStatus();
	    //把手牌选择类型设置成建造
        Cita_Game.Instance().panelPlayerList[0].SetHandCardSelectedType(Cita_HandCardSelectedType.Type_Build);
    }

  	//游戏操作按钮  确定
    public void OnClickedResetConfirm()
    {
	    //不是联网或单机模式就返回
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        List<int> cardids = Cita_Game.Instance().panelPlayerList[0].GetSelectedCardid();
        if (cardids == null || cardids.Count == 0)
        {
            CommonFunc.ShowMessage("请选择需要重置的卡牌");
            return;
        }
        //创建重置卡牌的技能数据
        Cita_SkillData skillData = new Cita_SkillData(2);
        skillData.cards = cardids;
	    //发送玩家使用技能的消息
        Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillData);
        OnClickedResetCancel();
    }
	//设置选择金币或卡牌按钮是否可点击
    public void SetBtnCoinOrCardClickEnable(bool isEnable)
    {
        // Each setter changes the live button and the saved copy together, so a later restore
        // keeps the change.
        interactable_select = isEnable;
        btnCoinOrCard.interactable = isEnable;//设置可点击不可点击
    }

    public void SetBtnActionStopClickEnable(bool isEnable)
    {
        interactable_stop = isEnable; //设置可点击不可点击
        btnActionStop.interactable = isEnable;
    }

    public void SetBtnBuildCardClickEnable(bool isEnable)
    {

        interactable_build = isEnable; //设置是可以点击
        btnBuildCard.interactable = isEnable;
    }

    /// <summary>
    /// Writes the saved states back to the buttons; OnClickedResetCancel calls it when leaving the
    /// reset or abandon page.
    /// </summary>
    void UpdateButtonClickStatus()
    {
        //恢复保存的按钮点击状态
        btnCoinOrCard.interactable = interactable_select;
        btnBuildCard.interactable = interactable_build;
        btnActionStop.interactable = interactable_stop;
    }

    //保存主按钮状态
    public void SavaMainButtonStatus()
    {
        // Copies the live states into the saved fields, the reverse of UpdateButtonClickStatus.
        interactable_stop = btnActionStop.interactable;
        interactable_build = btnBuildCard.interactable;
        interactable_select = btnCoinOrCard.interactable;

    }

    //重置主按钮状态
    void RestMainButtonStatus()
    {
        // Start-of-turn defaults, applied by Show().
        interactable_stop = false;
        interactable_build = true;
        interactable_select = true;
    }

}
