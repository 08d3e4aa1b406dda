/*
 * Keeps a copy of the master's hand with one button per card, and tracks which positions are
 * picked. UpdateCards rebuilds the buttons and clears the picks, and SetSelectedStatus changes the
 * pick mode and also clears them. A click toggles a position and redraws the labels, and
 * GetSelectedIds turns the picked positions back into card ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The master's hand on his panel ("Content/Cards"): one button a card, showing "id(cost)" and a
/// "*" when picked. Type_Build picks one card, Type_Reset any number.
/// </summary>
public class Cita_UpdateSelfHandCard : MonoBehaviour
{
	private List<int> cards = new List<int>();

	/// <summary>
	/// These are positions in cards, not card ids, so two copies of one card can be picked
	/// separately: hand [5,5,12] with positions 1 and 2 picked gives ids [5,12].
	/// </summary>
	private List<int> selectedIndexs = new List<int>();

	private Cita_HandCardSelectedType selectedType = Cita_HandCardSelectedType.Type_Build;

	public void UpdateCards(List<int> cards)
	{
		this.cards = new List<int>(cards);
		selectedIndexs.Clear();
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame. Detaching now keeps the old buttons
		// from taking the child indexes that UpdateSelectedFlag reads with GetChild(i).
		transform.DetachChildren();
		for (int i = 0; i < this.cards.Count; i++)
		{
			int index = i;
			GameObject objectCard = new GameObject("Card" + i);
			objectCard.transform.SetParent(transform);
			objectCard.AddComponent<Text>();
			objectCard.AddComponent<Button>().onClick.AddListener(() => OnClickedCard(index));
		}
		UpdateSelectedFlag();
	}

	public IEnumerable<int> GetSelectedIds()
	{
		List<int> ids = new List<int>();
		foreach (int index in selectedIndexs)
		{
			ids.Add(cards[index]);
		}
		return ids;
	}

	public void SetSelectedStatus(Cita_HandCardSelectedType selectedType)
	{
		this.selectedType = selectedType;
		selectedIndexs.Clear();
		UpdateSelectedFlag();
	}

	public void OnClickedCard(int index)
	{
		if (selectedIndexs.Contains(index))
		{
			selectedIndexs.Remove(index);
		}
		else
		{
			if (selectedType == Cita_HandCardSelectedType.Type_Build)
			{
				// In Type_Build a new pick replaces the old one.
				selectedIndexs.Clear();
			}
			selectedIndexs.Add(index);
		}
		UpdateSelectedFlag();
	}

	private void UpdateSelectedFlag()
	{
		for (int i = 0; i < cards.Count; i++)
		{
			string text = cards[i] + "(" + Cita_CardHelper.Instance().GetCardDataByID(cards[i]).cost + ")";
			transform.GetChild(i).GetComponent<Text>().text = selectedIndexs.Contains(i) ? "*" + text : text;
		}
	}
}
