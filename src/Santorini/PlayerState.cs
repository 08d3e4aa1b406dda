namespace Santorini
{
    /// <summary>
    /// Where a builder stands: not placed yet (Idle), on the ground (onDesk) or on a building's first, second or third floor.
    /// </summary>
    public enum PlayerState
    {
        Idle,
        onDesk,
        onFirstFloor,
        onSecondFloor,
        onThirdFloor,
    }
}
