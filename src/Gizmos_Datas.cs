/*
 * Builds the Gizmos card set from compact tables. Each row of level1, level2 and level3 names a
 * skillType, a colour, a score and a cost, and Deck expands it into one card or, for colour 0,
 * into four cards of colours 1-4. Card looks up the skillType in skills to get the card's type and
 * a setter that fills the matching skill field for that colour, and Build uses reflection to turn
 * on one colour-named flag of Gizmos_BuildCardSkillBean. The constructor runs all of this, so each
 * instance holds its own new card objects.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The card set: three decks of 24 cards (levels 1-3) and 4 start cards. Each skill has its own
/// skillType (its icon in cardSkillSprites); where a skill depends on a colour, the colour is the
/// card's own.
/// </summary>
public class Gizmos_Datas
{
    /// <summary>
    /// Filled by the constructor in row order, with colours 1-4 in turn within a row.
    /// </summary>
    public List<Gizmos_CardBean> cards1, cards2, cards3, cardsStart;

    /// <summary>
    /// Indexed by colour minus 1; together with buildNames it forms the field names that Build
    /// sets.
    /// </summary>
    static readonly string[] colorNames = { "black", "blue", "yellow", "red" };
    /// <summary>
    /// Indexed by kind 0-5, which matches skillTypes 19-24 in the skills table.
    /// </summary>
    static readonly string[] buildNames = { "ChooseBall", "Add1Score", "Add2Score", "AppendOrder", "AppendSearch", "AppendFreeBuyBuildLevel1Card" };

    // skillType -> card type and how the skill is set up for a card of colour c.
    static readonly (int type, Action<Gizmos_CardBean, int> set)[] skills =
    {
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addBallMaxNum = 1 }),                        // 0
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addOrderMaxNum = 1, addBallMaxNum = 1 }),    // 1
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addSearchMaxNum = 1, addBallMaxNum = 1 }),   // 2
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addBallMaxNum = 2, forbidOrder = true }),    // 3
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addBallMaxNum = 2, forbidSearch = true }),   // 4
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { buildCard2Minus1BallNum = 1 }),              // 5
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { buildOrderCardMinus1BallNum = 1 }),          // 6
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { buildSearchCardMinus1BallNum = 1 }),         // 7
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addScoreEqualBalls = true }),                // 8
        (1, (b, c) => b.appendCardSkillBean = new Gizmos_AppendCardSkillBean { addScoreEqualScoreCardsNum = true }),        // 9
        (2, (b, c) => b.exchangeCardSkillBean = Exchange(c, 5, 1)),                                                         // 10 c -> any
        (2, (b, c) => b.exchangeCardSkillBean = Exchange(c, c, 2)),                                                         // 11 c -> 2 c
        (2, (b, c) => { b.exchangeCardSkillBean = Exchange(c, 5, 1); b.exchangeCardSkillBean.exchangeList.AddRange(Exchange(c % 4 + 1, 5, 1).exchangeList); }), // 12 c or next -> any
        (3, (b, c) => b.orderCardSkillBean = new Gizmos_OrderCardSkillBean { choose1Ball = true }),                          // 13
        (3, (b, c) => b.orderCardSkillBean = new Gizmos_OrderCardSkillBean { random1Ball = true }),                          // 14
        (3, (b, c) => b.orderCardSkillBean = new Gizmos_OrderCardSkillBean { random3Ball = true }),                          // 15
        (3, (b, c) => b.orderCardSkillBean = new Gizmos_OrderCardSkillBean { add1Score = true }),                            // 16
        (4, (b, c) => b.chooseBallSkillToRandomColors = new List<int> { c }),                                               // 17
        (4, (b, c) => b.chooseBallSkillToRandomColors = new List<int> { c, c % 4 + 1 }),                                    // 18
        (5, (b, c) => Build(b, c, 0)), (5, (b, c) => Build(b, c, 1)), (5, (b, c) => Build(b, c, 2)),                         // 19-21
        (5, (b, c) => Build(b, c, 3)), (5, (b, c) => Build(b, c, 4)), (5, (b, c) => Build(b, c, 5)),                         // 22-24
        (5, (b, c) => b.buildCardSkillBean = new Gizmos_BuildCardSkillBean { buildOrderCardChoose2Ball = true }),            // 25
        (5, (b, c) => b.buildCardSkillBean = new Gizmos_BuildCardSkillBean { buildOrderCardAdd2Score = true }),              // 26
        (5, (b, c) => b.buildCardSkillBean = new Gizmos_BuildCardSkillBean { buildCard2Choose2Ball = true }),                // 27
    };

    // Rows of {skillType, colour (0 = one card of each colour 1-4), score, payNum}.
    static readonly int[][] level1 =
    {
        new[] { 13, 0, 1, 1 }, new[] { 16, 0, 1, 1 }, new[] { 17, 0, 1, 1 }, new[] { 10, 0, 1, 1 }, new[] { 19, 0, 1, 1 },
        new[] { 18, 2, 1, 1 }, new[] { 18, 4, 1, 1 }, new[] { 0, 1, 0, 1 }, new[] { 0, 3, 0, 1 },
    };
    /// <summary>
    /// The 5 rows of colour 0 give 20 cards, and the 4 single-colour rows bring the deck to 24.
    /// </summary>
    static readonly int[][] level2 =
    {
        new[] { 14, 0, 2, 2 }, new[] { 11, 0, 2, 2 }, new[] { 20, 0, 2, 3 }, new[] { 22, 0, 2, 2 }, new[] { 23, 0, 2, 2 },
        new[] { 27, 5, 3, 3 }, new[] { 1, 2, 2, 2 }, new[] { 2, 4, 2, 2 }, new[] { 12, 1, 2, 3 },
    };
    /// <summary>
    /// The 3 rows of colour 0 give 12 cards, and 12 single-colour rows give the other 12. Rows with
    /// colour 5 make any-colour cards, whose payColor 5 accepts any one colour.
    /// </summary>
    static readonly int[][] level3 =
    {
        new[] { 21, 0, 4, 4 }, new[] { 24, 0, 4, 4 }, new[] { 15, 0, 4, 4 },
        new[] { 25, 5, 5, 5 }, new[] { 26, 5, 5, 5 }, new[] { 12, 3, 4, 4 },
        new[] { 3, 1, 4, 4 }, new[] { 4, 2, 4, 4 }, new[] { 5, 3, 4, 4 }, new[] { 6, 4, 4, 4 }, new[] { 7, 1, 4, 4 },
        new[] { 8, 2, 3, 5 }, new[] { 9, 3, 3, 5 }, new[] { 5, 4, 4, 4 }, new[] { 6, 2, 4, 4 },
    };
    /// <summary>
    /// One start card per entry, each built with level 0, colour 0, score 0 and cost 0.
    /// </summary>
    static readonly int[] startSkills = { 13, 14, 16, 0 };

    public Gizmos_Datas()
    {
        cards1 = Deck(1, level1);
        cards2 = Deck(2, level2);
        cards3 = Deck(3, level3);
        cardsStart = new List<Gizmos_CardBean>();
        foreach (int skill in startSkills)
            cardsStart.Add(Card(skill, 0, 0, 0, 0));
    }

    /// <summary>
    /// For example, level-1 row {13, 0, 1, 1} yields four filing-trigger cards, black to red, each
    /// worth 1 point and costing 1 ball of its own colour.
    /// </summary>
    static List<Gizmos_CardBean> Deck(int level, int[][] rows)
    {
        var deck = new List<Gizmos_CardBean>();
        foreach (var row in rows)
        {
            if (row[1] != 0)
                deck.Add(Card(row[0], level, row[1], row[2], row[3]));
            else
                for (int color = 1; color < 5; color++)
                    deck.Add(Card(row[0], level, color, row[2], row[3]));
        }
        return deck;
    }

    /// <summary>
    /// payColor is copied from colour, so each card is paid in its own colour, with 5 meaning any
    /// one colour.
    /// </summary>
    static Gizmos_CardBean Card(int skillType, int level, int color, int score, int payNum)
    {
        var card = new Gizmos_CardBean { skillType = skillType, level = level, color = color, score = score, payNum = payNum, payColor = color, type = skills[skillType].type };
        // The setter runs after type is set and fills only the skill field its entry names, so a
        // card's other skill fields stay null.
        skills[skillType].set(card, color);
        return card;
    }

    static Gizmos_ExchangeCardSkillBean Exchange(int from, int to, int num)
    {
        // This makes a single conversion. Skill 12 appends a second one from the next colour, c %
        // 4 + 1, so colour 4 wraps to 1; for example, a black card (1) converts black or blue into
        // any colour.
        return new Gizmos_ExchangeCardSkillBean { exchangeList = new List<Gizmos_ExchangeBallBean> { new Gizmos_ExchangeBallBean { fromColor = from, toColor = to, toNum = num } } };
    }

    static void Build(Gizmos_CardBean card, int color, int kind)
    {
        card.buildCardSkillBean = new Gizmos_BuildCardSkillBean();
        // The field name is the colour name plus the kind name, so colour 2 with kind 1 gives
        // blueAdd1Score, and only that flag becomes true. The colour must be 1-4 here, and it is:
        // every row that uses skillTypes 19-24 has colour 0, which Deck expands to 1-4.
        typeof(Gizmos_BuildCardSkillBean).GetField(colorNames[color - 1] + buildNames[kind]).SetValue(card.buildCardSkillBean, true);
    }
}
