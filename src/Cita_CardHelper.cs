/*
 * Builds the card table from a fixed list of colon-separated records and produces the starting
 * pool of card ids. InitCards must run before GetCardDataByID or InitGameFreeCardids, since both
 * read the dictionary it creates. The singleton keeps that dictionary between calls.
 */
using System.Collections.Generic;

public class Cita_CardHelper
{
	private static Cita_CardHelper instance;

	private Dictionary<int, Cita_CardData> allCardDatas;

	/// <summary>
	/// Each record is ID:type:cost:num, as read by ParseCardData. For example, "9:2:3:5" is card 9,
	/// type 2, cost 3, with 5 copies.
	/// </summary>
	private string[] cards_info = new string[30]
	{
		"1:0:1:3", "2:0:2:3", "3:0:3:3", "4:0:5:2", "5:1:1:3", "6:1:2:3", "7:1:3:3", "8:1:5:2", "9:2:3:5", "10:2:4:4",
		"11:2:5:3", "12:3:1:5", "13:3:2:4", "14:3:2:3", "15:3:3:3", "16:3:4:3", "17:3:5:2", "18:4:2:1", "19:4:3:1", "20:4:3:1",
		"21:4:5:1", "22:4:5:1", "23:4:5:1", "24:4:5:1", "25:4:5:1", "26:4:5:1", "27:4:5:1", "28:4:6:1", "29:4:6:1", "30:4:6:1"
	};

	public static Cita_CardHelper Instance()
	{
		if (instance == null)
		{
			instance = new Cita_CardHelper();
		}
		return instance;
	}

	public Dictionary<int, Cita_CardData> InitCards()
	{
		// Each call replaces the whole table; a repeated ID would make Add throw.
		allCardDatas = new Dictionary<int, Cita_CardData>();
		string[] array = cards_info;
		foreach (string cardStr in array)
		{
			Cita_CardData cita_CardData = ParseCardData(cardStr);
			allCardDatas.Add(cita_CardData.ID, cita_CardData);
		}
		return allCardDatas;
	}

	private Cita_CardData ParseCardData(string cardStr)
	{
		// Null or empty input gives null. A record without exactly four fields gives a card whose
		// values were never set from it.
		if (cardStr == null || cardStr.Equals(string.Empty))
		{
			return null;
		}
		Cita_CardData cita_CardData = new Cita_CardData();
		string[] array = cardStr.Split(':');
		if (array != null && array.Length == 4)
		{
			cita_CardData.ID = int.Parse(array[0]);
			cita_CardData.type = int.Parse(array[1]);
			cita_CardData.cost = int.Parse(array[2]);
			cita_CardData.num = int.Parse(array[3]);
		}
		return cita_CardData;
	}

	public Cita_CardData GetCardDataByID(int cardID)
	{
		// Throws KeyNotFoundException for an id that is not in the table.
		return allCardDatas[cardID];
	}

	/// <summary>
	/// Every card id appears num times. With the data above the deck has 67 ids, grouped by card
	/// and not shuffled.
	/// </summary>
	public List<int> InitGameFreeCardids()
	{
		List<int> list = new List<int>();
		foreach (int key in allCardDatas.Keys)
		{
			Cita_CardData cita_CardData = allCardDatas[key];
			for (int i = 0; i < cita_CardData.num; i++)
			{
				list.Add(key);
			}
		}
		return list;
	}
}
