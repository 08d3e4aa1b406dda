namespace CatanIsland
{
    /// <summary>
    /// What a turn is waiting for. The values from JudgeBuild on are the server's turn states
    /// (ServerPlayerActionBean.actionType and RecoverBean.actionType); Idle, RoadCard and GameOver
    /// are this client's own.
    /// </summary>
    public enum PlayerActionState
    {
        Idle = 0,
        JudgeBuild = 1,
        JudgeRoad = 2,
        JudgePutRobber = 6,
        RobResources = 7,
        NormalAction = 12,
        TheWeather = 13,
        SelectARes = 14,
        DropCards = 15,
        RoadCard = 100,
        GameOver = 101,
    }

    /// <summary>
    /// What the client sends to the room. The server's number is not in the code: 301 sits below the
    /// code's own recover request (309) and surrender (310).
    /// </summary>
    public enum RequestCode
    {
        UserGameAction = 301,
    }

    /// <summary>
    /// What the server sends to the room, numbered in the order the code handles them.
    /// </summary>
    public enum ResponseCode
    {
        StartGame = 1,
        GameAction = 2,
        UserActionBroadcast = 3,
        GameOver = 4,
        TimeOutGameOver = 5,
        RecoverGame = 6,
        MapResetBroadcast = 7,
        PlayersMemberActionInfo = 8,
    }
}
