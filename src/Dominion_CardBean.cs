/*
 * Holds the fixed table of Dominion card data and looks cards up by code. Card builds each entry
 * from a CardKind, taking the kind's int value as the code, the type as an int and the enum
 * member's name as the English name. GetCardBean finds an entry by its code. LibraryCard holds a
 * single card code.
 */
using System.Collections.Generic;

/// <summary>
/// A Dominion card: its code (CardKind), type (CardType), cost and English name (the prefab's name).
/// </summary>
public class CardBean
{
    public int cardcode;
    /// <summary>
    /// A CardType value stored as an int; callers such as Dominion_Data's checks compare it with
    /// (int)CardType.Action and the other types.
    /// </summary>
    public int cardtype;
    public int costnum;
    /// <summary>
    /// This equals the CardKind member's name, so Enum.Parse on it gives the kind back. It is also
    /// passed to GetCardPrefab and names the card's clip under Dominion/Sound.
    /// </summary>
    public string cardenname;

    /// <summary>
    /// The 33 cards of the base set in CardKind order.
    /// </summary>
    public static readonly List<CardBean> cardList = new List<CardBean>
    {
        Card(CardKind.Cellar, CardType.Action, 2),
        Card(CardKind.Chapel, CardType.Action, 2),
        Card(CardKind.Moat, CardType.Action, 2),
        Card(CardKind.Harbinger, CardType.Action, 3),
        Card(CardKind.Merchant, CardType.Action, 3),
        Card(CardKind.Vassal, CardType.Action, 3),
        Card(CardKind.Village, CardType.Action, 3),
        Card(CardKind.Workshop, CardType.Action, 3),
        Card(CardKind.Bureaucart, CardType.Action, 4),
        Card(CardKind.Gardens, CardType.Score, 4),
        Card(CardKind.Militia, CardType.Action, 4),
        Card(CardKind.Moneylender, CardType.Action, 4),
        Card(CardKind.Poacher, CardType.Action, 4),
        Card(CardKind.Remodel, CardType.Action, 4),
        Card(CardKind.Smithy, CardType.Action, 4),
        Card(CardKind.Throneroom, CardType.Action, 4),
        Card(CardKind.Bandit, CardType.Action, 5),
        Card(CardKind.Councilroom, CardType.Action, 5),
        Card(CardKind.Festival, CardType.Action, 5),
        Card(CardKind.Laboratory, CardType.Action, 5),
        Card(CardKind.Library, CardType.Action, 5),
        Card(CardKind.Market, CardType.Action, 5),
        Card(CardKind.Mine, CardType.Action, 5),
        Card(CardKind.Sentry, CardType.Action, 5),
        Card(CardKind.Witch, CardType.Action, 5),
        Card(CardKind.Artisan, CardType.Action, 6),
        Card(CardKind.Copper, CardType.Gold, 0),
        Card(CardKind.Silver, CardType.Gold, 3),
        Card(CardKind.Gold, CardType.Gold, 6),
        Card(CardKind.Estate, CardType.Score, 2),
        Card(CardKind.Duchy, CardType.Score, 5),
        Card(CardKind.Province, CardType.Score, 8),
        Card(CardKind.Curse, CardType.Curse, 0),
    };

    static CardBean Card(CardKind kind, CardType type, int cost)
    {
        return new CardBean { cardcode = (int)kind, cardtype = (int)type, costnum = cost, cardenname = kind.ToString() };
    }

    public static CardBean GetCardBean(int cardcode)
    {
        // A linear search of the 33 entries. A code with no entry returns null, as List.Find does.
        return cardList.Find(c => c.cardcode == cardcode);
    }
}

/// <summary>
/// A card the Library drew, one by one, before it is reported to the server.
/// </summary>
public class LibraryCard
{
    public int cardcode;
}
