using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trader card in a hand: its Text shows the card (id, type, what it takes and gives), its
/// "Border" shows while the master may play it.
/// </summary>
public class Spice_HandTraderCard : MonoBehaviour
{
	private Spice_CardData cardData;

	public void Init(int cardid)
	{
		cardData = Spice_CardHelper.Instance().GetCardDataByID(cardid);
		GetComponent<Text>().text = cardData.ID + ":" + cardData.type + ":" + cardData.content1 + ":" + cardData.content2;
		UpdateState(false);
	}

	public void UpdateState(bool enable)
	{
		transform.Find("Border").gameObject.SetActive(enable);
	}

	public Spice_CardData GetCardData()
	{
		return cardData;
	}
}
