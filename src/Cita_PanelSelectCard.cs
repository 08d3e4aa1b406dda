/*
 * Offers a choice of one card out of two and sends the picked id. Show stores the candidate list
 * and clears the selection, OnClickedSelectCard toggles a flag per card and records its id, and
 * OnClickedConfirm sends that id and closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cita_PanelSelectCard : MonoBehaviour {
    [SerializeField]
    Image[] imageFlag;

    List<int> cardids= null;
    int selectedCardid = -1;

    public void Show(List<int> cardids)
    {
        this.cardids = cardids;
        selectedCardid = -1;
        // Images and flags are refreshed only for exactly two cards; otherwise the panel opens
        // showing whatever it had before.
        if (cardids != null && cardids.Count == 2)
        {
            for (int i = 0; i < cardids.Count; i++)
            {
                // Card i goes to the child Content/Cards/ImageCard0 or ImageCard1.
                Image image = transform.Find("Content/Cards/ImageCard" + i).GetComponent<Image>();
                image.sprite = Cita_SpriteManager.Instance().GetCardSprite(cardids[i]);
            }

            foreach (Image image in imageFlag)
            {
                image.gameObject.SetActive(false);
            }
        }
        gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    public void OnClickedSelectCard(int index)
    {
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//卡牌2选一对话面板

        // Taps past the list length, or before Show has stored a list, are ignored.
        if (cardids != null && index < cardids.Count)
        {
            for (int i = 0; i < imageFlag.Length; i++)
            {
                if (i == index)
                {
                    // Tapping the flagged card again clears the selection, and flagging one card
                    // unflags the other.
                    if (imageFlag[index].gameObject.activeInHierarchy)
                    {
                        imageFlag[index].gameObject.SetActive(false);
                        selectedCardid = -1;
                    }
                    else
                    {
                        imageFlag[index].gameObject.SetActive(true);
                        selectedCardid = cardids[index];
                    }
                }
                else
                {
                    imageFlag[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnClickedConfirm()
    {
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//卡牌2选一对话面板

        // Nothing is sent until a card is selected, and the panel stays open.
        if (selectedCardid == -1)
        {
            CommonFunc.ShowMessage("请选择一张卡牌！");
            return;
        }

        Cita_Game_SendMessage.Instance().SendPlayerActionPickCardComplete(selectedCardid);

        Dismiss();
    }
}
