using System;
using System.Collections.Generic;

/// <summary>
/// What a build costs a player and how he can pay it, by the rules of the client's direct build
/// (Gizmos_GameControl.JudgePlayerDerectBuildCard) and of the Master's allowance counting.
/// </summary>
public static class Gizmos_Tool
{
    public static bool ComputePlayerCanBuildCard(Gizmos_PlayerBean player, Gizmos_CardBean card)
    {
        return ComputePayBalls(player, card, false) != null;
    }

    /// <summary>
    /// Balls still to pay after the discounts, applied in the client's order: a free level-1 build,
    /// then the search, filed-card and level-2 discounts.
    /// </summary>
    public static int ComputeNeedBallNum(Gizmos_PlayerBean player, Gizmos_CardBean card, bool isSearch)
    {
        if (card.level == 1 && player.enableFreeBuildCard1Num > 0)
            return 0;
        int need = card.payNum;
        if (isSearch)
            need -= player.enableBuildSearchCardMinus1BallNum;
        if (player.wantCards.Contains(card))
            need -= player.enableBuildOrderCardMinus1BallNum;
        if (card.level == 2)
            need -= player.enableBuildCard2Minus1BallNum;
        return Math.Max(need, 0);
    }

    /// <summary>
    /// The colour paid: an any-colour cost takes the colour the player holds most of, red on a tie.
    /// </summary>
    public static int ComputeNeedColor(Gizmos_PlayerBean p, Gizmos_CardBean card)
    {
        if (card.payColor != 5)
            return card.payColor;
        if (p.black > p.blue && p.black > p.yellow && p.black > p.red)
            return 1;
        if (p.blue > p.black && p.blue > p.yellow && p.blue > p.red)
            return 2;
        if (p.yellow > p.black && p.yellow > p.blue && p.yellow > p.red)
            return 3;
        return 4;
    }

    /// <summary>
    /// A payment for the card, or null if the player cannot pay it: balls of the needed colour
    /// first, then each unused converter once, in card order (a ball of another colour turned into
    /// the needed one, or a paid ball counted twice).
    /// </summary>
    public static Gizmos_PayBallActionBean ComputePayBalls(Gizmos_PlayerBean player, Gizmos_CardBean card, bool isSearch)
    {
        int need = ComputeNeedBallNum(player, card, isSearch);
        int color = ComputeNeedColor(player, card);
        var pay = new Gizmos_PayBallActionBean { payBalls = new List<int>(), useCardActions = new List<Gizmos_PayBallCardActionBean>() };
        int[] left = { player.black, player.blue, player.yellow, player.red };
        int plain = Math.Min(left[color - 1], need);
        for (int i = 0; i < plain; i++)
            pay.payBalls.Add(color);
        int rest = need - plain, doubled = 0;
        for (int i = 0; i < player.exchangeCards.Count && rest > 0; i++)
        {
            if (player.exchangeCards[i].hasUse)
                continue;
            foreach (var ex in player.exchangeCards[i].exchangeCardSkillBean.exchangeList)
            {
                var use = new Gizmos_PayBallCardActionBean { cardIndex = i, useBall = ex.fromColor, toBall = color, num = 1 };
                if (ex.toColor == 5 && ex.fromColor != color && left[ex.fromColor - 1] > 0)
                {
                    left[ex.fromColor - 1]--;
                    pay.payBalls.Add(ex.fromColor);
                    rest -= ex.toNum;
                }
                else if (ex.fromColor == color && ex.toColor == color && plain > doubled)
                {
                    doubled++;
                    use.num = ex.toNum;
                    rest -= ex.toNum - 1;
                }
                else
                    continue;
                pay.useCardActions.Add(use);
                break;
            }
        }
        return rest > 0 ? null : pay;
    }
}
