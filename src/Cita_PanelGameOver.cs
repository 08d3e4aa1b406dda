/*
 * Fills and shows the end-of-game panel from a list of per-player results, then handles its
 * buttons. Show stops the background music, writes the round count and hides every player slot. It
 * then fills one slot per result, in list order, with the name, total score and an avatar
 * downloaded from the player's first skin URL. The entry whose playerId matches the logged-in user
 * also gets the "me" flag, the win or lose music, the experience, gold and standing gains, and
 * possibly an ad button. Each button handler checks the run mode first, and continuing from a
 * tutorial returns to the Hall scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//游戏结束界面
public class Cita_PanelGameOver : MonoBehaviour {
	[SerializeField]
	//游戏轮数
	Text textTime;
    [SerializeField]
    Text[] nickname;
    [SerializeField]
    Image[] flagme;
    [SerializeField]
    GameObject[] score;
    [SerializeField]
    //玩家头像
    Image[] skin;
    [SerializeField]
    Text textExp;
    [SerializeField]
    Text textGold;
    [SerializeField]
    Text textStanding;

    //显示游戏结果
    public void Show(List<Cita_GameOverPlayerResult> gameResult)
    {
        // A null or empty list returns before anything changes, so the panel stays hidden and the
        // background music keeps playing.
        if (gameResult == null || gameResult.Count <= 0)
        {
            return;
        }
	    //如果是教学赛的话 就不能执行分享功能
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            // In tutorial mode the share button is hidden; Show itself never turns it back on.
            transform.Find("Content/Buttons/ButtonShare").gameObject.SetActive(false);
        }


	    //游戏结束的时候 停止背景音乐
		Cita_AudioManager.Instance.StopBackGroundSound();
		//显示本局游戏所经历的轮数
        textTime.text = "本局游戏共经历 " + Cita_Game.Instance().roundNum + " " + "轮";
        //用数量进行循环遍历
        for (int i = 0; i < nickname.Length; i++)
        {
            // Slots are indexed in step across nickname, score, skin and flagme, so all four
            // arrays need at least nickname.Length entries.
            nickname[i].gameObject.SetActive(false);
            score[i].SetActive(false);
            skin[i].gameObject.SetActive(false);
            flagme[i].gameObject.SetActive(false);
        }
	    //对GameOverPlayerResult进行循环遍历    GameOverPlayerResult单局游戏的结果
	    //对gameResult里面的每一条数据进行遍历
        for (int i = 0; i < gameResult.Count; i++)
        {
            // Result i goes to slot i, so results appear in the order the list gives them.
            Cita_PlayerData playerData = Cita_Game.Instance().GetPlayerDataByUserid(gameResult[i].playerId);//获取玩家数据

            if (playerData != null)
            {
                if (playerData.skinUrlList!= null && playerData.skinUrlList.Count> 0)
                {
                    // The first skin URL is written back into the result as avatarUrl, and the
                    // image loads asynchronously into the slot; AsyncImageDownload must sit on
                    // this same GameObject.
                    gameResult[i].avatarUrl = playerData.skinUrlList[0];
                    //单独脚本去获取玩家头像图片
                    GetComponent<AsyncImageDownload>().SetAsyncImage(gameResult[i].avatarUrl, skin[i]);

                }
            }

            nickname[i].text = gameResult[i].nickname;//单局游戏的结果 得到信息
            nickname[i].gameObject.SetActive(true);//把它设置上活跃状态
            Text scoreText = score[i].transform.Find("Text").GetComponent<Text>();
            // The total gets a points suffix, e.g. totalScore 12 shows as "12分".
            scoreText.text = gameResult[i].scoreSet.totalScore + "分";//获取它的score设置里面的总分数
            score[i].SetActive(true);//把它的分数也设置上活跃状态
            skin[i].gameObject.SetActive(true);//设置他的皮肤是可视的
            //如果是自己的游戏结果
            if (gameResult[i].playerId == NetManager.Instance().userData.userid)
            {
                // A standing change of zero or more may offer the diamond ad
                // (CouldPlayAdInGame(true)), and a loss may offer the protect ad; Show only turns
                // these buttons on and does not hide them first.
                if (gameResult[i].addStanding >= 0)
                {
                    if (CommonFunc.CouldPlayAdInGame(true))
                    {
                        transform.Find("Content/Buttons/ButtonDiamond").gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (CommonFunc.CouldPlayAdInGame())
                    {
                        transform.Find("Content/Buttons/ButtonProtect").gameObject.SetActive(true);
                    }
                }
                flagme[i].gameObject.SetActive(true);
                //根据输赢播放音乐
                Cita_AudioManager.Instance.PlayGameOver(gameResult[i].iswin == 2 ? "music_game_winner" : "music_game_lose");
                textExp.text = gameResult[i].addExp.ToString();         //增加经验
                textGold.text = gameResult[i].addGold.ToString();       //增加金币
                textStanding.text = gameResult[i].addStanding.ToString();
            }
            else
            {
                flagme[i].gameObject.SetActive(false);
            }
        }

        // With an even result count and a spare slot, the slot just past the last result is also
        // shown. For example, 4 results in 6 slots reveals slot 4, and its name, score text and
        // image are not refilled here.
        if (gameResult.Count%2 == 0 && gameResult.Count < nickname.Length)
        {
            nickname[gameResult.Count].gameObject.SetActive(true);
            score[gameResult.Count].SetActive(true);
            skin[gameResult.Count].gameObject.SetActive(true);
        }
	    //将显示的游戏输赢画面设置为激活状态
        gameObject.SetActive(true);
    }


	//继续游戏的按钮
    public void BtnGameContinue()
    {
        // The sound plays before the mode check, so a click in replay mode still sounds but does
        // nothing else.
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");

		//复盘模式下不处理
        if (Cita_Game.Instance().IsRunMode(RunMode.Replay))
        {
            return;
        }

		//如果是教学模式的话 就回到大厅
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            // Leaving a tutorial sets the run mode back to Online before leaving the room and
            // loading Hall, and it skips FinishGame.
            Cita_Game.SetRunMode(RunMode.Online);
            NetManager.Instance().RequestLeaveRoom();
            SceneManager.LoadScene("Hall");
            return;
        }

        // Normal games call FinishGame first and only then stop all sounds.
        CommonFunc.FinishGame();
        Cita_AudioManager.Instance.StopAllSound();

    }


	//游戏分享的按钮
    public void BtnGameShared()
    {

		//如果是复盘模式或者教学赛的话 就不能分享
        if (Cita_Game.Instance().IsRunMode(RunMode.Replay, RunMode.Tutorial))
        {
            return;
        }
        // Here the mode check runs before the click sound, so replay and tutorial clicks are
        // silent.
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        // Needs a scene object named GlobalListener that carries a GlobalListener component.
        GlobalListener globalListener = GameObject.Find("GlobalListener").GetComponent<GlobalListener>();
        globalListener.ShareSDK_ShareScore();
    }

	//观看视频按钮1   保护自己
    public void OnClickButtonProtect()
    {
        if (Cita_Game.Instance().IsRunMode(RunMode.Replay, RunMode.Tutorial))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        // The protect ad passes false and the diamond ad passes true, each along with its own
        // button object.
        CommonFunc.PlayAdsInGame(false, transform.Find("Content/Buttons/ButtonProtect").gameObject);
    }


	//观看视频按钮2   钻石奖励
    public void OnClickDiamond()
    {
        if (Cita_Game.Instance().IsRunMode(RunMode.Replay, RunMode.Tutorial))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_button_common");
        CommonFunc.PlayAdsInGame(true, transform.Find("Content/Buttons/ButtonDiamond").gameObject);
    }


}
