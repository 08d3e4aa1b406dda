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
        { GameType.Dominion, "Dominion_Data" },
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

        // Santorini is played by two.
        if (type == GameType.Santorini)
            players = 2;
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
            user.roomMemberDataList.Add(new RoomMemberData { userid = me ? UserId : 2001 + seat, nickName = me ? UserName : "Player" + (seat + 1), seatNum = seat, skinUrlList = new List<string> { "" } });
        }
        NetManager.Instance().netSendMsg.Init();

        // The game's settings, as its ResetBeforeLoad* method sets them before the scene loads.
        MethodInfo reset = typeof(NetManager).Assembly.GetType("NetRecvMsg" + type)?.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name.StartsWith("ResetBeforeLoad"));
        if (reset != null)
            reset.Invoke(null, reset.GetParameters().Length == 0 ? null : new object[] { ToGameMode(mode) });
        else
        {
            // CatanIsland and Santorini have no ResetBeforeLoad* method: the host fills their settings the same way.
            GameSettingControl setting = GameSettingControl.Instance();
            setting.mode = ToGameMode(mode);
            setting.title = user.curRoomData.title;
            setting.playerNum = user.curRoomData.maxNum;
            setting.timeout = user.curRoomData.timeOut;
        }

        // The scene's lists, sized from the code: Gizmos_Datas has skill types 0-27, and four colours of balls go back.
        if (type == GameType.Gizmos)
        {
            EngineHost.ArrayLengths["Gizmos_GameControl.cardSkillSprites"] = 28;
            EngineHost.ArrayLengths["Gizmos_GameControl.pullStoneFlag"] = 4;
        }
        // Uno: a sprite per card ID 0-53 and a clip per Uno_AudioManager.ClipType; it keeps its mode in a static
        // runMode, where its game against robots is Offline.
        if (type == GameType.Uno)
        {
            EngineHost.ArrayLengths["Uno_GameController.cardSprites"] = 54;
            EngineHost.ArrayLengths["Uno_AudioManager.clips"] = 19;
            Uno_GameController.runMode = mode == "single" ? RunMode.Offline : ToRunMode(mode);
        }
        // Duel keeps its mode in a static runMode.
        if (type == GameType.Duel)
        {
            Duel_Game.runMode = ToRunMode(mode);
            BuildDuelScene();
        }
        // Santorini's board has 25 desks and five builders (the fifth for card 51), ten god cards with their ten pictures
        // (ids 46-55), two player panels, and sounds up to index 20.
        if (type == GameType.Santorini)
        {
            EngineHost.ArrayLengths["GameControl.desk"] = 25;
            EngineHost.ArrayLengths["GameControl.players"] = 5;
            EngineHost.ArrayLengths["GameControl.playerInfos"] = 2;
            EngineHost.ArrayLengths["GameControl.godCards"] = 10;
            EngineHost.ArrayLengths["GameControl.arrCardSprite"] = 10;
            EngineHost.ArrayLengths["AlvaraAudioPlayer.sounds"] = 21;
        }
        // Citadels' seats by the room's size; two cards to pick from, eight roles to aim at, two aim flags.
        if (type == GameType.Citadels)
        {
            EngineHost.ArrayLengths["Cita_Game.panelPlayerList"] = players;
            EngineHost.ArrayLengths["Cita_PanelSelectCard.imageFlag"] = 2;
            EngineHost.ArrayLengths["Cita_PanelImplementActionByHero.objectHeros"] = 8;
            EngineHost.ArrayLengths["Cita_PanelImplementActionByHero.actionFlag"] = 2;
        }
        if (type == GameType.SpiceRoad)
            EngineHost.ArrayLengths["Spice_Game.panelPlayerList"] = players;
        // Dominion: the count badges go up to the 60 Coppers; the user plays online, or against the room's robots.
        if (type == GameType.Dominion)
        {
            EngineHost.ArrayLengths["Dominion_GameProcedure.NumberSprites"] = 61;
            Dominion_Data.runMode = mode == "single" ? Dominion_RunMode.AI : mode == "online" ? Dominion_RunMode.Play : Dominion_RunMode.Watch;
        }
        // CatanIsland's lists of board pieces are filled by the game itself (InitGame): the scene leaves them empty.
        if (type == GameType.CatanIsland)
            foreach (string list in new[] { "Pices", "Nums", "playerControls", "piceCoontrols", "buildControls", "roadControls" })
                EngineHost.ArrayLengths["GameControl." + list] = 0;
        // "Root" is a scene object: what the scene would hold under it answers as blank placeholders.
        GameObject root = GameObject.Find("Root");
        // A board laid out in the scene is there before the control wakes: the control is added to the inactive root.
        if (type == GameType.CatanIsland)
            root.SetActive(false);
        Component component = root.AddComponent(control);
        if (type == GameType.CatanIsland)
        {
            LayCatanBoard((CatanIsland.GameControl)component);
            root.SetActive(true);
        }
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

    // CatanIsland's board in the scene, sized from the code: four seat panels (the game keeps playerNum of them), and
    // MapPropertys' 19 hexes, 54 building spots and 72 roads with their numbers and highlights. The spots and roads
    // are out of the raycast (layer 2) until the game lights them; the labels hold what ResetSingleGame writes. The guide
    // has seven hints (ShowNextStepInPage).
    static void LayCatanBoard(CatanIsland.GameControl catan)
    {
        var layers = new (Transform layer, int count)[]
        {
            (catan.PlayersLayer, 4), (catan.ResourcesLayer, 19), (catan.NumsLayer, 19), (catan.ResourcesTagLayer, 19),
            (catan.BuildsLayer, 54), (catan.BuildsTagLayer, 54), (catan.RoadsLayer, 72), (catan.RoadsTagLayer, 72),
        };
        foreach (var (layer, count) in layers)
            for (int i = 0; i < count; i++)
                layer.GetChild(i).gameObject.layer = layer == catan.BuildsLayer || layer == catan.RoadsLayer || layer == catan.ResourcesLayer ? 2 : 0;
        catan.text_roadNum.text = "15";
        catan.text_build1Num.text = "5";
        catan.text_build2Num.text = "4";
        catan.CardsNum.text = "25";
        // What the scene keeps hidden until the game shows it: the confirmations, toasts, flags and the guide's hints.
        foreach (GameObject hidden in new[] { catan.view_Sure, catan.view_SureExit, catan.view_SureSurrender, catan.RobToast, catan.toastView, catan.flashing, catan.RoadFlag, catan.RiderFlag, catan.btn_surrender, catan.btn_jump, catan.guideView })
            hidden.SetActive(false);
        // The turn's buttons wait for the player's turn.
        foreach (Button button in new[] { catan.Btn_build, catan.Btn_road, catan.Btn_levelUpBuild, catan.Btn_BuyCard, catan.Btn_Bank, catan.Btn_UseCards, catan.Btn_FinishAction, catan.Btn_Dice })
            button.interactable = false;
        for (int i = 0; i < 7; i++)
            catan.guideView.transform.GetChild(i).gameObject.SetActive(false);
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
        // Uno's dialogs: Btn_3..Btn_6 choose the player count, Btn_0..Btn_3 a colour (blue, green, red, yellow).
        if (control is Uno_GameController uno)
        {
            for (int i = 0; i < 4; i++)
            {
                int num = i + 3, color = i;
                On(uno.choosePlayerNumDlg.transform.Find("Btn_" + num), () => uno.choosePlayerNumDlg.OnClick_Choose(num));
                On(uno.chooseColorDlg.transform.Find("Btn_" + color), () => uno.chooseColorDlg.OnClick_Choose(color));
            }
            On(uno.doubtDlg.transform.Find("Btn_Doubt"), uno.doubtDlg.OnClick_Doubt);
            On(uno.doubtDlg.transform.Find("Btn_CloseDoubt"), uno.doubtDlg.OnClick_CloseDoubt);
            // The colour dialog's message box lies beside the dialog, its text under it, hidden until a choice is told.
            Transform msgBox = uno.chooseColorDlg.transform.Find("msgBox");
            msgBox.SetParent(uno.chooseColorDlg.transform.parent, false);
            uno.chooseColorDlg.transform.Find("msg").SetParent(msgBox.GetChild(0), false);
            msgBox.GetChild(0).gameObject.SetActive(false);
        }
        if (control is Santorini.GameControl santorini)
        {
            // The scene's resting state: the fifth builder, the cards' confirm buttons and the turn's buttons are hidden.
            santorini.players[4].SetActive(false);
            foreach (GameObject card in santorini.godCards)
            {
                Transform confirm = card.transform.GetChild(1);
                confirm.gameObject.SetActive(false);
                On(confirm, santorini.clickConfirmButton);
            }
            santorini.btn_useSkill.SetActive(false);
            santorini.btn_endRound.SetActive(false);
            On(santorini.btn_useSkill.transform, santorini.clickUseSkillButton);
            On(santorini.btn_endRound.transform, santorini.clickEndRoundButton);
            On(santorini.btn_giveUp.transform, santorini.OnClick_giveUp);
            On(santorini.btn_exit.transform, santorini.Btn_click_exitGame);
        }
        if (control is Cita_Game cita)
            WireCitadels(cita);
        if (control is Spice_Game spice)
            WireSpiceRoad(spice);
        // CatanIsland's other buttons: the level-up and seat-bar buttons, and the Sure/Cancel of its three confirmations.
        if (control is CatanIsland.GameControl catan)
        {
            On(catan.Btn_levelUpBuild.transform, catan.Btn_LevelUp_Click);
            On(catan.btn_exit.transform, catan.Btn_ExitGame_Click);
            On(catan.btn_surrender.transform, catan.Btn_SurrenderGame);
            On(catan.btn_speak.transform, catan.Btn_begSpeak_click);
            On(catan.btn_listen.transform, catan.Btn_Listen_Click);
            On(catan.btn_chat.transform, catan.OnClick_Chat);
            On(catan.view_Sure.transform.Find("Btn_Sure"), catan.Btn_Sure_Click);
            On(catan.view_Sure.transform.Find("Btn_Cancel"), catan.Btn_Cancel_Click);
            On(catan.view_SureExit.transform.Find("Btn_Sure"), catan.Btn_SureExit_Click);
            On(catan.view_SureExit.transform.Find("Btn_Cancel"), catan.Btn_CancelExit_Click);
            On(catan.view_SureSurrender.transform.Find("Btn_Sure"), catan.Btn_SureSurrender_Click);
            On(catan.view_SureSurrender.transform.Find("Btn_Cancel"), catan.Btn_CancelSurrender_Click);
        }
        if (control is Gizmos_GameControl gizmos)
        {
            for (int i = 0; i < 4; i++)
            {
                int ball = i + 1;
                On(gizmos.pullStoneFlag[i].transform, () => gizmos.Btn_PullBall_Click(ball));
            }
            // The scene's resting state: the turn's finish button and the ball return's submit and cancel wait for the user's turn.
            foreach (GameObject button in new[] { gizmos.Btn_FinishAction, gizmos.Btn_SubmitPullBalls, gizmos.Btn_CancelPullBalls })
                button.SetActive(false);
        }
    }

    /// <summary>
    /// Duel's scene under "Canvas": a progress-token row of six slots in each player's panel (the five tokens of the board
    /// and one from the Great Library), each opening the token's view; the panels' buttons; the panels it keeps hidden.
    /// </summary>
    static void BuildDuelScene()
    {
        Transform canvas = GameObject.Find("Canvas").transform;
        Duel_PanelSeeDevelopCard see = canvas.Find("PanelSeeDevelopCard").GetComponent<Duel_PanelSeeDevelopCard>();
        foreach (string player in new[] { "PanelPlayerSelfInfo", "PanelPlayerOpponentInfo" })
        {
            GameObject row = new GameObject("PanelDevelopCard");
            row.transform.SetParent(canvas.Find(player), false);
            Duel_PanelPlayerDevelopCard develop = row.AddComponent<Duel_PanelPlayerDevelopCard>();
            // The row's view is the canvas' one: the blank one made for the field goes (the row's children are its slots).
            typeof(Duel_PanelPlayerDevelopCard).GetField("panelSeeDevelop", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(develop, see);
            UnityEngine.Object.Destroy(row.transform.Find("panelSeeDevelop").gameObject);
            for (int i = 0; i < 6; i++)
            {
                int index = i;
                GameObject slot = new GameObject(i.ToString());
                slot.transform.SetParent(row.transform, false);
                slot.AddComponent<Image>();
                slot.AddComponent<Button>().onClick.AddListener(() => develop.Onclick_SeeCardInfo(index));
                slot.SetActive(false);
            }
        }
        Duel_PanelGameOver over = canvas.Find("PanelGameOver").GetComponent<Duel_PanelGameOver>();
        Duel_PanelGuideNotice notice = canvas.Find("PanelGuideNotice").GetComponent<Duel_PanelGuideNotice>();
        var buttons = new Dictionary<string, UnityEngine.Events.UnityAction>
        {
            { "PanelGameOver/Content/Buttons/BtnContinue", over.BtnGameContinue },
            { "PanelGameOver/Content/Buttons/BtnShare", over.BtnGameShared },
            { "PanelGameOver/Content/Buttons/BtnDiamond", over.OnClickDiamond },
            { "PanelGameOver/Content/Buttons/BtnProtect", over.OnClickButtonProtect },
            { "PanelGuideNotice/BtnConfirm", notice.BtnConfirm },
            { "PanelGuideNotice/BtnCancel", notice.BtnCancel },
        };
        foreach (var button in buttons)
            On(canvas.Find(button.Key), button.Value);
        foreach (string hidden in new[] { "PanelGameOver/Content/Buttons/BtnDiamond", "PanelGameOver/Content/Buttons/BtnProtect", "PanelGameOver", "PanelGuideNotice", "PanelSeeDevelopCard", "PanelTableEraCardState" })
            canvas.Find(hidden).gameObject.SetActive(false);
    }

    static void On(Transform button, UnityEngine.Events.UnityAction click) => button.GetComponent<Button>().onClick.AddListener(click);

    // Citadels' scene buttons: the row's role cards and the panels' buttons, by the names the panels' code gives them.
    static void WireCitadels(Cita_Game cita)
    {
        Transform heros = GameObject.Find("Canvas/PanelSelectedHero/Content/Heros").transform;
        for (int i = 0; i < 8; i++)
        {
            int index = i;
            On(heros.GetChild(i), () => cita.OnClickedHero(index));
        }
        Cita_PanelPlayerAction action = cita.panelPlayerAction;
        On(action.btnCoinOrCard.transform, action.OnClickedSelectCoinOrCard);
        On(action.btnBuildCard.transform, action.OnClickedBuild);
        On(action.btnActionStop.transform, action.OnClickedActionComplete);
        On(action.transform.Find("objectActionReset/objectActionReset/ButtonConfirm"), action.OnClickedResetConfirm);
        On(action.transform.Find("objectActionReset/objectActionReset/ButtonCancel"), action.OnClickedResetCancel);
        On(action.transform.Find("objectActionAbandonCard/objectActionAbandonCard/ButtonConfirm"), action.OnClickedActionAbandonCard);
        On(action.transform.Find("objectActionAbandonCard/objectActionAbandonCard/ButtonCancel"), action.OnClickedResetCancel);
        On(cita.panelSelectCoinOrCardAction.transform.Find("ButtonCoin"), cita.panelSelectCoinOrCardAction.OnClickedSelectCoin);
        On(cita.panelSelectCoinOrCardAction.transform.Find("ButtonCard"), cita.panelSelectCoinOrCardAction.OnClickedSelectCard);
        for (int i = 0; i < 2; i++)
        {
            int index = i;
            On(cita.panelSelectCard.transform.Find("Content/Cards/ImageCard" + i), () => cita.panelSelectCard.OnClickedSelectCard(index));
        }
        On(cita.panelSelectCard.transform.Find("ButtonConfirm"), cita.panelSelectCard.OnClickedConfirm);
        Cita_PanelImplementActionByHero byHero = cita.panelImplementActionByHero;
        for (int i = 0; i < byHero.objectHeros.Length; i++)
        {
            int index = i;
            On(byHero.objectHeros[i].transform, () => byHero.OnSelectedHero(index));
            On(byHero.objectHeros[i].transform.Find("Comfirm"), byHero.OnConfirm);
        }
        Cita_PanelPreviewOrDestroyCard destroy = cita.panelPreviewOrDestroyCard;
        for (int i = 0; i < destroy.gameObjectCards.Length; i++)
        {
            int index = i;
            On(destroy.gameObjectCards[i].transform, () => destroy.Click_Card(index));
        }
        On(destroy.btnDestroy.transform, destroy.Confirm_DestroyCard);
        On(destroy.btnCancle.transform, destroy.Cancle_Destroy);
        Transform buttons = cita.panelGameOver.transform.Find("Content/Buttons");
        On(buttons.Find("ButtonContinue"), cita.panelGameOver.BtnGameContinue);
        On(buttons.Find("ButtonShare"), cita.panelGameOver.BtnGameShared);
        On(buttons.Find("ButtonProtect"), cita.panelGameOver.OnClickButtonProtect);
        On(buttons.Find("ButtonDiamond"), cita.panelGameOver.OnClickDiamond);
    }

    // Spice Road's scene buttons: the spice-return panel's arrows (yellow, red, green, brown), confirm and reset, the
    // robot choices, and the user's used-card heap.
    static void WireSpiceRoad(Spice_Game spice)
    {
        Spice_PanelSpice panel = spice.panelSpice;
        GameObject[] arrows = { panel.objectArrowYellow, panel.objectArrowRed, panel.objectArrowGreen, panel.objectArrowBrown };
        for (int i = 0; i < arrows.Length; i++)
        {
            int index = i;
            On(arrows[i].transform, () => panel.OnClickSpiceButton(index));
        }
        On(panel.objectConfirm.transform, () => panel.OnClickOk(0));
        On(panel.objectCancel.transform, panel.OnClickReset);
        Spice_PanelSelectRobot robot = spice.panelSelectRobot;
        On(robot.transRobotEasy, () => robot.OnClickRobotEasy((int)Spice_PanelSelectRobot.Robot.ROBOT_EASY));
        On(robot.transRobotMedium, () => robot.OnClickRobotEasy((int)Spice_PanelSelectRobot.Robot.ROBOT_MEDIUM));
        On(robot.transRobotHard, () => robot.OnClickRobotEasy((int)Spice_PanelSelectRobot.Robot.ROBOT_HARD));
        On(spice.panelPlayerList[0].transform.Find("Content/Right/UsedCardHeap"), spice.panelPlayerList[0].OnClickedRecycle);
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
