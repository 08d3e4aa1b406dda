namespace Santorini
{
    /// <summary>
    /// What the game waits for: the god-card draft, setup, the turn's move and build, a god power, or nothing.
    /// </summary>
    public enum GameState
    {
        None,
        Setup,
        RoughingCard,
        ChooseCard,
        PlayerTurn,
        Move,
        Build,
        BuildCap,
        Wait,
        UseAbility,
        ChooseOtherRole,
        MoveOther,
        isUseCard,
        checkCardInfo,
        Over,
    }
}
