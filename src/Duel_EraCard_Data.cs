using System.Collections.Generic;

/// <summary>
/// An era card's data. The scoring reads only the guild cards' reward: the colour groups (or 8
/// wonders, 9 gold) that the guild counts in the city that has the most.
/// </summary>
public class Duel_EraCard_Data
{
    public class AdvancedSameTypeReward
    {
        public int[] elementTypes;
    }

    public class CardWorth
    {
        public AdvancedSameTypeReward advReward;
    }

    public int cardId;
    public CardWorth worth = new CardWorth();

    /// <summary>
    /// The seven guild cards (colour group 7). The server's card ids are not in the code: the guilds
    /// are numbered here after the 20 cards of the third age (301-320).
    /// </summary>
    public static readonly Dictionary<int, Duel_EraCard_Data> Cards = new Dictionary<int, Duel_EraCard_Data>
    {
        { 321, Guild(321, 1, 2) },  // 船主公会: brown and grey cards
        { 322, Guild(322, 3) },     // 法官公会: blue cards
        { 323, Guild(323, 4) },     // 科学家公会: green cards
        { 324, Guild(324, 5) },     // 商人公会: yellow cards
        { 325, Guild(325, 6) },     // 战术家公会: red cards
        { 326, Guild(326, 8) },     // 建筑师公会: wonders
        { 327, Guild(327, 9) },     // 放贷者公会: gold
    };

    static Duel_EraCard_Data Guild(int cardId, params int[] elementTypes)
    {
        Duel_EraCard_Data card = new Duel_EraCard_Data { cardId = cardId };
        card.worth.advReward = new AdvancedSameTypeReward { elementTypes = elementTypes };
        return card;
    }
}
