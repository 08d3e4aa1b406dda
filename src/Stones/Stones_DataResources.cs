/*
 * Builds, once, the fixed cards, nobles and cities that a game without a server deals from.
 * instance() creates the single DataResources on its first call. Its constructor expands each
 * compact level table into cards of all five colours through AddCards, builds ten nobles by
 * rotating two patterns round the colours, and adds four cities. The Random*List methods pass a
 * list to AlvaraBaseMaster.RandomChange and return its result.
 */
using System.Collections.Generic;

namespace Stones
{
    /// <summary>
    /// The cards, nobles and cities a game without a server deals from.
    /// </summary>
    public class DataResources
    {
        static DataResources resources;

        public List<CardBean> level1CardDatas = new List<CardBean>();
        public List<CardBean> level2CardDatas = new List<CardBean>();
        public List<CardBean> level3CardDatas = new List<CardBean>();
        public List<NobleCardBean> nobleDatas = new List<NobleCardBean>();
        public List<CityCardBean> cityDatas = new List<CityCardBean>();

        // Each colour's cards of a level as {score, cost of the card's own colour, then of the next four colours in turn
        // (white, blue, green, red, brown, white, ...)}.
        static readonly int[][] level1 =
        {
            new[] { 0, 0, 1, 1, 1, 1 }, new[] { 0, 0, 1, 2, 1, 1 }, new[] { 0, 0, 2, 2, 0, 1 }, new[] { 0, 1, 0, 0, 3, 1 },
            new[] { 0, 0, 0, 2, 1, 0 }, new[] { 0, 0, 0, 2, 0, 2 }, new[] { 0, 0, 0, 0, 3, 0 }, new[] { 1, 0, 0, 4, 0, 0 },
        };
        static readonly int[][] level2 =
        {
            new[] { 1, 0, 0, 3, 2, 2 }, new[] { 1, 2, 3, 0, 0, 3 }, new[] { 2, 0, 1, 4, 2, 0 }, new[] { 2, 0, 0, 5, 3, 0 },
            new[] { 2, 0, 0, 0, 5, 0 }, new[] { 3, 6, 0, 0, 0, 0 },
        };
        static readonly int[][] level3 =
        {
            new[] { 3, 0, 3, 3, 5, 3 }, new[] { 4, 0, 0, 0, 0, 7 }, new[] { 4, 3, 0, 0, 3, 6 }, new[] { 5, 3, 0, 0, 0, 7 },
        };

        public static DataResources instance()
        {
            // The tables are built only on the first call. Every later caller gets the same lists,
            // so a change to them is seen by all.
            if (resources == null)
            {
                resources = new DataResources();
            }
            return resources;
        }

        DataResources()
        {
            // Ids run on from firstId: level 1's 8 rows times 5 colours give ids 1-40, level 2's 6
            // rows give 41-70, and level 3's 4 rows give 71-90.
            AddCards(level1CardDatas, level1, 1, 1);
            AddCards(level2CardDatas, level2, 2, 41);
            AddCards(level3CardDatas, level3, 3, 71);
            // Nobles: 3 points for four cards of two colours side by side, or three of three.
            for (int color = 0; color < 5; color++)
            {
                int[] pair = new int[5], triple = new int[5];
                // Colour 4 (brown) wraps round: its pair asks 4 brown and 4 white (id 5), and its
                // triple asks 3 brown, white and blue (id 10).
                pair[color] = pair[(color + 1) % 5] = 4;
                triple[color] = triple[(color + 1) % 5] = triple[(color + 2) % 5] = 3;
                nobleDatas.Add(Noble(color + 1, pair));
                nobleDatas.Add(Noble(color + 6, triple));
            }
            cityDatas.Add(new CityCardBean { id = 1, score = 11, white = 4, blue = 4 });
            cityDatas.Add(new CityCardBean { id = 2, score = 13, green = 3, red = 3, brown = 3 });
            cityDatas.Add(new CityCardBean { id = 3, score = 15, any = 5 });
            cityDatas.Add(new CityCardBean { id = 4, score = 16, white = 1, blue = 1, green = 1, red = 1, brown = 1 });
        }

        static void AddCards(List<CardBean> cards, int[][] table, int level, int firstId)
        {
            for (int color = 0; color < 5; color++)
            {
                foreach (int[] row in table)
                {
                    int[] cost = new int[5];
                    for (int i = 0; i < 5; i++)
                    {
                        // Rotates the row onto the colours. For green (color 2), row {1, 0, 0, 3,
                        // 2, 2} gives green 0, red 0, brown 3, white 2 and blue 2, for 1 point.
                        cost[(color + i) % 5] = row[i + 1];
                    }
                    // The id counts the cards already in the list, so each call must start on an
                    // empty list to keep the ranges above.
                    cards.Add(new CardBean { id = firstId + cards.Count, level = level, fcolor = color + 1, score = row[0], white = cost[0], blue = cost[1], green = cost[2], red = cost[3], brown = cost[4] });
                }
            }
        }

        static NobleCardBean Noble(int id, int[] need)
        {
            // need is indexed white, blue, green, red, brown, and every noble is worth 3.
            return new NobleCardBean { id = id, score = 3, white = need[0], blue = need[1], green = need[2], red = need[3], brown = need[4] };
        }

        public List<CardBean> RandomCardList(List<CardBean> cards)
        {
            return AlvaraBaseMaster.RandomChange(cards);
        }

        public List<NobleCardBean> RandomNobleList(List<NobleCardBean> nobles)
        {
            return AlvaraBaseMaster.RandomChange(nobles);
        }

        public List<CityCardBean> RandomCityList(List<CityCardBean> citys)
        {
            return AlvaraBaseMaster.RandomChange(citys);
        }
    }
}
