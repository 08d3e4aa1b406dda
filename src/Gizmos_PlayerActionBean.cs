using System.Collections.Generic;

/// <summary>
/// A player's action (room code 301 / 4). actionType: 1 pick a ball, 2 build, 3 file, 4 random ball
/// from the box, 5 research, 6 return balls, 7 finish, 8 cancel a research.
/// cardFrom: 1-3 face-up rows, 4 the player's archive, 5-7 the decks (index 0 = top).
/// </summary>
public class Gizmos_PlayerActionBean
{
    public int playerId;
    public int playerSeat;
    public int actionType;
    public int cardFrom;
    public int cardIndex;
    public int chooseBallIndex;
    public int randomBallIndex;
    public List<int> pullBalls;
    public Gizmos_PayBallActionBean payBalls;
    public bool isrobot;
}

/// <summary>
/// How a build is paid: the balls given back to the box and the converters used on them.
/// </summary>
public class Gizmos_PayBallActionBean
{
    public List<int> payBalls;
    public List<Gizmos_PayBallCardActionBean> useCardActions;
}

/// <summary>
/// One converter use: exchange card cardIndex turns num ball(s) of useBall into toBall.
/// </summary>
public class Gizmos_PayBallCardActionBean
{
    public int cardIndex;
    public int useBall;
    public int toBall;
    public int num;
}
