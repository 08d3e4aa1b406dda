/*
 * Shows a row of card images, either as a read-only preview of built cards or as a picker for
 * destroying one card of another player. Both entry points fill the slots through ShowCardView.
 * Only ShowDestroyCards shows the title and buttons and records the cards and target user that
 * Click_Card and Confirm_DestroyCard read. A confirmed choice is checked against card 19 and
 * against the current user's coins before the destroy skill is sent. Any pointer press on the
 * panel closes it in online, single or watch mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//点击卡牌查看详情，可以点击摧毁
public class Cita_PanelPreviewOrDestroyCard : MonoBehaviour, IPointerDownHandler {

    public GameObject[] gameObjectCards;
    public GameObject textTitle;
    public GameObject btnDestroy;
    public GameObject btnCancle;

    /// <summary>
    /// Filled only by ShowDestroyCards; a preview leaves the last destroy list here, and Click_Card
    /// still checks indices against it.
    /// </summary>
    List<int> cardNos = new List<int>();
    /// <summary>
    /// -1 means nothing is selected; Click_Card sets it and each ShowDestroyCards resets it.
    /// </summary>
    int select_cardid = -1;
    /// <summary>
    /// The player whose card would be destroyed; Cancle_Destroy also uses it to clear that player's
    /// selected flag.
    /// </summary>
    int userid = -1;

    /// <summary>
    /// 显示CardView
    /// </summary>
    /// <param name="cardNos"></param>
    void ShowCardView(List<int> cardNos)
    {
        // 先隐藏所有卡牌
        foreach (GameObject obj in gameObjectCards)
        {
            obj.SetActive(false);
        }
		//按卡牌数量显示
        for (int i = 0; i < cardNos.Count && i<gameObjectCards.Length; i++)
        {
	        //设置激活状态
            gameObjectCards[i].SetActive(true);
            //卡牌图片
            var image = gameObjectCards[i].transform.Find("Image").GetComponent<Image>();
	    //卡牌精灵合集调用得到卡牌精灵的方法
            image.sprite = Cita_SpriteManager.Instance().GetCardSprite(cardNos[i]);
            //卡牌的选中标志图
            var flag = gameObjectCards[i].transform.Find("flag").GetComponent<Image>();
            // Selection flags start hidden on every shown card.
            flag.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 预览已建造的卡牌
    /// </summary>
    /// <param name="cardNos"></param>
    public void ShowPreviewBuildedCards(List<int> cardNos)
    {
	    //没有卡牌就返回
        if (cardNos == null || cardNos.Count <= 0)
        {
            // An empty list returns without opening the panel.
            return;
        }
        //隐藏标题和按钮
        textTitle.SetActive(false);
        btnDestroy.SetActive(false);
        btnCancle.SetActive(false);
        //图片显示控制器
        ShowCardView(cardNos);
    }

    /// <summary>
    /// 预览摧毁
    /// </summary>
    /// <param name="cardNos"></param>
    /// <param name="userid"></param>
    public void ShowDestroyCards(List<int> cardNos,int userid)
    {
	    //记录被摧毁玩家的id
        this.userid = userid;
        // userid and the selection are reset before the empty check, so an empty call still
        // changes them while the panel stays as it was.
        select_cardid = -1;
        if (cardNos == null || cardNos.Count <= 0)
        {
            return;
        }
		//摧毁图标设置成可以激活的状态
        textTitle.SetActive(true);
        btnDestroy.SetActive(true);
        btnCancle.SetActive(true);
        this.cardNos.Clear();
	    //使用列表的一个方法添加一个新的卡牌数据ID的范围
        this.cardNos.AddRange(cardNos);
        ShowCardView(cardNos);
    }

    /// <summary>
    /// 点击卡牌
    /// </summary>
    /// <param name="index"></param>
    public void Click_Card(int index)
    {
	    //教学模式下点击第一张卡牌 就完成当前步骤
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial) && index == 0)
        {
            Cita_GameGuide.Instance().OnStepFinish();
            var flag = gameObjectCards[0].transform.Find("flag").GetComponent<Image>();
            flag.gameObject.SetActive(true);
            return;
        }
        //不是联网或单机模式就返回
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");

        // After the sound plays, indices past the destroy list are ignored.
        if (index < 0 || index >= cardNos.Count)
        {
            return;
        }

        //切换卡牌的选中标志
        for (int i = 0; i < gameObjectCards.Length; i++)
        {
            GameObject flag = gameObjectCards[i].transform.Find("flag").GetComponent<Image>().gameObject;
            if (i == index)
            {
                // Tapping the selected card again clears the choice, and tapping another card
                // moves it.
                if (flag.activeInHierarchy)
                {
                    flag.SetActive(false);
                    //取消选中
                    select_cardid = -1;
                }
                else
                {
                    //选中卡牌
                    flag.SetActive(true);
                    select_cardid = cardNos[index];
                }
            }
            else
            {
                flag.SetActive(false);//不活跃状态
            }
        }
    }

	/// <summary>
	/// 确认摧毁卡牌
	/// </summary>
    public void Confirm_DestroyCard()
    {
        //教学模式下完成当前步骤
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            Cita_GameGuide.Instance().OnStepFinish();
            return;
        }
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");
        //没有选择卡牌
        if (select_cardid <= -1)
        {
            CommonFunc.ShowMessage("请选择需要摧毁的卡牌");
            return;
        }
        // Card 19 can never be chosen for destruction.
        if (select_cardid == 19)
        {
            CommonFunc.ShowMessage("不能摧毁城墙，请重新选择！");
            return;
        }
	    //此处出牌的花费要 - 1
        var cost = Cita_CardHelper.Instance().GetCardDataByID(select_cardid).cost - 1;
        var playerData = Cita_Game.Instance().GetPlayerDataByUserid(Cita_Game.Instance().GetCurrentUserid());
        if (playerData == null)
        {
            return;
        }
	    //判断一下玩家当前的金币 是大于等于卡牌摧毁花费的话 就可以摧毁 
        if (Cita_Game.Instance().GetPlayerDataByUserid(Cita_Game.Instance().GetCurrentUserid()).coin < cost)
        {
            CommonFunc.ShowMessage("金币不足，无法摧毁！请重新选择！");
            return;
        }
	    //生成摧毁技能的数据
        Cita_SkillData skillData = new Cita_SkillData(13);
        skillData.targetUserid = userid;
        skillData.destroyCardid = select_cardid;

	    //后台操作类发送玩家执行技能命令
        Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillData);
        Cita_Game.Instance().SetPanelPlayerHight(false);
        //关闭面板
        Dismiss();
    }

	//点击取消摧毁卡牌
    public void Cancle_Destroy()
    {
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");
        Dismiss();
        Cita_Game.Instance().SetPanelPlayerHight(false);
	    //游戏类设置的面板玩家去获取userid号  然后背景隐藏
        Cita_Game.Instance().GetPanelPlayerByUserid(userid).DismissSelectedFlag();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Watch mode can close the panel too, although the buttons above ignore watch mode.
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single, RunMode.Watch))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");
        Dismiss();
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }
}
