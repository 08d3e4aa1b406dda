using System.Collections.Generic;

/// <summary>
/// A gizmo card. color: 1 black, 2 blue, 3 yellow, 4 red, 5 any, 0 start card; type: 1 append,
/// 2 exchange, 3 order, 4 choose, 5 build; it costs payNum balls of payColor (5 = any one colour).
/// Only the skill bean of its own type is set.
/// </summary>
public class Gizmos_CardBean
{
    public int color;
    public int level;
    public int type;
    public int skillType;
    public int score;
    public int payNum;
    public int payColor;
    public bool hasUse;
    public Gizmos_AppendCardSkillBean appendCardSkillBean;
    public Gizmos_ExchangeCardSkillBean exchangeCardSkillBean;
    public Gizmos_OrderCardSkillBean orderCardSkillBean;
    public Gizmos_BuildCardSkillBean buildCardSkillBean;
    /// <summary>Choose card: picking a ball of one of these colours draws a random ball from the box.</summary>
    public List<int> chooseBallSkillToRandomColors;
}

/// <summary>
/// Upgrade: lasting limits, forbids and per-turn discounts, and the end-of-game bonuses.
/// </summary>
public class Gizmos_AppendCardSkillBean
{
    public int addBallMaxNum;
    public int addOrderMaxNum;
    public int addSearchMaxNum;
    public bool forbidOrder;
    public bool forbidSearch;
    public int buildCard2Minus1BallNum;
    public int buildOrderCardMinus1BallNum;
    public int buildSearchCardMinus1BallNum;
    public bool addScoreEqualBalls;
    public bool addScoreEqualScoreCardsNum;
}

/// <summary>
/// Converter: once per build, one ball of fromColor counts as toNum balls of toColor (5 = the colour
/// the build needs).
/// </summary>
public class Gizmos_ExchangeCardSkillBean
{
    public List<Gizmos_ExchangeBallBean> exchangeList;
}

public class Gizmos_ExchangeBallBean
{
    public int fromColor;
    public int toColor;
    public int toNum;
}

/// <summary>
/// File trigger: fires when the owner files a card.
/// </summary>
public class Gizmos_OrderCardSkillBean
{
    public bool choose1Ball;
    public bool random1Ball;
    public bool random3Ball;
    public bool add1Score;
}

/// <summary>
/// Build trigger: a colour flag fires when the owner builds a card of that colour (or an any-colour
/// card); the last three fire on building a filed card or a level-2 card.
/// </summary>
public class Gizmos_BuildCardSkillBean
{
    public bool blackChooseBall, blueChooseBall, yellowChooseBall, redChooseBall;
    public bool blackAdd1Score, blueAdd1Score, yellowAdd1Score, redAdd1Score;
    public bool blackAdd2Score, blueAdd2Score, yellowAdd2Score, redAdd2Score;
    public bool blackAppendOrder, blueAppendOrder, yellowAppendOrder, redAppendOrder;
    public bool blackAppendSearch, blueAppendSearch, yellowAppendSearch, redAppendSearch;
    public bool blackAppendFreeBuyBuildLevel1Card, blueAppendFreeBuyBuildLevel1Card, yellowAppendFreeBuyBuildLevel1Card, redAppendFreeBuyBuildLevel1Card;
    public bool buildOrderCardChoose2Ball;
    public bool buildOrderCardAdd2Score;
    public bool buildCard2Choose2Ball;
}
