using System.Collections.Generic;

/// <summary>
/// The table at the start (code 1): each deck with its face-up cards last, and the ball box with
/// the balls on show last.
/// </summary>
public class Gizmos_GameDataBean
{
    public List<Gizmos_CardBean> cards1;
    public List<Gizmos_CardBean> cards2;
    public List<Gizmos_CardBean> cards3;
    public List<int> boxBalls;
}
