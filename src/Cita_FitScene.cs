/*
 * Moves a fixed set of UI elements, found by path under the given transform, to fit a different
 * screen layout. Each element is optional, so a missing path is skipped. Most moves add to the
 * current anchoredPosition x, so every extra call shifts them again. Only the Cards margins are
 * set to absolute values.
 */
using UnityEngine;

public class Cita_FitScene : MonoBehaviour 
{


	public static void FitiPhoneX(Transform transform)
	{
		//关闭房间按钮
		Transform btnQuit = transform.Find("PanelTop/BtnQuit");
		// Transform.Find returns null when the path doesn't exist, so a scene without this element
		// keeps its layout.
		if(btnQuit != null)
		{
			RectTransform btnQuitRectTransform = btnQuit.GetComponent<RectTransform>();
			btnQuitRectTransform.anchoredPosition = new Vector2(btnQuitRectTransform.anchoredPosition.x+30,btnQuitRectTransform.anchoredPosition.y);
		}

		//左侧玩家头像
		Transform panelPlayer1 = transform.Find("PanelPlayers/PanelPlayer1");
		if(panelPlayer1 != null)
		{
			RectTransform panel1RectTransform = panelPlayer1.GetComponent<RectTransform>();
			panel1RectTransform.anchoredPosition = new Vector2(panel1RectTransform.anchoredPosition.x+40,panel1RectTransform.anchoredPosition.y);
		}

		//右侧玩家头像
		Transform panelPlayer2 = transform.Find("PanelPlayers/PanelPlayer2");
		if(panelPlayer2 != null)
		{
			RectTransform panel3RectTransform = panelPlayer2.GetComponent<RectTransform>();
			panel3RectTransform.anchoredPosition = new Vector2(panel3RectTransform.anchoredPosition.x+40,panel3RectTransform.anchoredPosition.y);
		}

		//自己头像
		Transform panelPlayer0 = transform.Find("PanelPlayers/PanelPlayer0");
		if(panelPlayer0 != null)
		{
			RectTransform panel0RectTransform = panelPlayer0.GetComponent<RectTransform>();
			panel0RectTransform.anchoredPosition = new Vector2(panel0RectTransform.anchoredPosition.x+40,panel0RectTransform.anchoredPosition.y);
		}

		//自己建筑区域
		Transform buildCards = transform.Find("PanelPlayers/PanelPlayer0/Content/BuildCards");
		if(buildCards != null)
		{
			RectTransform panelBuildRectTransform = buildCards.GetComponent<RectTransform>();
			// BuildCards sits under PanelPlayer0, which has already moved 40 to the right.
			// Assuming unit scale, this -70 nets out to about 30 to the left.
			panelBuildRectTransform.anchoredPosition = new Vector2(panelBuildRectTransform.anchoredPosition.x-70,panelBuildRectTransform.anchoredPosition.y);
		}

		//自己手牌区域
		Transform cards = transform.Find("PanelPlayers/PanelPlayer0/Content/Cards");
		if(cards != null)
		{
			RectTransform cardsRectTransform = cards.GetComponent<RectTransform>();
			// offsetMin and offsetMax set the stretch margins outright: 444 left, 190 bottom, 480
			// right and 0 top. They replace the prefab's margins, so repeated calls don't
			// accumulate.
			cardsRectTransform.offsetMin = new Vector2(444,190);
			cardsRectTransform.offsetMax = new Vector2(-480,0);			
		}

		//聊天面板
		Transform voicePanel = transform.Find("PanelVoice");
		if(voicePanel != null)
		{
			RectTransform voicePanelRectTransform = voicePanel.GetComponent<RectTransform>();
			voicePanelRectTransform.anchoredPosition = new Vector2(voicePanelRectTransform.anchoredPosition.x+60,voicePanelRectTransform.anchoredPosition.y);
		}
		
		//聊天按钮
		Transform btnChat = transform.Find("ButtonChat");
		if(btnChat != null)
		{
			RectTransform btnChatRectTransform = btnChat.GetComponent<RectTransform>();
			btnChatRectTransform.anchoredPosition = new Vector2(btnChatRectTransform.anchoredPosition.x-30,btnChatRectTransform.anchoredPosition.y);
		}



	}
}
