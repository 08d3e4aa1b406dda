using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of loading a game scene, as Unity's player and the hall scene (not in the first commit) would do it:
/// sets the user and the room in NetManager, registers the game's requests, sets the game's settings the way its
/// ResetBeforeLoad* method does, and creates "Root" holding the game's control component. The start and the tests use it.
/// </summary>
public static class SceneLoader
{
    public const int UserId = 1001;
    public const string UserName = "Me";

    // The control component the scene's "Root" holds, by game (looked up by name: a game not built yet has none).
    static readonly Dictionary<GameType, string> Controls = new Dictionary<GameType, string>
    {
        { GameType.Stones, "Stones.StonesGame" },
        { GameType.CatanIsland, "CatanIsland.GameControl" },
        { GameType.Santorini, "Santorini.GameControl" },
        { GameType.Gizmos, "Gizmos_GameControl" },
        { GameType.BearsPark, "BearsPark_GameControl" },
        { GameType.Bricks, "Bricks.GameControl" },
        { GameType.Citadels, "Cita_Game" },
        { GameType.SpiceRoad, "Spice_Game" },
        { GameType.Uno, "Uno_GameController" },
        { GameType.Duel, "Duel_Game" },
        { GameType.Dominion, "Dominion_Game" },
        { GameType.Avalon, "Avalon_GameRootControl" },
        { GameType.MillionsOfDollars, "MillionsOfDollars_GameRootControl" },
    };

    public static readonly string[] Modes = { "single", "online", "watch", "replay", "guide" };

    /// <summary>Loads the game in the mode; returns "Root", or null with the reason in <paramref name="error"/>.</summary>
    public static GameObject Load(string game, string mode, out string error, int players = 3)
    {
        error = null;
        if (!Enum.TryParse(game, true, out GameType type) || !Controls.ContainsKey(type))
        {
            error = "unknown game: " + game + " (one of " + string.Join(", ", Controls.Keys) + ")";
            return null;
        }
        mode = mode.ToLowerInvariant();
        if (Array.IndexOf(Modes, mode) < 0)
        {
            error = "unknown mode: " + mode + " (one of " + string.Join(", ", Modes) + ")";
            return null;
        }
        Type control = typeof(NetManager).Assembly.GetType(Controls[type]);
        if (control == null)
        {
            error = type + " is not built yet";
            return null;
        }

        EngineHost.Reset();
        UserData user = NetManager.Instance().userData;
        user.userid = UserId;
        user.nickname = UserName;
        user.gameid = (int)type;
        user.wearedUrlList = new List<string> { "" };
        user.curRoomData = new RoomData { title = type + " room", maxNum = players, timeOut = 30 };
        user.roomMemberDataList = new List<RoomMemberData>();
        // Online the user takes seat 0 beside the other members; a watcher is not a member.
        for (int seat = 0; seat < players; seat++)
        {
            bool me = seat == 0 && mode != "watch";
            user.roomMemberDataList.Add(new RoomMemberData { userid = me ? UserId : 2001 + seat, nickName = me ? UserName : "Player" + (seat + 1), seatNum = seat });
        }
        NetManager.Instance().netSendMsg.Init();

        // The game's settings, as its ResetBeforeLoad* method sets them before the scene loads.
        MethodInfo reset = typeof(NetManager).Assembly.GetType("NetRecvMsg" + type)?.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name.StartsWith("ResetBeforeLoad"));
        if (reset != null)
            reset.Invoke(null, reset.GetParameters().Length == 0 ? null : new object[] { ToGameMode(mode) });
        // CatanIsland and Santorini have no receiver of their own: the host fills their settings the same way.
        GameSettingControl setting = GameSettingControl.Instance();
        setting.mode = ToGameMode(mode);
        setting.title = user.curRoomData.title;
        setting.playerNum = user.curRoomData.maxNum;
        setting.timeout = user.curRoomData.timeOut;

        // The scene's lists, sized from the code: Gizmos_Datas has skill types 0-27, and four colours of balls go back.
        if (type == GameType.Gizmos)
        {
            EngineHost.ArrayLengths["Gizmos_GameControl.cardSkillSprites"] = 28;
            EngineHost.ArrayLengths["Gizmos_GameControl.pullStoneFlag"] = 4;
        }
        // "Root" is a scene object: what the scene would hold under it answers as blank placeholders.
        GameObject root = GameObject.Find("Root");
        Component component = root.AddComponent(control);
        FieldInfo runMode = control.GetField("mode");
        if (runMode != null && runMode.FieldType == typeof(RunMode))
            runMode.SetValue(component, ToRunMode(mode));
        WireButtons(component);
        EngineHost.Frame();
        // A spectator entering the room asks for the game as it stands.
        if (mode == "watch")
            NetManager.Instance().WatchGame();
        return root;
    }

    /// <summary>
    /// The scene's buttons call the control's Btn_X_Click methods: the field Btn_X (or btn_X) holds the button.
    /// </summary>
    static void WireButtons(Component control)
    {
        foreach (MethodInfo click in control.GetType().GetMethods())
        {
            if (!click.Name.StartsWith("Btn_") || !click.Name.EndsWith("_Click") || click.GetParameters().Length != 0)
                continue;
            string name = click.Name.Substring(0, click.Name.Length - "_Click".Length);
            FieldInfo field = control.GetType().GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            object holder = field?.GetValue(control);
            Button button = (holder as GameObject)?.GetComponent<Button>() ?? (holder as Component)?.GetComponent<Button>();
            button?.onClick.AddListener(() => click.Invoke(control, null));
        }
        if (control is Gizmos_GameControl gizmos)
            for (int i = 0; i < 4; i++)
            {
                int ball = i + 1;
                gizmos.pullStoneFlag[i].GetComponent<Button>().onClick.AddListener(() => gizmos.Btn_PullBall_Click(ball));
            }
    }

    public static RunMode ToRunMode(string mode)
    {
        switch (mode)
        {
            case "single": return RunMode.Single;
            case "watch": return RunMode.Watch;
            case "replay": return RunMode.Replay;
            case "guide": return RunMode.Tutorial;
            default: return RunMode.Online;
        }
    }

    public static GameMode ToGameMode(string mode)
    {
        switch (mode)
        {
            case "single": return GameMode.Single;
            case "replay": return GameMode.History;
            case "guide": return GameMode.Guide;
            default: return GameMode.Online;
        }
    }
}
