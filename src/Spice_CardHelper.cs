/*
 * Builds the card catalogue from a table of colon-separated records and exposes it through a
 * lazily created singleton. InitCards must run before any getter, because until then the
 * dictionary and lists are null. Each record is parsed into a Spice_CardData, stored by ID, and
 * sorted into origin, common or score lists by its function field. Origin IDs are repeated num
 * times, while common and score IDs appear once each. GetSpiceGroup turns a string of digit pairs
 * into per-colour spice counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Spice_CardHelper
{
    private static Spice_CardHelper instance;
    /// <summary>
    /// Keyed by card ID; a duplicate ID in the table makes InitCards throw on Add.
    /// </summary>
    private Dictionary<int, Spice_CardData> allCardDatas;
    /// <summary>
    /// The same ID can appear several times here, once per copy given by the record's num field.
    /// </summary>
    private List<int> originTraderCards;
    private List<int> commonTraderCards;
    private List<int> scoreCards;

    /// <summary>
    /// Each record has seven fields in the order ParseCardData reads them: ID, function, type, num,
    /// two text fields kept as strings, and designid.
    /// </summary>
    private string[] cards_info = {
        "1:0:0:5:02:-1:1",
        "2:0:1:5:2:-1:2",

        "3:1:0:1:03:-1:3",
        "4:1:0:1:04:-1:3",
        "5:1:0:1:0111:-1:3",
        "6:1:0:1:0211:-1:3",
        "7:1:0:1:12:-1:3",
        "8:1:0:1:0121:-1:3",
        "9:1:0:1:21:-1:3",
        "10:1:0:1:31:-1:3",

        "11:1:1:1:3:-1:2",

        "12:1:2:1:03:1121:4",
        "13:1:2:1:05:23:4",
        "14:1:2:1:04:2131:4",
        "15:1:2:1:03:31:4",
        "16:1:2:1:02:12:4",
        "17:1:2:1:04:22:5",
        "18:1:2:1:02:21:5",
        "19:1:2:1:05:32:5",
        "20:1:2:1:03:13:5",
        "21:1:2:1:12:22:5",
        "22:1:2:1:13:23:6",
        "23:1:2:1:13:32:6",
        "24:1:2:1:12:0321:6",
        "25:1:2:1:11:03:6",
        "26:1:2:1:13:0322:6",
        "27:1:2:1:12:0231:7",
        "28:1:2:1:0111:31:7",
        "29:1:2:1:13:012131:7",
        "30:1:2:1:22:0213:7",
        "31:1:2:1:21:0112:7",
        "32:1:2:1:21:12:8",
        "33:1:2:1:22:32:8",
        "34:1:2:1:23:33:8",
        "35:1:2:1:0221:32:8",
        "36:1:2:1:21:0411:8",
        "37:1:2:1:22:1231:9",
        "38:1:2:1:22:021131:9",
        "39:1:2:1:31:13:9",
        "40:1:2:1:31:0321:9",
        "41:1:2:1:32:011123:9",
        "42:1:2:1:31:22:10",
        "43:1:2:1:31:011121:10",
        "44:1:2:1:31:0212:10",
        "45:1:2:1:32:1322:10",

        "46:2:3:1:0212:6:1",
        "47:2:3:1:0312:7:1",
        "48:2:3:1:14:8:1",
        "49:2:3:1:0222:8:1",
        "50:2:3:1:0213:8:2",
        "51:2:3:1:021131:9:2",
        "52:2:3:1:0322:9:2",
        "53:2:3:1:15:10:2",
        "54:2:3:1:1222:10:3",
        "55:2:3:1:0232:10:3",
        "56:2:3:1:0223:11:3",
        "57:2:3:1:0332:11:3",
        "58:2:3:1:1322:12:4",
        "59:2:3:1:24:12:4",
        "60:2:3:1:012231:12:4",
        "61:2:3:1:1232:12:4",
        "62:2:3:1:122131:12:5",
        "63:2:3:1:01112131:12:5",
        "64:2:3:1:1223:13:5",
        "65:2:3:1:021222:13:5",
        "66:2:3:1:2232:14:6",
        "67:2:3:1:1332:14:6",
        "68:2:3:1:03112131:14:6",
        "69:2:3:1:0233:14:6",
        "70:2:3:1:021232:15:7",
        "71:2:3:1:25:15:7",
        "72:2:3:1:34:16:7",
        "73:2:3:1:1233:16:8",
        "74:2:3:1:01132131:16:8",
        "75:2:3:1:2332:17:8",
        "76:2:3:1:022232:17:9",
        "77:2:3:1:01112331:18:9",
        "78:2:3:1:2233:18:9",
        "79:2:3:1:122232:19:10",
        "80:2:3:1:35:20:10",
        "81:2:3:1:01112133:20:10"
    };

    public Spice_CardHelper()
    {
    }

    /// <summary>
    /// Creates the helper without filling it; InitCards still has to be called.
    /// </summary>
    public static Spice_CardHelper Instance()
    {
        if (instance == null)
        {
            instance = new Spice_CardHelper();
        }
        return instance;
    }

    /// <summary>
    /// Builds new collections on every call, so lists returned by earlier getter calls keep the old
    /// contents.
    /// </summary>
    public void InitCards()
    {
        allCardDatas = new Dictionary<int, Spice_CardData>();
        originTraderCards = new List<int>();
        commonTraderCards = new List<int>();
        scoreCards = new List<int>();
        foreach (string card_str in cards_info)
        {
            // A null result here would be dereferenced on the next line, so every table entry must
            // be non-empty.
            Spice_CardData cardData = ParseCardData(card_str);
            allCardDatas.Add(cardData.ID, cardData);
            switch (cardData.function)
            {
                case Spice_CardFunction.Origin:
                    // For origin cards, num sets how many copies go in the list; for common and
                    // score cards, num is not used here.
                    for (int i = 0; i < cardData.num; i++)
                    {
                        originTraderCards.Add(cardData.ID);
                    }
                    break;
                case Spice_CardFunction.Common:
                    commonTraderCards.Add(cardData.ID);
                    break;
                case Spice_CardFunction.Score:
                    scoreCards.Add(cardData.ID);
                    break;
            }
        }
    }

    /// <summary>
    /// A record without exactly seven fields returns a card with default values (ID 0, null text).
    /// A non-numeric number field makes Int32.Parse throw FormatException.
    /// </summary>
    private Spice_CardData ParseCardData(string cardStr)
    {
        if (cardStr == null || cardStr.Equals(string.Empty))
        {
            return null;
        }
        Spice_CardData cardData = new Spice_CardData();
        string[] content = cardStr.Split(':');
        if (content != null && content.Length == 7)
        {
            cardData.ID = Int32.Parse(content[0]);
            cardData.function = Int32.Parse(content[1]);
            cardData.type = Int32.Parse(content[2]);
            cardData.num = Int32.Parse(content[3]);
            cardData.content1 = content[4];
            cardData.content2 = content[5];
            cardData.designid = Int32.Parse(content[6]);
        }
        return cardData;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an ID not in the table.
    /// </summary>
    public Spice_CardData GetCardDataByID(int cardID)
    {
        return allCardDatas[cardID];
    }

    /// <summary>
    /// Returns the stored list itself; Spice_TableData copies it before drawing from it.
    /// </summary>
    public List<int> GetOriginTraderCards()
    {
        return originTraderCards;
    }

    public List<int> GetCommonTraderCards()
    {
        return commonTraderCards;
    }

    public List<int> GetScoreCards()
    {
        return scoreCards;
    }

    /// <summary>
    /// Reads the string two characters at a time as a type digit followed by a count digit, so each
    /// count is 0 to 9. A leftover odd character is ignored, a repeated type overwrites rather than
    /// adds, and a type outside 0 to 3 is skipped. For example, "1324" gives red 3 and brown 4,
    /// with the other counts 0.
    /// </summary>
    public Spice_SpiceGroup GetSpiceGroup(string content)
    {
        Spice_SpiceGroup spiceGroup = new Spice_SpiceGroup();
        for (int i = 0; i < content.Length / 2; i++)
        {
            int type = int.Parse(content[i * 2].ToString());
            int num = int.Parse(content[i * 2 + 1].ToString());
            switch (type)
            {
                case 0:
                    spiceGroup.yellow_num = num;
                    break;
                case 1:
                    spiceGroup.red_num = num;
                    break;
                case 2:
                    spiceGroup.green_num = num;
                    break;
                case 3:
                    spiceGroup.brown_num = num;
                    break;
            }
        }
        return spiceGroup;
    }
}
