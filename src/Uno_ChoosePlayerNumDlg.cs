/*
 * Sets how many seats a game uses, shows only those seats under the player root, then starts the
 * game.
 */
using UnityEngine;

public class Uno_ChoosePlayerNumDlg : MonoBehaviour {

    public void OnClick_Choose(int num)
    {
        SetPlayersVisible(num);
        gameObject.SetActive(false);
        Uno_GameController.Instance().StartGame();
    }

    public void SetPlayersVisible(int num)
    {
        // Seats 0, 2 and 4 always show. Four players add seat 3, five add seats 1 and 5, and six
        // show all seats; any other number keeps three. The root needs at least six children.
        int[] arrPlayerIdx =    { 1, 0, 1, 0, 1, 0 };
        switch (num)
        {
            case 3:
                break;
            case 4:
                arrPlayerIdx[3] = 1;
                break;
            case 5:
                arrPlayerIdx[1] = 1;arrPlayerIdx[5] = 1;
                break;
            case 6:
                arrPlayerIdx[1] = 1; arrPlayerIdx[3] = 1; arrPlayerIdx[5] = 1;
                break;
            default:
                break;
        }

        Transform transPlayers = Uno_GameController.Instance().GetPlayerRoot();
        for (int i = 0; i < arrPlayerIdx.Length; i++)
        {
            transPlayers.GetChild(i).gameObject.SetActive(arrPlayerIdx[i] == 1);
        }
    }
}
