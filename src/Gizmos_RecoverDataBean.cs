/*
 * Carries only public fields on top of the base recover data, with no logic: a seat number, six
 * card lists, two integer lists, player records, a counter and two flags.
 */
using System.Collections.Generic;

public class Gizmos_RecoverDataBean : AlvaraBaseRecoverBean
{
    public int startSeat;
    /// <summary>
    /// Each numbered list pairs by suffix with a _show list below, but nothing here keeps their
    /// lengths in step.
    /// </summary>
    public List<Gizmos_CardBean> cards1;
    public List<Gizmos_CardBean> cards2;
    public List<Gizmos_CardBean> cards3;
    public List<Gizmos_CardBean> cards1_show;
    public List<Gizmos_CardBean> cards2_show;
    public List<Gizmos_CardBean> cards3_show;
    public List<int> boxBalls;
    public List<int> showBalls;
    public List<Gizmos_PlayerBean> playersData;
    public int nowSearchCardFrom;
    public bool isNeedPullBall;
    public bool isFirstAct;
}
