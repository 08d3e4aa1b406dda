using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 玩家座位: one seat under the player root, with the player's name and the IDs of the cards in his hand, shown as
/// text.
/// </summary>
public class Uno_Player : MonoBehaviour {

    [SerializeField] private Text   textInfo;
    private string                  playerName;
    private List<int>               cardIDList  = new List<int>();

    public void Init(string strName)
    {
        playerName = strName;
        cardIDList.Clear();
        RefreshInfo();
    }

    public string GetPlayerName()
    {
        return playerName;
    }

    public List<int> GetCardIDList()
    {
        return cardIDList;
    }

    public void AddCard(int cardID)
    {
        cardIDList.Add(cardID);
        RefreshInfo();
    }

    public void RemoveCard(int cardID)
    {
        cardIDList.Remove(cardID);
        RefreshInfo();
    }

    /// <summary>
    /// Takes the cards in this hand out of the full deck that is about to be reshuffled.
    /// </summary>
    public void ClearCardInHeap(List<int> list)
    {
        for (int i = 0; i < cardIDList.Count; i++)
        {
            list.Remove(cardIDList[i]);
        }
    }

    private void RefreshInfo()
    {
        textInfo.text = string.Format("{0}: {1}", playerName, cardIDList.Count);
    }
}
