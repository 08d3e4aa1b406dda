using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The rules engine of an Alvara game: seats, turns, the turn timer, robots and the game-over
/// message. A game control hosts it in single player: the master's messages go into the control's
/// queue, and its waits run on the control's clock. mode 2 is a formal match (timer, kick, ranking
/// by the server); any other mode is a local game.
/// </summary>
public abstract class AlvaraBaseMaster
{
    public AlvaraBaseGameControl gameControl;
    public int mode;
    public int nowSeat, startSeat, playerNum;
    public int leftTime, actionTime;
    public int playerActionState;
    public int gameOverSeat = -1;
    public bool isGameOver;

    private float startTime;
    private int useStep;
    // Counts the timers started, so a stopped timer's wait ends without effect.
    private int timerNum;

    public AlvaraBaseMaster()
    {
        startTime = Time.time;
    }

    public abstract void InitPlayers(List<AlvaraBasePlayerBean> players);
    public abstract void InitGameData();
    public abstract void StartGame();
    public abstract void AutoAction();
    public abstract void ResetNowPlayerAction();
    public abstract void RefreshPlayers(List<AlvaraBasePlayerBean> players);
    public abstract string GetMasterName();
    public abstract List<AlvaraJaveOrderPlayerBean> GetPlayersCompareData();
    public abstract List<AlvaraBasePlayerBean> GetPlayersInfo();
    public abstract void ReceivePlayerActionMessage(string actionJson);
    public abstract void ReceiveRequestRecoverMessage(int playerId);
    public abstract string GetGameOverBodyJsonString(List<AlvaraJavaGameOverPlayerBean> playerAddsBean, AlvaraBaseGameOverBean gameOverBean);

    /// <summary>
    /// Runs action after sec seconds, unless the control has started another game meanwhile.
    /// </summary>
    protected void Delay(float sec, Action action)
    {
        gameControl.StartCoroutine(RunDelay(sec, action));
    }

    private IEnumerator RunDelay(float sec, Action action)
    {
        yield return new WaitForSeconds(sec);
        if (gameControl.master == this)
            action();
    }

    protected void SendMessage(int code, string body)
    {
        SendMessage(JsonMapper.ToJson(new AlvaraBaseMessageBean { code = code, body = body, fromserver = true }));
    }

    protected void SendMessage(string fullMsgJson)
    {
        gameControl.ReceiveMessage(fullMsgJson);
    }

    protected void SendGameOverMsg(AlvaraBaseGameOverBean gameOverBean = null)
    {
        StopTimer();
        if (gameOverBean == null)
            gameOverBean = new AlvaraBaseGameOverBean { useTime = (int)(Time.time - startTime), useStep = useStep };
        SendMessage(125, GetGameOverBodyJsonString(null, gameOverBean));
    }

    /// <summary>
    /// The ranking a formal match gets from the server: by score, then score1, then score2
    /// (sortnum 0 is the winner); then the game-over message with it.
    /// </summary>
    protected void SendGameOverMsgToServer()
    {
        StopTimer();
        List<AlvaraJaveOrderPlayerBean> order = GetPlayersCompareData();
        order.Sort((a, b) => a.score != b.score ? b.score - a.score : a.score1 != b.score1 ? b.score1 - a.score1 : b.score2 - a.score2);
        List<AlvaraJavaGameOverPlayerBean> playerAddsBean = new List<AlvaraJavaGameOverPlayerBean>();
        for (int i = 0; i < order.Count; i++)
            playerAddsBean.Add(new AlvaraJavaGameOverPlayerBean { userid = order[i].playerId, sortnum = i });
        AlvaraBaseGameOverBean gameOverBean = new AlvaraBaseGameOverBean { useTime = (int)(Time.time - startTime), useStep = useStep };
        SendMessage(125, GetGameOverBodyJsonString(playerAddsBean, gameOverBean));
    }

    /// <summary>
    /// Ends the turn of the current seat (its pending action is reset) and moves to the next seat.
    /// </summary>
    protected void ToNextSeat()
    {
        ResetNowPlayerAction();
        nowSeat = (nowSeat + 1) % playerNum;
        useStep++;
    }

    protected void TurnNowPlayer(bool isRobot)
    {
        playerActionState = 1;
        leftTime = actionTime;
        if (mode == 2)
            StartTimer();
        if (isRobot)
            Delay(mode == 2 ? 10 : 2, AutoAction);
    }

    /// <summary>
    /// Counts leftTime down each second; at 0 the player has timed out and is played for.
    /// </summary>
    protected void StartTimer()
    {
        timerNum++;
        gameControl.StartCoroutine(RunTimer(timerNum));
    }

    protected void StopTimer()
    {
        timerNum++;
    }

    private IEnumerator RunTimer(int num)
    {
        while (leftTime > 0)
        {
            yield return new WaitForSeconds(1f);
            if (num != timerNum || gameControl.master != this)
                yield break;
            leftTime--;
        }
        playerActionState = (int)PlayerActionState.TimeOut;
        AutoAction();
    }

    protected void KickPlayer(int playerId)
    {
        Debug.Log(GetMasterName() + ": player " + playerId + " is kicked for not acting");
    }

    protected void ActionError(int playerId)
    {
        Debug.Log(GetMasterName() + ": action of player " + playerId + " refused");
    }

    /// <summary>
    /// A shuffled copy of the list.
    /// </summary>
    public static List<T> RandomChange<T>(List<T> list)
    {
        List<T> result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = result[i];
            result[i] = result[j];
            result[j] = t;
        }
        return result;
    }

    /// <summary>
    /// A random int in [min, maxExcl). The engine's generator needs no salt; callers pass one to
    /// tell draws of the same moment apart.
    /// </summary>
    protected int RandomInt(int min, int maxExcl, int salt)
    {
        return UnityEngine.Random.Range(min, maxExcl);
    }
}
