/*
 * Keeps one player's state: balls by colour, built cards sorted into lists by type, the filed
 * (archive) cards, limits and the allowances left this turn. BuildACard is the one place a build
 * changes this state: it files the card by type, applies an upgrade's limits, forbids and
 * discounts, and adds the card's points. The turn-end calls take two steps, ResetActionNum for
 * allowances and ResetCards for converter and trigger use. AllScore and the view text read the
 * counters these methods keep.
 */
using System.Collections.Generic;

/// <summary>
/// A Gizmos player: balls, built and filed cards, limits, and what is still allowed this turn.
/// </summary>
public class Gizmos_PlayerBean : AlvaraBasePlayerBean
{
    public int sortnum, exp, gold, standings;
    public int score, scoreCardsNum;
    public int black, blue, yellow, red;
    /// <summary>
    /// Starting limits, raised only by upgrades in BuildACard.
    /// </summary>
    public int ballMaxNum = 5, orderMaxNum = 1, searchMaxNum = 3;
    public int level3CardsNum;
    /// <summary>Random balls won by a chain and not yet arrived from the box.</summary>
    public int randomBallNum;

    /// <summary>
    /// Per-turn allowances, all zeroed by ResetActionNum; only the three discount counters are then
    /// refilled from the upgrades.
    /// </summary>
    public int enableBuildCardNum, enableOrderNum, enableChooseBallNum, enableSearchNum, enableFreeBuildCard1Num;
    public int enableBuildCard2Minus1BallNum, enableBuildOrderCardMinus1BallNum, enableBuildSearchCardMinus1BallNum;
    public bool forbidOrder, forbidSearch, addSearchOrder, hasFinishLastTurn;

    public List<Gizmos_CardBean> wantCards, appendCards, exchangeCards, orderCards, chooseCards, buildCards;

    public Gizmos_PlayerBean()
    {
        wantCards = new List<Gizmos_CardBean>();
        appendCards = new List<Gizmos_CardBean>();
        exchangeCards = new List<Gizmos_CardBean>();
        orderCards = new List<Gizmos_CardBean>();
        chooseCards = new List<Gizmos_CardBean>();
        buildCards = new List<Gizmos_CardBean>();
    }

    /// <summary>
    /// The final score: card and score-card points, with each upgrade's end bonus applied in card
    /// order the way the client applies them on code 125.
    /// </summary>
    public int AllScore
    {
        get
        {
            // Each doubling upgrade doubles the score cards again, so the order and count of
            // upgrades matter. Example: score 10, 3 score cards, 4 balls, upgrades [balls bonus,
            // doubling] gives 10 + 4 = 14 and 3 * 2 = 6, so 20. A card with both flags applies
            // only the balls bonus.
            int s = score, c = scoreCardsNum;
            foreach (var card in appendCards)
            {
                if (card.appendCardSkillBean.addScoreEqualBalls)
                    s += BallNum;
                else if (card.appendCardSkillBean.addScoreEqualScoreCardsNum)
                    c *= 2;
            }
            return s + c;
        }
    }

    public int CardNum
    {
        get { return appendCards.Count + exchangeCards.Count + orderCards.Count + chooseCards.Count + buildCards.Count; }
    }

    public int BallNum
    {
        get { return black + blue + yellow + red; }
    }

    public void BuildACard(Gizmos_CardBean card)
    {
        switch (card.type)
        {
            case 1:
                appendCards.Add(card);
                var skill = card.appendCardSkillBean;
                ballMaxNum += skill.addBallMaxNum;
                orderMaxNum += skill.addOrderMaxNum;
                searchMaxNum += skill.addSearchMaxNum;
                // Or-ing means a forbid, once set, stays for the rest of the game; no later
                // upgrade can lift it.
                forbidOrder |= skill.forbidOrder;
                forbidSearch |= skill.forbidSearch;
                // A discount counts from the turn the upgrade is built.
                enableBuildCard2Minus1BallNum += skill.buildCard2Minus1BallNum;
                enableBuildOrderCardMinus1BallNum += skill.buildOrderCardMinus1BallNum;
                enableBuildSearchCardMinus1BallNum += skill.buildSearchCardMinus1BallNum;
                break;
            case 2:
                exchangeCards.Add(card);
                break;
            case 3:
                orderCards.Add(card);
                break;
            case 4:
                chooseCards.Add(card);
                break;
            case 5:
                buildCards.Add(card);
                break;
        }
        // Points and the level-3 count are added for any type, even one that lands in no list.
        score += card.score;
        if (card.level == 3)
            level3CardsNum++;
    }

    public void AddBall(int ball)
    {
        ChangeBall(ball, 1);
    }

    public void MinusBall(int ball)
    {
        ChangeBall(ball, -1);
    }

    void ChangeBall(int ball, int num)
    {
        // Colours 1-4 are black, blue, yellow, red; any other value changes nothing. There is no
        // floor, so MinusBall can take a count below zero.
        switch (ball)
        {
            case 1: black += num; break;
            case 2: blue += num; break;
            case 3: yellow += num; break;
            case 4: red += num; break;
        }
    }

    /// <summary>
    /// Every card can fire again.
    /// </summary>
    public void ResetCards()
    {
        // wantCards is not included, so filed cards keep their hasUse.
        foreach (var list in new[] { appendCards, exchangeCards, orderCards, chooseCards, buildCards })
            foreach (var card in list)
                card.hasUse = false;
    }

    /// <summary>
    /// Ends a turn: nothing is left to do, and the upgrades' discounts are granted afresh.
    /// </summary>
    public void ResetActionNum()
    {
        // Zeroing and then summing over every upgrade means a discount spent this turn comes back
        // in full next turn. randomBallNum, the forbids and hasFinishLastTurn are left as they
        // are.
        enableBuildCardNum = enableOrderNum = enableChooseBallNum = enableSearchNum = enableFreeBuildCard1Num = 0;
        enableBuildCard2Minus1BallNum = enableBuildOrderCardMinus1BallNum = enableBuildSearchCardMinus1BallNum = 0;
        addSearchOrder = false;
        foreach (var card in appendCards)
        {
            enableBuildCard2Minus1BallNum += card.appendCardSkillBean.buildCard2Minus1BallNum;
            enableBuildOrderCardMinus1BallNum += card.appendCardSkillBean.buildOrderCardMinus1BallNum;
            enableBuildSearchCardMinus1BallNum += card.appendCardSkillBean.buildSearchCardMinus1BallNum;
        }
    }

    /// <summary>
    /// Copies only the base seat and profile fields; game state in this bean is untouched.
    /// </summary>
    public void RefreshBaseInfo(AlvaraBasePlayerBean player)
    {
        playerId = player.playerId;
        seatNum = player.seatNum;
        isrobot = player.isrobot;
        offLine = player.offLine;
        isVip = player.isVip;
        iconUrl = player.iconUrl;
        nickname = player.nickname;
        skinUrlList = player.skinUrlList;
    }

    /// <summary>
    /// Takes the game-over rewards from the result bean; score fields are not changed.
    /// </summary>
    public void SetAddInfo(AlvaraJavaGameOverPlayerBean addBean)
    {
        exp = addBean.exp;
        gold = addBean.gold;
        standings = addBean.standings;
    }
}
