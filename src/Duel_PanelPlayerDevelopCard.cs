/*
 * Shows a player's development cards as icons on this object's children, one child per card in
 * list order, and opens a detail view for a clicked icon. Refresh_Develop keeps a copy of the card
 * ids so that a click index maps back to a card id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Duel_PanelPlayerDevelopCard : MonoBehaviour
{
    /// <summary>
    /// 数据临时缓存
    /// </summary>
    private List<int> develops = new List<int>();


    [SerializeField]
    private Duel_PanelSeeDevelopCard panelSeeDevelop;


    /// <summary>
    /// 界面初始化
    /// </summary>
    public void InitPanel()
    {
        // Hides every child, used when there are no cards to show.
        for (int i = 0; i < base.transform.childCount; i++)
        {
            base.transform.GetChild(i).gameObject.SetActive(false);
        }
    }


    public void Refresh_Develop(Duel_PlayerInfo playerInfoData)
    {
        if (playerInfoData != null)
        {
            // A null player changes nothing, while a null or empty card list hides all icons.
            if (playerInfoData.ownDevelop == null || playerInfoData.ownDevelop.Count <= 0)
            {
                InitPanel();
            }
            else
            {
                develops.Clear();
                develops.AddRange(playerInfoData.ownDevelop);
                // The cache is replaced first. If there are more cards than children, no icon is
                // updated, and children past the list's length keep their previous state.
                if (develops.Count <= base.transform.childCount)
                {
                    for (int i = 0; i < develops.Count; i++)
                    {

                        base.transform.GetChild(i).gameObject.SetActive(true);

                        Image image = base.transform.GetChild(i).GetComponent<Image>();

                        image.sprite = Duel_Game.Instance().GetSpriteManager().GetSpriteDevelop(develops[i]);

                    }
                }
            }
        }
    }


    /// <summary>
    /// 查看发展卡牌
    /// </summary>
    /// <param name="index"></param>
    public void Onclick_SeeCardInfo(int index)
    {
        // Indices outside the cached list are ignored.
        if (index < 0 || index >= develops.Count)
        {
            return;
        }

        panelSeeDevelop.ShowDevelopCard(develops[index]);
        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");
    }
}
