/*
 * Handles the colour choice after a general or king card. Offline and in the tutorial the dialog
 * closes, shows who chose which colour and hands the colour to Uno_GameController. Online it only
 * sends the choice to the server, once each time the dialog is shown. Watch and replay modes
 * ignore clicks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Uno_ChooseColorDlg : MonoBehaviour {

    [SerializeField] private GameObject msgBox;
    [SerializeField] private Text       msg;
    public int                          playerIndex;
    public Uno_Data.CardType            cardType;
    private bool                        bClicked;
    public int                          cardID = -1;

    private void OnEnable()
    {
        // Re-arms the single online request each time the dialog opens.
        bClicked = false;
    }
    public void OnClick_Choose(int color)
    {
        if (Uno_GameController.runMode == RunMode.Watch || Uno_GameController.runMode == RunMode.Replay)    return;
        // The tutorial accepts only colour 2, red in Uno_Data.CardType.
        if (Uno_GameController.runMode == RunMode.Tutorial && color != 2)
        {
            ShowMessage("请选择红色");
            return;
        }

        if (Uno_GameController.Instance().IsLocalPlayer(playerIndex))
        {
            Uno_GameController.Instance().PlaySoundClickChooseColor();
        }

        if (Uno_GameController.runMode == RunMode.Offline || Uno_GameController.runMode == RunMode.Tutorial)
        {
            gameObject.SetActive(false);
            string strMsg = GetChooseMsg(playerIndex, color);
            ShowMessage(strMsg);
            Uno_GameController.Instance().onlyColor = color;
            // Passes the first card ID of the chosen colour: red, 2, gives 26.
            Uno_GameController.Instance().RefreshDirectColor(color * Uno_Data.MAX_CARD_NUM);
            Uno_GameController.Instance().AfterChooseColor(playerIndex, cardType, color);
        }
        else
        {
            // Later clicks send nothing until the dialog is enabled again.
            if (!bClicked)
            {
                NetManager.Instance().netSendMsg.uno.Send_ReqChooseColor(color, cardID);
            }
            bClicked = true;
        }
    }

    public string GetChooseMsg(int tmpPlayerIndex, int color)
    {
        List<Uno_Player> list = Uno_GameController.Instance().GetPlayerList();
        string strName = list[tmpPlayerIndex].GetPlayerName(); ;
        string strMsg = string.Empty;
        // Colour 4 or higher gives an empty message.
        switch ((Uno_Data.CardType)color)
        {
            case Uno_Data.CardType.eBlue:
                strMsg = string.Format("{0}选择了蓝色", strName);
                break;
            case Uno_Data.CardType.eGreen:
                strMsg = string.Format("{0}选择了绿色", strName);
                break;
            case Uno_Data.CardType.eRed:
                strMsg = string.Format("{0}选择了红色", strName);
                break;
            case Uno_Data.CardType.eYellow:
                strMsg = string.Format("{0}选择了黄色", strName);
                break;
            default:
                break;
        }
        return strMsg;
    }

    public void ShowMessage(string str)
    {
        msgBox.SetActive(true);
        msg.text = str;
        // Each new message restarts the 1.5-second timer, so an earlier close call can't hide it
        // early.
        CancelInvoke();
        Invoke("CloseMessage", 1.5f);
    }
    private void CloseMessage()
    {
        msgBox.SetActive(false);
    }
}
