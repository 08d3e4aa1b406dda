using System.Collections.Generic;

/// <summary>
/// The robots' play, greedy: build the best card it can pay, else pick a ball toward the cheapest
/// card in reach, else file or research, else finish. Surplus balls are returned first.
/// </summary>
public static class Gizmos_AI
{
    // The deck of the research in progress. The Master asks ComputePlayerSearchBuildCard (with the
    // deck) before ComputePlayerOrderCard (without it).
    static int searchCardFrom;

    public static Gizmos_PlayerActionBean ComputePlayerAction(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        var action = NewAction(player);
        if (master.isNeedPullBall)
        {
            action.actionType = 6;
            action.pullBalls = PullBalls(player, master);
            return action;
        }
        var build = BestBuild(player, TableCards(player, master), false);
        if (build != null)
            return build;
        var target = Target(player, master);
        int targetColor = target == null ? 0 : Gizmos_Tool.ComputeNeedColor(player, target);
        int ballIndex = master.showBalls.IndexOf(targetColor);
        if (player.enableChooseBallNum > 0 && master.showBalls.Count > 0 && (player.BallNum < player.ballMaxNum || ballIndex >= 0))
        {
            action.actionType = 1;
            action.chooseBallIndex = ballIndex >= 0 ? ballIndex : 0;
            return action;
        }
        if (player.enableOrderNum > 0)
        {
            foreach (var (from, index, card) in TableCards(player, master))
                if (from < 4 && (target == null || card == target || from == 3))
                {
                    action.actionType = 3;
                    action.cardFrom = from;
                    action.cardIndex = index;
                    return action;
                }
        }
        if (player.enableSearchNum > 0)
        {
            foreach (int from in new[] { 6, 5, 7 })
                if (Deck(master, from).Count > 0)
                {
                    action.actionType = 5;
                    action.cardFrom = from;
                    return action;
                }
        }
        action.actionType = 7;
        return action;
    }

    /// <summary>
    /// A free level-1 build of the best card found by researching deck 1.
    /// </summary>
    public static Gizmos_PlayerActionBean ComputePlayerSearchFreeBuildCard1(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        return BestBuild(player, SearchedCards(player, master, 5), true);
    }

    public static Gizmos_PlayerActionBean ComputePlayerSearchBuildCard(Gizmos_PlayerBean player, Gizmos_Master master, int cardFrom)
    {
        searchCardFrom = cardFrom;
        return BestBuild(player, SearchedCards(player, master, cardFrom), true);
    }

    /// <summary>
    /// Files the best card found by the research, if a filing is left.
    /// </summary>
    public static Gizmos_PlayerActionBean ComputePlayerOrderCard(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        if (player.enableOrderNum <= 0 || player.wantCards.Count >= player.orderMaxNum)
            return null;
        Gizmos_PlayerActionBean action = null;
        int best = -1;
        foreach (var (from, index, card) in SearchedCards(player, master, searchCardFrom))
            if (card.score > best)
            {
                best = card.score;
                action = NewAction(player);
                action.actionType = 3;
                action.cardFrom = from;
                action.cardIndex = index;
            }
        return action;
    }

    static Gizmos_PlayerActionBean NewAction(Gizmos_PlayerBean player)
    {
        return new Gizmos_PlayerActionBean { playerId = player.playerId, playerSeat = player.seatNum, isrobot = true };
    }

    /// <summary>
    /// The buildable card with the most points (then the highest level), with its payment.
    /// </summary>
    static Gizmos_PlayerActionBean BestBuild(Gizmos_PlayerBean player, List<(int, int, Gizmos_CardBean)> cards, bool isSearch)
    {
        Gizmos_PlayerActionBean action = null;
        int best = -1;
        foreach (var (from, index, card) in cards)
        {
            bool free = card.level == 1 && player.enableFreeBuildCard1Num > 0;
            if (player.enableBuildCardNum <= 0 && !free)
                continue;
            var pay = Gizmos_Tool.ComputePayBalls(player, card, isSearch);
            if (pay != null && card.score * 4 + card.level > best)
            {
                best = card.score * 4 + card.level;
                action = NewAction(player);
                action.actionType = 2;
                action.cardFrom = from;
                action.cardIndex = index;
                action.payBalls = pay;
            }
        }
        return action;
    }

    /// <summary>
    /// The card on the table or in the archive that misses the fewest balls, the best one on a tie.
    /// </summary>
    static Gizmos_CardBean Target(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        Gizmos_CardBean target = null;
        int best = int.MaxValue;
        foreach (var (from, index, card) in TableCards(player, master))
        {
            int need = Gizmos_Tool.ComputeNeedBallNum(player, card, false);
            if (need > player.ballMaxNum)
                continue;
            int[] have = { player.black, player.blue, player.yellow, player.red };
            int rank = (need - have[Gizmos_Tool.ComputeNeedColor(player, card) - 1]) * 100 - card.score * 4 - card.level;
            if (rank < best)
            {
                best = rank;
                target = card;
            }
        }
        return target;
    }

    /// <summary>
    /// The surplus, taken from the colours the target card does not need, the most held first.
    /// </summary>
    static List<int> PullBalls(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        var target = Target(player, master);
        int keep = target == null ? 0 : Gizmos_Tool.ComputeNeedColor(player, target);
        int[] have = { player.black, player.blue, player.yellow, player.red };
        var pull = new List<int>();
        for (int n = player.BallNum - player.ballMaxNum; n > 0; n--)
        {
            int color = 0, best = -1;
            for (int c = 1; c < 5; c++)
                if (have[c - 1] > 0 && (c != keep ? 100 : 0) + have[c - 1] > best)
                {
                    best = (c != keep ? 100 : 0) + have[c - 1];
                    color = c;
                }
            have[color - 1]--;
            pull.Add(color);
        }
        return pull;
    }

    static List<(int, int, Gizmos_CardBean)> TableCards(Gizmos_PlayerBean player, Gizmos_Master master)
    {
        var cards = new List<(int, int, Gizmos_CardBean)>();
        var rows = new[] { master.cards1_show, master.cards2_show, master.cards3_show, player.wantCards };
        for (int r = 0; r < rows.Length; r++)
            for (int i = 0; i < rows[r].Count; i++)
                if (rows[r][i] != null)
                    cards.Add((r + 1, i, rows[r][i]));
        return cards;
    }

    /// <summary>
    /// The cards a research of deck cardFrom (5-7) shows: up to searchMaxNum from the top.
    /// </summary>
    static List<(int, int, Gizmos_CardBean)> SearchedCards(Gizmos_PlayerBean player, Gizmos_Master master, int cardFrom)
    {
        var deck = Deck(master, cardFrom);
        var cards = new List<(int, int, Gizmos_CardBean)>();
        for (int i = 0; i < player.searchMaxNum && i < deck.Count; i++)
            cards.Add((cardFrom, i, deck[deck.Count - 1 - i]));
        return cards;
    }

    static List<Gizmos_CardBean> Deck(Gizmos_Master master, int cardFrom)
    {
        return cardFrom == 5 ? master.cards1 : cardFrom == 6 ? master.cards2 : master.cards3;
    }
}
