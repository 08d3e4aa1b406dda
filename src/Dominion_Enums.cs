/// <summary>
/// Who drives the Dominion table: the user online (Play), the user against the room's robots (AI),
/// or a spectator (Watch), whose cards answer no input.
/// </summary>
public enum Dominion_RunMode
{
    Play,
    AI,
    Watch,
}

/// <summary>
/// The type of a card as the server sends it in cardtype: action, treasure (Gold), victory (Score)
/// and curse.
/// </summary>
public enum CardType
{
    Action = 1,
    Gold = 2,
    Score = 3,
    Curse = 4,
}

/// <summary>
/// The 33 cards of the base set as the server numbers them in cardcode, in order of cost (the order
/// of Dominion_Card.PlayCardCallback's switch).
/// </summary>
public enum CardKind
{
    Cellar = 1,
    Chapel,
    Moat,
    Harbinger,
    Merchant,
    Vassal,
    Village,
    Workshop,
    Bureaucart,
    Gardens,
    Militia,
    Moneylender,
    Poacher,
    Remodel,
    Smithy,
    Throneroom,
    Bandit,
    Councilroom,
    Festival,
    Laboratory,
    Library,
    Market,
    Mine,
    Sentry,
    Witch,
    Artisan,
    Copper,
    Silver,
    Gold,
    Estate,
    Duchy,
    Province,
    Curse,
}

/// <summary>
/// The phase the hand is in: what its cards may do (Dominion_Card.SetHandCardBCanBeSelected).
/// </summary>
public enum HandCardStatus
{
    DaPai = 0,
    OutTurn = 1,
    HuChenghe,
    JiaChen,
    QiPai,
    WangZuo,
    YiChu,
    QianZhuang,
    KuangKeng,
}

/// <summary>
/// Where a card lies: the hand, the selection window, the reveal row, the three supply areas, the
/// played cards, the trash, the discard pile and the deck.
/// </summary>
public enum WarCardPosition
{
    Hand,
    Window,
    Harbinger,
    Cash,
    Score,
    Purchase,
    Shown,
    ThrowAway,
    Abandon,
    Ready,
}

/// <summary>
/// The buttons of the UI root: none, "don't use the ability", confirm the discard, confirm the
/// choice, confirm the trashing.
/// </summary>
public enum Buttons
{
    None,
    BuFaDongJiNeng,
    QueRenQiDiao,
    QueRenXuanZe,
    QueRenYiChu,
}
