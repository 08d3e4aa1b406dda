/// <summary>
/// The hall's games; userData.gameid holds one of these. The server's ids are not in the code, so
/// they are numbered from 1 in the order NetSendMessage lists the games.
/// </summary>
public enum GameType
{
    Carcassonne = 1,
    Manila = 2,
    Stones = 3,
    Bricks = 4,
    CatanIsland = 5,
    BearsPark = 6,
    MrJack = 7,
    Duel = 8,
    Dominion = 9,
    Art = 10,
    Citadels = 11,
    Avalon = 12,
    LoveLetter = 13,
    Santorini = 14,
    Uno = 15,
    MillionsOfDollars = 16,
    Gizmos = 17,
    SpiceRoad = 18,
}

/// <summary>
/// How Bricks, BearsPark, Catan, Santorini and Stones are played.
/// </summary>
public enum GameMode
{
    Online,
    Single,
    Local,
    AI,
    Guide,
    History,
}

/// <summary>
/// How Avalon, MillionsOfDollars, Citadels, Spice Road, Duel, Uno and Gizmos are played.
/// </summary>
public enum RunMode
{
    Online,
    Watch,
    Single,
    Offline,
    Tutorial,
    Replay,
}
