/*
 * Runs one match of a hex-map board game in four modes: single play against computer seats, online
 * play driven by server messages, replay of a recorded match, and a scripted tutorial. Awake links
 * the scene's tiles, corner buildings and edge roads into an adjacency graph and wires their click
 * events, and Start then branches by mode. A local move is staged in actionBeanHold and confirmed
 * in Btn_Sure_Click; in online mode it is sent to the room, and then it is animated by
 * CreateBuild, CreateRoad, LevelUpBuild and related methods, which update counts at once and run
 * their callbacks when DOTween sequences finish. turnSeat, meSeat, gameInitState and actionState
 * decide who acts and which controls are live, while ReceiveAMessage and AIAction feed remote and
 * computer moves through the same animation methods.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CatanIsland
{
    public class GameControl : AlvaraGameControl
    {
        /// <summary>
        /// Tile transforms taken from ResourcesLayer in child order. The list index is the tile
        /// position used by MapBean data, RobberPosition, piceCoontrols and the MapPropertys
        /// adjacency tables, so the scene's child order must match those tables.
        /// </summary>
        [HideInInspector]
        public List<Transform> Pices = new List<Transform>();
        /// <summary>
        /// Number-token anchors taken from NumsLayer, indexed like Pices. ShowMap parents each
        /// token prefab under Nums[i], and ResetSingleGame destroys that child again.
        /// </summary>
        [HideInInspector]
        public List<Transform> Nums = new List<Transform>();
        /// <summary>
        /// One control per seat, where the list index is the seat number. InitGame keeps only the
        /// first playerNum children of PlayersLayer, so every seat index in messages and AI results
        /// must be below that count.
        /// </summary>
        [HideInInspector]
        public List<CatanPlayerControl> playerControls = new List<CatanPlayerControl>();
        /// <summary>
        /// Tile controls in the same order as Pices. Positions sent in robber actions (type 6) are
        /// indexes into this list.
        /// </summary>
        [HideInInspector]
        public List<PiceCoontrol> piceCoontrols = new List<PiceCoontrol>();
        /// <summary>
        /// Corner building spots in BuildsLayer child order. Positions in build and level-up
        /// actions, and the village and cities lists of a recovery snapshot, index this list.
        /// </summary>
        [HideInInspector]
        public List<BuildControl> buildControls = new List<BuildControl>();
        /// <summary>
        /// Edge road spots in RoadsLayer child order. Road action positions, the snapshot road
        /// lists and the hard-coded rotation lists in InitGame all index this list.
        /// </summary>
        [HideInInspector]
        public List<RoadControl> roadControls = new List<RoadControl>();
        /// <summary>
        /// Seat of the local user. Online it is set only when a room member's id matches the local
        /// user id, so it stays -1 for a spectator; many branches test meSeat != -1 before touching
        /// playerControls[meSeat].
        /// </summary>
        [HideInInspector]
        public int meSeat = -1;
        /// <summary>
        /// Seat whose turn it is. Single mode advances it in NextPlayerAction, while online and
        /// recovery take it from the server's nextSeatNum or currentSeatNum.
        /// </summary>
        [HideInInspector]
        public int turnSeat = -1;
        /// <summary>
        /// Seat holding the longest-road flag, or -1.
        /// RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat reads it to keep the flag with
        /// the holder on a tie and to move the two bonus points.
        /// </summary>
        private int roadLongestSeat = -1;
        [HideInInspector]
        public int RobberPosition = -1;
        /// <summary>
        /// Seat holding the most-rider flag, or -1. The rider card branch of UseCard compares
        /// riderNum against this seat before moving the flag and two points.
        /// </summary>
        private int riderSeat = -1;
        /// <summary>
        /// Setup phase: 0 is the first placement round in seat order, 1 is the second round in
        /// reverse order, and 2 is normal play. Placement rules, whether building costs are paid,
        /// and whether the second settlement yields resources all depend on it.
        /// </summary>
        private int gameInitState;
        /// <summary>
        /// Round counter, raised by NextPlayerAction each time the turn order wraps or a setup
        /// round ends.
        /// </summary>
        private int stepCount = 1;
        /// <summary>
        /// Timestamp of the last processed server message. ReceiveAMessage skips any message older
        /// than this, so a late duplicate cannot replay a move.
        /// </summary>
        private long timeStamp;
        /// <summary>
        /// RoadCard while a road card places free roads, which makes CreateRoad skip the payment;
        /// GameOver stops NextPlayerAction and AIAction. In the other cases seen here it is Idle.
        /// </summary>
        private PlayerActionState actionState;
        /// <summary>
        /// Countdown container of the seat whose turn it is. HighlightPlayer points it at that
        /// seat's timeView, and Update redraws its digits through ChangeTimeNum.
        /// </summary>
        private GameObject timeView;
        /// <summary>
        /// Card image shown beside a player while that card's effect plays out. The branches that
        /// finish the effect destroy it; RecoverGameData recreates it when a snapshot says a card
        /// is in use.
        /// </summary>
        private GameObject usingCard;
        /// <summary>
        /// Free roads already placed for the current road card. CreateRoad ends the card when this
        /// reaches 2, or earlier when no legal road is left.
        /// </summary>
        private int roadCardNum;
        /// <summary>
        /// True from ShowPlayerDicing until ShowPlayerDiceNum. The dice broadcast handler reads it
        /// to tell whether the local dice are already spinning from Btn_Dice_Click.
        /// </summary>
        private bool isDicing;

        public MapScaler mapScaler;
        public CanvasScaler bgScaler;
        public CanvasScaler uiScaler;
        public Transform ResourcesLayer;
        public Transform NumsLayer;
        public Transform ResourcesTagLayer;
        public Transform BuildsLayer;
        public Transform BuildsTagLayer;
        public Transform RoadsLayer;
        public Transform RoadsTagLayer;
        public Transform PlayersLayer;
        public GameObject[] Prefabs_Resource;
        public GameObject[] Prefabs_Num;
        public GameObject[] Prefabs_Road;
        public GameObject[] Prefabs_Build1;
        public GameObject[] Prefabs_Build2;
        public GameObject[] Prefabs_UIResource;
        public GameObject Prefabs_Score;
        public Sprite[] countNums;
        public GameObject Prefab_countNum;
        public Sprite[] timeNums;
        public GameObject Prefab_timeNum;
        public GameObject layer_adder;
        public Button Btn_build;
        public Button Btn_road;
        public Button Btn_levelUpBuild;
        public Button Btn_BuyCard;
        public Button Btn_Bank;
        public Button Btn_UseCards;
        public Button Btn_FinishAction;
        public Button Btn_Dice;
        public GameObject view_Sure;
        public GameObject view_SureExit;
        public GameObject view_SureSurrender;
        public ViewBuyResourceControl buyResourceControl;
        public ViewUseCardControl useCardControl;
        public ViewChooseResourcesControl chooseResourceControl;
        public Text woodLabel;
        public Text brickLabel;
        public Text sheepLabel;
        public Text riceLabel;
        public Text stoneLabel;
        public GameObject Robber;
        public Transform RobberDefaultPosition;
        public GameObject RiderFlag;
        public GameObject RoadFlag;
        public Transform RoadFlagDefaultPosition;
        public Text text_roadNum;
        public Text text_build1Num;
        public Text text_build2Num;
        public Text CardsNum;
        public GameObject Prefab_UseCard;
        public GameObject Prefab_SendCard;
        public Sprite[] CardImgs;

        //UI
        public GameObject toastView;
        public Text text_toast;
        public GameObject RobToast;
        public CatanIalandDice dice1;
        public CatanIalandDice dice2;
        public GameObject btn_speak;
        public GameObject btn_listen;
        public GameObject watchPosition;
        public GameObject btn_chat;
        public GameObject btn_exit;
        public GameObject btn_surrender;
        public GameObject btn_jump;

        public AlvaraAudioPlayer audioPlayer;
        public AudioClip sound_btn;
        public AudioClip sound_gameStart;
        public AudioClip sound_btnExit;
        public AudioClip sound_useCards;
        public AudioClip sound_buyCreate;
        public AudioClip sound_buyCard;
        public AudioClip sound_createRoad;
        public AudioClip sound_createBuild;
        public AudioClip sound_levelUp;
        public AudioClip sound_yourTurn;
        public AudioClip sound_rob;
        public AudioClip sound_putRobor;
        public AudioClip sound_useRoadCard;
        public AudioClip sound_useLDCard;
        public AudioClip sound_useRidderCard;
        public AudioClip sound_win;
        public AudioClip sound_lose;
        public AudioClip sound_dicing;
        public AudioClip sound_sureExchange;
        public AudioClip sound_getResources;
        public AudioClip sound_sendResources;
        public AudioClip sound_addScore;
        public AudioClip sound_market;
        public AudioClip sound_alert;

        public GameObject flashing;
        public Sprite AIHead;
        public Sprite sprite_micOn;
        public Sprite sprite_micOff;
        public Sprite sprite_voiceOn;
        public Sprite sprite_voiceOff;
        public GameObject Prefab_Skin;

        /// <summary>
        /// Draw pile for single and tutorial play. PlayerBuyCard takes gameCards[0] and removes it,
        /// and CardsNum shows the remaining count.
        /// </summary>
        [HideInInspector]
        public List<int> gameCards;
        /// <summary>
        /// Start time of the match. ShowGameOver subtracts its ticks from the current UTC ticks to
        /// get the duration in seconds.
        /// </summary>
        DateTime dateStart;

        /// <summary>
        /// Seconds left for the current online turn, set from the server's leftTime. Update counts
        /// it down each frame, and zero means no countdown is running.
        /// </summary>
        private float timeNow;
        /// <summary>
        /// Seats in single mode that still owe a discard after a 7. It is created on first use, and
        /// ThePlayerDropResources removes each seat when its last discard animation ends.
        /// </summary>
        private List<int> dropPlayerSeats;

        /// <summary>
        /// Fits both canvases, adjusts the players layer, and builds the board graph in Awake, so
        /// the lists are filled before Start's mode branch uses them.
        /// </summary>
        private void Awake()
        {
            FitCanvasScaler(bgScaler, true);
            FitCanvasScaler(uiScaler, true);
            FitSpecialPhoneForTransform(PlayersLayer);
            InitGame();
        }

        /// <summary>
        /// Configures the HUD per mode and starts play. Single mode generates a map locally, online
        /// and replay seat the room members and wait for server messages, and the tutorial loads a
        /// fixed snapshot.
        /// </summary>
        void Start()
        {
            switch (GameSettingControl.Instance().mode)
            {
                case GameMode.Single:
                    mapScaler.isOpen = true;

                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);

                    StartSingleGame();
                    break;
                case GameMode.Online:
                    // Registers RefreshSpeakerStatus as the voice callback so the speaking icons
                    // over seats follow the room member list.
                    GVoiceController.Instance().InitCallback(RefreshSpeakerStatus);
                    mapScaler.isOpen = true;
                    btn_exit.SetActive(false);

                    // Seats the room members, which also sets meSeat; the mic and speaker icons
                    // are then matched to the voice controller's current state.
                    RefreshOnlineGamePlayers();
                    if (GVoiceController.Instance().GetMicStatus())
                    {
                        btn_speak.GetComponent<Image>().sprite = sprite_micOn;
                    }
                    else
                    {
                        btn_speak.GetComponent<Image>().sprite = sprite_micOff;
                    }
                    if (GVoiceController.Instance().GetSpeakerStatus())
                    {
                        btn_listen.GetComponent<Image>().sprite = sprite_voiceOn;
                    }
                    else
                    {
                        btn_listen.GetComponent<Image>().sprite = sprite_voiceOff;
                    }
                    break;
                case GameMode.History:
                    mapScaler.isOpen = true;
                    RefreshOnlineGamePlayers();

                    btn_exit.SetActive(false);
                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);
                    break;
                case GameMode.Guide:
                    btn_exit.SetActive(false);
                    btn_jump.SetActive(true);
                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);

                    // The tutorial hides the exit button and shows a skip button, and its flow is
                    // driven by guideStep inside the button handlers.
                    ShowGuide();
                    break;
                default:
                    break;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Counts down the online turn timer. It runs only while timeNow is positive, and
            // ShowGameOver and Btn_SureExit_Click stop it by setting timeNow to 0.
            if (timeNow > 0)
            {
                if (playerControls == null)
                {
                    timeNow = 0;
                    return;
                }

                // Fires once, in the frame where the time crosses 5 seconds. Example: timeNow 5.02
                // with deltaTime 0.03 gives 4.99 after the subtraction, so 5.02 > 5 and 4.99 <= 5
                // both hold and the alert plays only for the local turn.
                if (timeNow > 5 && timeNow - Time.deltaTime <= 5)
                {
                    if (turnSeat == meSeat)
                    {
                        audioPlayer.playSound(sound_alert);
                        ShowToast("只剩5秒执行时间了!");
                    }
                }

                // Digits are redrawn only when the whole-second value changes. Example: 5.02
                // rounds up to 6 and 4.99 rounds up to 5, so ChangeTimeNum(5) runs; going from
                // 4.99 to 4.96 keeps 5 and nothing is redrawn.
                int formerTime = (int)Math.Ceiling(timeNow);
                timeNow -= Time.deltaTime;
                int nowTime = (int)Math.Ceiling(timeNow);
                if (nowTime != formerTime && timeView != null)
                {
                    ChangeTimeNum(nowTime);
                }

                // At zero the local player loses control of the turn: the road-card state is
                // cleared and the UI drops to the waiting state, while the server carries the turn
                // on.
                if (timeNow <= 0)
                {
                    timeNow = 0;
                    if (turnSeat == meSeat)
                    {
                        actionState = PlayerActionState.Idle;
                        roadCardNum = 0;
                        ToOtherPlayerActionState();
                    }
                }
            }
        }

        /// <summary>
        /// Waiting state used while another seat acts. Like the other three state methods it first
        /// closes every panel and clears every highlight, so no stale click target survives a
        /// change of phase; the card button stays usable.
        /// </summary>
        void ToOtherPlayerActionState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();

            Btn_Bank.interactable = false;
            Btn_FinishAction.interactable = false;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_Dice.interactable = false;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = true;
        }

        /// <summary>
        /// Local turn before rolling. Only the dice button is live; building, bank and card use
        /// stay off until the roll is resolved.
        /// </summary>
        void ToDiceState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();

            Btn_Bank.interactable = false;
            Btn_FinishAction.gameObject.SetActive(false);
            Btn_Dice.gameObject.SetActive(true);
            Btn_Dice.interactable = true;
            Btn_UseCards.interactable = false;
        }

        /// <summary>
        /// Everything locked while an animation or card effect is pending, or for a spectator. The
        /// prompt toast is hidden as well.
        /// </summary>
        void ToForbidActionState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();

            Btn_Bank.interactable = false;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_FinishAction.interactable = false;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = false;

            toastView.SetActive(false);
        }

        /// <summary>
        /// Main local action phase after the roll. Bank, finish and card buttons are on, and
        /// HighLightEnableActions turns each build button on only when the player can afford it.
        /// </summary>
        void ToActionState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();

            Btn_Bank.interactable = true;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_FinishAction.interactable = true;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = true;
            HighLightEnableActions();
        }

        /// <summary>
        /// Draws num as one or two digit images under timeView. The old digits are destroyed first;
        /// since Unity defers Destroy to the end of the frame, the children can still be reached by
        /// index inside the loop.
        /// </summary>
        private void ChangeTimeNum(int num)
        {
            if (num < 0) return;
            for (int i = 0, n = timeView.transform.childCount; i < n; i++)
            {
                Destroy(timeView.transform.GetChild(i).gameObject);
            }
            int gewei = 0;
            int shiwei = 0;

            // Example: 23 gives shiwei 2 and gewei 3, so two images are made; 7 gives shiwei 0 and
            // only the single image for 7 is made.
            shiwei = num / 10;
            gewei = num % 10;

            if (shiwei > 0)
            {
                GameObject shiweiObj = Instantiate(Prefab_timeNum);
                shiweiObj.GetComponent<Image>().sprite = timeNums[shiwei];
                shiweiObj.transform.SetParent(timeView.transform);
            }
            GameObject gewei2Obj = Instantiate(Prefab_timeNum);
            gewei2Obj.GetComponent<Image>().sprite = timeNums[gewei];
            gewei2Obj.transform.SetParent(timeView.transform);
        }

        /// <summary>
        /// Builds the board graph from the scene. Each layer's children are read in order, paired
        /// with the tag layer child at the same index, and then linked with the index tables in
        /// MapPropertys. Every tag layer must therefore have at least as many children as the layer
        /// it serves.
        /// </summary>
        void InitGame()
        {
            // init playerControls and hide other playersData
            for (int i = 0; i < PlayersLayer.childCount; i++)
            {
                Transform item = PlayersLayer.GetChild(i);
                CatanPlayerControl playerControl = item.GetComponent<CatanPlayerControl>();
                // Seats beyond playerNum are destroyed, so playerControls.Count equals the
                // configured player count for the rest of the match.
                if (i < GameSettingControl.Instance().playerNum)
                {
                    playerControls.Add(playerControl);
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }

            // init pices and chooseTag
            List<GameObject> piceTags = new List<GameObject>();
            for (int i = 0; i < ResourcesTagLayer.childCount; i++)
            {
                piceTags.Add(ResourcesTagLayer.GetChild(i).gameObject);
            }

            for (int i = 0; i < ResourcesLayer.childCount; i++)
            {
                PiceCoontrol piceControl = ResourcesLayer.GetChild(i).GetComponent<PiceCoontrol>();
                Pices.Add(ResourcesLayer.GetChild(i));
                // Each tile, building and road is paired with the tag object at the same child
                // index; that tag's ChooseTagControl is what ShowTag turns on as the highlight.
                piceControl.HightlightTagControl = piceTags[i].GetComponent<ChooseTagControl>();
                piceCoontrols.Add(piceControl);
            }

            // init Nums
            for (int i = 0; i < NumsLayer.childCount; i++)
            {
                Nums.Add(NumsLayer.GetChild(i));
            }

            // init buildsand chooseTag
            List<GameObject> buildTags = new List<GameObject>();
            for (int i = 0; i < BuildsTagLayer.childCount; i++)
            {
                buildTags.Add(BuildsTagLayer.GetChild(i).gameObject);
            }

            for (int i = 0; i < BuildsLayer.childCount; i++)
            {
                BuildControl buildControl = BuildsLayer.GetChild(i).GetComponent<BuildControl>();
                buildControl.HightlightTagControl = buildTags[i].GetComponent<ChooseTagControl>();
                buildControls.Add(buildControl);
            }

            // init roads and chooseTag
            List<GameObject> roadTags = new List<GameObject>();
            for (int i = 0; i < RoadsTagLayer.childCount; i++)
            {
                roadTags.Add(RoadsTagLayer.GetChild(i).gameObject);
            }

            for (int i = 0; i < RoadsLayer.childCount; i++)
            {
                RoadControl roadControl = RoadsLayer.GetChild(i).GetComponent<RoadControl>();
                roadControl.HightlightTagControl = roadTags[i].GetComponent<ChooseTagControl>();

                roadControls.Add(roadControl);
            }

            //Set element linked
            MapPropertys mapPropertys = new MapPropertys();
            // MapPropertys gives, per index, which corners touch each tile, which corners
            // neighbour a corner, which tiles and roads touch a corner, and which corner and roads
            // lie at each end of a road. The rule checks and road-length search walk these links.
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                foreach (int buildIndex in mapPropertys.buildsForPice[i])
                {
                    piceCoontrols[i].buildControls.Add(buildControls[buildIndex]);
                }
            }
            for (int i = 0; i < buildControls.Count; i++)
            {
                foreach (int build in mapPropertys.buildsForBuild[i])
                {
                    buildControls[i].buildControls.Add(buildControls[build]);
                }
                foreach (int pice in mapPropertys.picesForBuild[i])
                {
                    buildControls[i].piceCoontrols.Add(piceCoontrols[pice]);
                }
                foreach (int road in mapPropertys.roadsForBuild[i])
                {
                    buildControls[i].roadControls.Add(roadControls[road]);
                }

            }
            for (int i = 0; i < roadControls.Count; i++)
            {
                RoadControl item = roadControls[i];
                // Every road has a left and a right end, each with one corner and the roads
                // meeting there. ComputeLengthStartFromRoad walks a road chain by these sides, and
                // JudgeCanRoad checks whether an end is blocked by another player's building.
                item.leftBuildControl = buildControls[mapPropertys.buildForRoadLeft[i]];
                item.rightBuildControl = buildControls[mapPropertys.buildForRoadRight[i]];
                foreach (int leftRoad in mapPropertys.roadsForRoadLeft[i])
                {
                    item.leftRoadControls.Add(roadControls[leftRoad]);
                }
                foreach (int rightRoad in mapPropertys.roadsForRoadRight[i])
                {
                    item.rightRoadControls.Add(roadControls[rightRoad]);
                }
                // init rotate angle
                if (i == 0 || i == 2 || i == 4 || i == 10 || i == 12 || i == 14 || i == 16 || i == 23 || i == 25 || i == 27 || i == 29 || i == 31 || i == 40 || i == 42 || i == 44 || i == 46 || i == 48 || i == 55 || i == 57 || i == 59 || i == 61 || i == 67 || i == 69 || i == 71)
                {
                    // Roads in the first index list are turned -60 degrees and those in the second
                    // 60 degrees; any other index keeps RoadControl's default rotateAngle.
                    // CreateRoad and RecoverPlayerData apply this angle as the road model's z
                    // rotation.
                    item.rotateAngle = -60f;
                }
                else if (i == 1 || i == 3 || i == 5 || i == 11 || i == 13 || i == 15 || i == 17 || i == 24 || i == 26 || i == 28 || i == 30 || i == 32 || i == 39 || i == 41 || i == 43 || i == 45 || i == 47 || i == 54 || i == 56 || i == 58 || i == 60 || i == 66 || i == 68 || i == 70)
                {
                    item.rotateAngle = 60f;
                }

            }

            //addEvent
            //player
            foreach (CatanPlayerControl playerControl in playerControls)
            {
                // Each clickable object gets a PointerClick entry that calls its own click method;
                // that control then invokes the callback set below with itself, so the handlers
                // here receive the clicked control.
                EventTrigger eventTriggerClick = playerControl.GetComponent<EventTrigger>();
                EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                clickEntry.eventID = EventTriggerType.PointerClick;
                clickEntry.callback = new EventTrigger.TriggerEvent();
                clickEntry.callback.AddListener((arg) => { playerControl.ClickPlayer(); });
                eventTriggerClick.triggers.Add(clickEntry);

                playerControl.clickCallback = new Action<CatanPlayerControl>(ClickPlayer);
            }
            //pice
            foreach (PiceCoontrol piceControl in piceCoontrols)
            {
                EventTrigger eventTriggerClick = piceControl.GetComponent<EventTrigger>();
                EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                clickEntry.eventID = EventTriggerType.PointerClick;
                clickEntry.callback = new EventTrigger.TriggerEvent();
                clickEntry.callback.AddListener((arg) => { piceControl.ClickPice(); });
                eventTriggerClick.triggers.Add(clickEntry);

                piceControl.clickBuildCallback = new Action<PiceCoontrol>(ClickPice);
            }
            //build
            foreach (BuildControl buildControl in buildControls)
            {
                EventTrigger eventTriggerClick = buildControl.GetComponent<EventTrigger>();
                EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                clickEntry.eventID = EventTriggerType.PointerClick;
                clickEntry.callback = new EventTrigger.TriggerEvent();
                clickEntry.callback.AddListener((arg) => { buildControl.ClickBuild(); });
                eventTriggerClick.triggers.Add(clickEntry);

                buildControl.clickBuildCallback = new Action<BuildControl>(ClickBuild);
            }
            //road
            foreach (RoadControl roadControl in roadControls)
            {
                EventTrigger eventTriggerClick = roadControl.GetComponent<EventTrigger>();
                EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                clickEntry.eventID = EventTriggerType.PointerClick;
                clickEntry.callback = new EventTrigger.TriggerEvent();
                clickEntry.callback.AddListener((arg) => { roadControl.ClickRoad(); });
                eventTriggerClick.triggers.Add(clickEntry);

                roadControl.clickRoadCallback = new Action<RoadControl>(ClickRoad);
            }

            // init panel
            chooseResourceControl.sureBtnClickCallback = new Action<int, List<int>>(SureChooseResources);
            // The three panels report a confirmed choice through these callbacks and get a back
            // reference so they can query this controller.
            chooseResourceControl.gameControl = this;
            useCardControl.sureBtnClickCallback = new Action<int>(SureUseCard);
            useCardControl.gameControl = this;
            buyResourceControl.sureBtnClickCallback = new Action<int, List<int>>(SureBuyResource);
            buyResourceControl.gameControl = this;
        }

        /// <summary>
        /// The move being prepared by the local player. Click handlers and ChooseAction fill it,
        /// Btn_Sure_Click reads actionType and position to run it, and the broadcast handler
        /// compares its type with a server-made move to detect a mismatch.
        /// </summary>
        private PlayerActionBean actionBeanHold;

        /// <summary>
        /// Turns a click on a corner into a pending move, chosen by the clickType that the
        /// highlight methods set: 1 for a new building (action 1), 2 for an upgrade (action 3), 3
        /// for robbing that building's owner (action 7). The move waits in view_Sure for
        /// confirmation.
        /// </summary>
        void ClickBuild(BuildControl buildControl)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.position = buildControls.IndexOf(buildControl);
            switch (buildControl.clickType)
            {
                case 1:
                    //build
                    if (GameSettingControl.Instance().mode == GameMode.Guide)
                    {
                        // The tutorial accepts only corner 28; clicks elsewhere are ignored, and
                        // the hint child 4 is hidden when the right corner is chosen.
                        if (buildControl != buildControls[28])
                        {
                            return;
                        }
                        guideView.transform.GetChild(4).gameObject.SetActive(false);
                    }
                    actionBeanHold.actionType = 1;
                    break;
                case 2:
                    //levelUp
                    if (GameSettingControl.Instance().mode == GameMode.Guide)
                    {
                        if (buildControl != buildControls[28])
                        {
                            return;
                        }
                        guideView.transform.GetChild(4).gameObject.SetActive(false);
                    }
                    actionBeanHold.actionType = 3;
                    break;
                case 3:
                    //rob
                    actionBeanHold.actionType = 7;
                    // The robbed seat is the building's owner, and its player id is sent as well
                    // so the server can name the victim.
                    actionBeanHold.robPlayerSeat = buildControl.playerSeat;
                    actionBeanHold.robPlayerId = playerControls[buildControl.playerSeat].playerId;
                    break;
                default:
                    break;
            }
            view_Sure.SetActive(true);
        }

        /// <summary>
        /// Stages a road move (action 2) at the clicked edge. In the tutorial only road 41 is
        /// accepted, and its hint child 2 is hidden.
        /// </summary>
        void ClickRoad(RoadControl roadControl)
        {
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (roadControl != roadControls[41])
                {
                    return;
                }
                guideView.transform.GetChild(2).gameObject.SetActive(false);
            }
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;

            actionBeanHold.actionType = 2;
            actionBeanHold.position = roadControls.IndexOf(roadControl);
            view_Sure.SetActive(true);
        }

        /// <summary>
        /// Stages a robber move (action 6) at the clicked tile; HighlightCanRobePices makes every
        /// tile except the current robber tile clickable.
        /// </summary>
        void ClickPice(PiceCoontrol piceControl)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;

            actionBeanHold.actionType = 6;
            actionBeanHold.position = piceCoontrols.IndexOf(piceControl);
            view_Sure.SetActive(true);
        }

        /// <summary>
        /// Runs a bank trade confirmed in the buy panel: payResources lists every unit paid, one
        /// entry per unit, and buyResource is the single type received. Online it is sent to the
        /// room first, then the local animation runs.
        /// </summary>
        void SureBuyResource(int buyResource, List<int> payResources)
        {
            audioPlayer.playSound(sound_sureExchange);
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = 4;
            actionBeanHold.castoff = payResources;
            actionBeanHold.resource = new List<int>() { buyResource };
            // Online mode sends before animating. The later broadcast of this user's own non-robot
            // trade is skipped in ReceiveAMessage, so the trade is applied only once.
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                Dictionary<string, object> requestDic = new Dictionary<string, object>();
                requestDic.Add("code", (int)RequestCode.UserGameAction);
                requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
            }
            // After the bought unit lands, the build buttons are re-evaluated against the new
            // counts, but only for the local player's turn outside replay.
            PlayerBuyResource(meSeat, buyResource, payResources, () =>
            {
                if (GameSettingControl.Instance().mode != GameMode.History && meSeat == turnSeat)
                {
                    HighLightEnableActions();
                }
            });
        }

        // use player cards
        void SureUseCard(int cardIndex)
        {
            // Locks the UI before the card effect starts; the effect's branch in UseCard reopens
            // the right state when it ends.
            ToForbidActionState();
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = 9;
            actionBeanHold.cardIndex = cardIndex;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                Dictionary<string, object> requestDic = new Dictionary<string, object>();
                requestDic.Add("code", (int)RequestCode.UserGameAction);
                requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
            }
            UseCard(meSeat, cardIndex, null);
        }

        /// <summary>
        /// Handles the resource picker: chooseType 1 is a discard after a 7 (action 15), 2 is the
        /// single type taken from all other players (action 14), and 3 is the resources received
        /// from a card (action 13). Each case sends online first and then animates locally.
        /// </summary>
        void SureChooseResources(int chooseType, List<int> choosedesources)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            switch (chooseType)
            {
                case 1:
                    //player drop something
                    actionBeanHold.actionType = 15;
                    actionBeanHold.castoff = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    ThePlayerDropResources(meSeat, choosedesources);
                    break;
                case 2:
                    actionBeanHold.actionType = 14;
                    actionBeanHold.resource = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    // Only the first chosen type is used, since the panel for this case is opened
                    // with chooseMax 1.
                    PlayerLDResources(meSeat, choosedesources[0], () =>
                    {
                        if (usingCard != null)
                        {
                            Destroy(usingCard);
                        }
                        if (GameSettingControl.Instance().mode != GameMode.History && meSeat == turnSeat)
                        {
                            ToActionState();
                        }
                    });
                    break;
                case 3:
                    actionBeanHold.actionType = 13;
                    actionBeanHold.resource = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }                    
                    // Each chosen unit flies from the screen centre with a 0.1 s stagger, and only
                    // the last one carries the callback. Example: two units start at 0 s and 0.1
                    // s, and the card image is removed and the action state restored when the
                    // second lands.
                    for (int i = 0; i < choosedesources.Count; i++)
                    {
                        int resourceType = choosedesources[i];
                        if (i == choosedesources.Count - 1)
                        {
                            SendResourceToPlayer(meSeat, resourceType, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f, () =>
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                if (GameSettingControl.Instance().mode != GameMode.History && turnSeat == meSeat)
                                {
                                    ToActionState();
                                }
                            });
                        }
                        else
                        {
                            SendResourceToPlayer(meSeat, resourceType, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #region judge Actions
        /// <summary>
        /// Corner placement rule: the corner must be empty and every neighbouring corner empty, so
        /// buildings never touch. During setup (gameInitState not 2) that is enough; in normal play
        /// one of the corner's roads must also belong to playerSeat.
        /// </summary>
        public bool JudgeCanBuild(int playerSeat, BuildControl buildControl)
        {
            if (buildControl.level != 0)
            {
                return false;
            }
            foreach (BuildControl neighborBuildControl in buildControl.buildControls)
            {
                if (neighborBuildControl.level != 0)
                {
                    return false;
                }
            }
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (gameInitState != 2)
            {
                return true;
            }
            foreach (RoadControl roadControl in buildControl.roadControls)
            {
                if (roadControl.playerSeat == playerSeat)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Edge placement rule. The edge must be free. For the second setup road (RoadedNum 1
        /// during setup) it must touch one of the player's buildings that has no road yet, which
        /// ties it to the newest building. Otherwise it must touch the player's building, or
        /// continue one of the player's roads through an end not held by another player's building.
        /// </summary>
        public bool JudgeCanRoad(int playerSeat, RoadControl roadControl)
        {
            if (roadControl.playerSeat != -1)
            {
                return false;
            }
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // Example: in setup, a player with buildings at corners A and B and one road at A can
            // only place this road at B, because A already has a road and fails the empty-roads
            // test.
            if (gameInitState != 2 && playerControl.RoadedNum == 1)
            {
                if (roadControl.leftBuildControl.playerSeat == playerSeat)
                {
                    bool leftCanBuild = true;
                    foreach (RoadControl item in roadControl.leftBuildControl.roadControls)
                    {
                        if (item.playerSeat != -1)
                        {
                            leftCanBuild = false;
                            break;
                        }
                    }
                    if (leftCanBuild)
                    {
                        return true;
                    }
                }
                if (roadControl.rightBuildControl.playerSeat == playerSeat)
                {
                    bool rightCanBuild = true;
                    foreach (RoadControl item in roadControl.rightBuildControl.roadControls)
                    {
                        if (item.playerSeat != -1)
                        {
                            rightCanBuild = false;
                            break;
                        }
                    }
                    if (rightCanBuild)
                    {
                        return true;
                    }
                }
                return false;
            }
            // From here on the general rule applies, including the first setup road, where
            // RoadedNum is 0.
            if (roadControl.leftBuildControl.playerSeat == playerSeat || roadControl.rightBuildControl.playerSeat == playerSeat)
            {
                return true;
            }
            // A road of the player meeting this edge at its left end counts only when the corner
            // at that end is empty or the player's own; another player's building there cuts the
            // connection.
            foreach (RoadControl item in roadControl.leftRoadControls)
            {
                if (item.playerSeat == playerSeat)
                {
                    if (roadControl.leftBuildControl.playerSeat == -1 || roadControl.leftBuildControl.playerSeat == playerSeat)
                    {
                        return true;
                    }
                }
            }
            foreach (RoadControl item in roadControl.rightRoadControls)
            {
                if (item.playerSeat == playerSeat)
                {
                    if (roadControl.rightBuildControl.playerSeat == -1 || roadControl.rightBuildControl.playerSeat == playerSeat)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A road costs one wood and one brick; RoadedNum above 14 means all 15 road pieces are
        /// placed.
        /// </summary>
        public bool JudgeCanBuyRoad(int playerSeat)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (playerControl.RoadedNum > 14)
            {
                return false;
            }
            if (playerControl.wood > 0 && playerControl.brick > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A new building costs one each of wood, brick, sheep and rice; Builded1Num above 4 means
        /// all 5 pieces are on the board.
        /// </summary>
        public bool JudgeCanBuyBuild(int playerSeat)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (playerControl.Builded1Num > 4)
            {
                return false;
            }
            if (playerControl.wood > 0 && playerControl.brick > 0 && playerControl.sheep > 0 && playerControl.rice > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An upgrade needs two rice and three stone, a level-1 building to upgrade, and fewer than
        /// 4 upgraded buildings already placed.
        /// </summary>
        public bool JudgeCanBuyLevelUpBuild(int playerSeat)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (playerControl.Builded2Num > 3)
            {
                return false;
            }
            if (playerControl.Builded1Num == 0)
            {
                return false;
            }
            if (playerControl.rice > 1 && playerControl.stone > 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The deck size is read back from the CardsNum label, so that label must always hold a
        /// plain integer. A card costs one sheep, one rice and one stone.
        /// </summary>
        public bool JudgeCanBuyCard(int playerSeat)
        {
            if (int.Parse(CardsNum.text) == 0)
            {
                return false;
            }
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (playerControl.sheep > 0 && playerControl.rice > 0 && playerControl.stone > 0)
            {
                return true;
            }
            return false;
        }

        public bool JudgeCanUseCard(int playerSeat)
        {
            return false;
        }

        /// <summary>
        /// Returns how many units of resourceType the player must pay the bank for one unit of
        /// another type, or -1 if they can't pay. A matching port (port ids 1 to 5 follow resource
        /// types) gives 2, the any-resource port 6 gives 3, and with no port the price is 4.
        /// Example: reachPorts holding only 6 and wood 3 gives 3; wood 2 gives -1.
        /// </summary>
        public int JudgeBuyResourcePayNum(int playerSeat, int resourceType)
        {
            // byResourceType 1wood 2brick 3sheep 4rice 5stone
            CatanPlayerControl playerControl = playerControls[playerSeat];
            switch (resourceType)
            {
                case 1:
                    if (playerControl.reachPorts.Contains(1))
                    {
                        if (playerControl.wood > 1)
                        {
                            return 2;
                        }
                    }
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.wood > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.wood > 3)
                    {
                        return 4;
                    }
                    break;
                case 2:
                    if (playerControl.reachPorts.Contains(2))
                    {
                        if (playerControl.brick > 1)
                        {
                            return 2;
                        }
                    }
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.brick > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.brick > 3)
                    {
                        return 4;
                    }
                    break;
                case 3:
                    if (playerControl.reachPorts.Contains(3))
                    {
                        if (playerControl.sheep > 1)
                        {
                            return 2;
                        }
                    }
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.sheep > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.sheep > 3)
                    {
                        return 4;
                    }
                    break;
                case 4:
                    if (playerControl.reachPorts.Contains(4))
                    {
                        if (playerControl.rice > 1)
                        {
                            return 2;
                        }
                    }
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.rice > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.rice > 3)
                    {
                        return 4;
                    }
                    break;
                case 5:
                    if (playerControl.reachPorts.Contains(5))
                    {
                        if (playerControl.stone > 1)
                        {
                            return 2;
                        }
                    }
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.stone > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.stone > 3)
                    {
                        return 4;
                    }
                    break;
                default:
                    break;
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// Length of the player's longest connected road chain. A search starts from each placed
        /// road in both directions and the longest path list found is kept; a player with no roads
        /// gets an empty list.
        /// </summary>
        private List<RoadControl> ComputeRoadLength(int playerSeat)
        {
            List<RoadControl> resultList = null;

            foreach (RoadControl item in playerControls[playerSeat].buildedRoadsList)
            {
                // The seed list already holds the starting road, so a single isolated road yields
                // a chain of length 1.
                List<RoadControl> templist1 = ComputeLengthStartFromRoad(playerSeat, item, false, new List<RoadControl>() { item });
                if (resultList == null)
                {
                    resultList = templist1;
                }
                else
                {
                    if (templist1.Count > resultList.Count)
                    {
                        resultList = templist1;
                    }
                }
                List<RoadControl> templist2 = ComputeLengthStartFromRoad(playerSeat, item, true, new List<RoadControl>() { item });
                if (templist2.Count > resultList.Count)
                {
                    resultList = templist2;
                }
            }

            if (resultList == null)
            {
                resultList = new List<RoadControl>();
            }

            return resultList;
        }
        /// <summary>
        /// Depth-first search that extends list through the roads at one end of roadControl. It
        /// never revisits a road already in the path, and it will not pass a corner held by another
        /// player. Each branch gets its own copy of the path, and the longest result is returned;
        /// with no extension the path itself is returned.
        /// </summary>
        private List<RoadControl> ComputeLengthStartFromRoad(int playerSeat, RoadControl roadControl, bool toRight, List<RoadControl> list)
        {
            // hold length to compare
            List<List<RoadControl>> holdLists = new List<List<RoadControl>>();

            if (toRight)
            {
                foreach (RoadControl item in roadControl.rightRoadControls)
                {
                    if (item.playerSeat == playerSeat)
                    {
                        //judge builds could build
                        if (roadControl.rightBuildControl.playerSeat == playerSeat || roadControl.rightBuildControl.playerSeat == -1)
                        {
                            //judge item exist
                            if (!list.Contains(item))
                            {
                                // A fresh copy is needed because sibling branches share list;
                                // adding to it directly would leak one branch's roads into the
                                // next.
                                List<RoadControl> tempList = new List<RoadControl>();
                                foreach (RoadControl item2 in list)
                                {
                                    tempList.Add(item2);
                                }
                                tempList.Add(item);
                                // The next step continues from the far end of item;
                                // ComputeRoadToRight decides which side that is.
                                holdLists.Add(ComputeLengthStartFromRoad(playerSeat, item, ComputeRoadToRight(roadControl, item), tempList));

                            }
                        }
                    }
                }
            }
            else
            {
                foreach (RoadControl item in roadControl.leftRoadControls)
                {
                    if (item.playerSeat == playerSeat)
                    {
                        //judge builds could build
                        if (roadControl.leftBuildControl.playerSeat == playerSeat || roadControl.leftBuildControl.playerSeat == -1)
                        {
                            //judge item exist
                            if (!list.Contains(item))
                            {
                                List<RoadControl> tempList = new List<RoadControl>();
                                foreach (RoadControl item2 in list)
                                {
                                    tempList.Add(item2);
                                }
                                tempList.Add(item);
                                holdLists.Add(ComputeLengthStartFromRoad(playerSeat, item, ComputeRoadToRight(roadControl, item), tempList));

                            }
                        }
                    }
                }
            }

            // On a tie in length the earliest branch is kept, since only a strictly longer list
            // replaces it.
            if (holdLists.Count > 0)
            {
                List<RoadControl> resultList = holdLists[0];
                foreach (List<RoadControl> item in holdLists)
                {
                    if (item.Count > resultList.Count)
                    {
                        resultList = item;
                    }
                }
                return resultList;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// If roadControl lists fromRoad among its right-end roads, the walk came in at its right
        /// end and must go on from the left, so false is returned; otherwise it goes on to the
        /// right.
        /// </summary>
        private bool ComputeRoadToRight(RoadControl fromRoad, RoadControl roadControl)
        {
            if (roadControl.rightRoadControls.Contains(fromRoad))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records which harbour a building at this corner reaches. Port ids 1 to 5 are the
        /// single-resource ports in resource order and 6 is the any-resource port. The list is
        /// appended without de-duplication, so only Contains checks should be made on it.
        /// </summary>
        private void JudgePlayerReachPort(CatanPlayerControl playerControl, int buildPosition)
        {
            switch (buildPosition)
            {
                case 11:
                    playerControl.reachPorts.Add(1);
                    break;
                case 16:
                    playerControl.reachPorts.Add(1);
                    break;
                case 42:
                    playerControl.reachPorts.Add(2);
                    break;
                case 46:
                    playerControl.reachPorts.Add(2);
                    break;
                case 1:
                    playerControl.reachPorts.Add(3);
                    break;
                case 5:
                    playerControl.reachPorts.Add(3);
                    break;
                case 48:
                    playerControl.reachPorts.Add(4);
                    break;
                case 52:
                    playerControl.reachPorts.Add(4);
                    break;
                case 38:
                    playerControl.reachPorts.Add(5);
                    break;
                case 43:
                    playerControl.reachPorts.Add(5);
                    break;
                case 0:
                    playerControl.reachPorts.Add(6);
                    break;
                case 3:
                    playerControl.reachPorts.Add(6);
                    break;
                case 10:
                    playerControl.reachPorts.Add(6);
                    break;
                case 15:
                    playerControl.reachPorts.Add(6);
                    break;
                case 26:
                    playerControl.reachPorts.Add(6);
                    break;
                case 32:
                    playerControl.reachPorts.Add(6);
                    break;
                case 50:
                    playerControl.reachPorts.Add(6);
                    break;
                case 53:
                    playerControl.reachPorts.Add(6);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only single and tutorial play end locally, when the player's allScore reaches 10; online
        /// and replay wait for the server's game-over message. A true result tells callers to stop
        /// their continuation.
        /// </summary>
        private bool JudgeGameOver(CatanPlayerControl playerControl)
        {
            if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.History)
            {
                return false;
            }
            if (playerControl.allScore >= 10)
            {
                ShowGameOver(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Instantiates tile art and number tokens from datas in tile order, stores each tile's
        /// resource type and number, and finds the tile with resource 0 for the robber. With
        /// animate set, pieces scale in over 0.5 s and the robber then jumps to its tile before
        /// callback runs.
        /// </summary>
        void ShowMap(MapBean datas, bool animate, Action callback)
        {
            Vector3 robberPosition = Robber.transform.localPosition;

            for (int i = 0; i < datas.resourceAndIndex.Count; i++)
            {
                PiceBean pice = datas.resourceAndIndex[i];
                Transform piceTransform = Pices[i];
                // Resource types 1 to 5 use prefabs 0 to 4, and type 0 uses prefab 5.
                GameObject resourceObj = Instantiate(Prefabs_Resource[pice.hexagonResource != 0 ? pice.hexagonResource - 1 : 5]);
                resourceObj.transform.SetParent(piceTransform, false);
                if (animate)
                {
                    resourceObj.transform.localScale = Vector3.zero;
                    resourceObj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
                }
                piceCoontrols[i].resourceType = pice.hexagonResource;
                piceCoontrols[i].num = pice.diceResourceNum;
                if (pice.diceResourceNum != 0)
                {
                    Transform numTransform = Nums[i];
                    // No token exists for 7, so the prefab index closes the gap: 2 to 6 map to 0
                    // to 4 and 8 to 12 map to 5 to 9. Example: 8 gives 8 - 3 = 5 and 6 gives 6 - 2
                    // = 4.
                    GameObject numObj = Instantiate(Prefabs_Num[pice.diceResourceNum - (pice.diceResourceNum > 6 ? 3 : 2)]);
                    numObj.transform.SetParent(numTransform, false);
                    if (animate)
                    {
                        numObj.transform.localScale = Vector3.zero;
                        numObj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
                    }
                }
                // The robber starts on the tile with no resource, and only x and y are copied so
                // its z depth stays unchanged.
                if (pice.hexagonResource == 0)
                {
                    RobberPosition = i;
                    robberPosition.x = piceTransform.transform.localPosition.x;
                    robberPosition.y = piceTransform.transform.localPosition.y;
                }
            }
            if (animate)
            {
                // The robber jump starts after a 0.5 s wait, the same length as the tile scale-in.
                DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                {
                    Robber.transform.DOLocalJump(robberPosition, 1, 1, 0.5f).onComplete = () =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    };
                };
            }
            else
            {
                Robber.transform.localPosition = robberPosition;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Marks the turn seat's panel and hides the marker for all others. In online and replay
        /// the turn seat's countdown view becomes timeView and is drawn at once, and the other
        /// seats' digit images are destroyed.
        /// </summary>
        void HighlightPlayer()
        {
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl player = playerControls[i];
                player.turnBg.SetActive(i == turnSeat);
                player.turnImage.gameObject.SetActive(i == turnSeat);
                if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.History)
                {
                    if (i == turnSeat)
                    {
                        timeView = player.timeView;
                        player.timeView.SetActive(true);
                        // Drawn straight away so the countdown shows before Update's first digit
                        // change.
                        ChangeTimeNum((int)Math.Ceiling(timeNow));
                    }
                    else
                    {
                        player.timeView.SetActive(false);
                        for (int j = 0, n = player.timeView.transform.childCount; j < n; j++)
                        {
                            Destroy(player.timeView.transform.GetChild(j).gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the board and all players to an empty start. It is used between single games and
        /// by RecoverGameData before a snapshot is laid, because building and road counts are
        /// raised as pieces are placed.
        /// </summary>
        void ResetSingleGame()
        {
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl player = playerControls[i];
                player.ResetPlayerControl();
                RefreshPlayerInfo(i);
            }
            // i holds the child count fixed before the loop; deferred Destroy keeps indexes valid,
            // so every floating icon, card and score text under layer_adder is removed.
            for (int i = layer_adder.transform.childCount, j = 0; j < i; j++)
            {

                Destroy(layer_adder.transform.GetChild(j).gameObject);
            }
            foreach (var pice in piceCoontrols)
            {
                pice.ResetPiceControl();
            }
            foreach (var num1 in Nums)
            {
                if (num1.childCount > 0)
                {
                    Destroy(num1.GetChild(0).gameObject);
                }
            }
            foreach (var build in buildControls)
            {
                build.ResetBuildControl();
            }
            foreach (var road in roadControls)
            {
                road.ResetRoadControl();
            }
            gameInitState = 0;
            stepCount = 1;

            RoadFlag.SetActive(false);
            RoadFlag.transform.position = RoadFlagDefaultPosition.position;
            roadLongestSeat = -1;
            RiderFlag.SetActive(false);
            RiderFlag.transform.position = RoadFlagDefaultPosition.position;
            riderSeat = -1;
            // Counter labels show pieces left for the local player: 15 roads, 5 buildings, 4
            // upgrades and a 25-card deck, matching the caps in the Judge methods and the deck in
            // CreateSingleGameData.
            text_roadNum.text = "" + 15;
            text_build1Num.text = "" + 5;
            text_build2Num.text = "" + 4;
            CardsNum.text = "" + 25;
            actionState = PlayerActionState.Idle;
            actionBeanHold = null;
            Robber.transform.localPosition = RobberDefaultPosition.localPosition;
            RobberPosition = -1;
        }

        /// <summary>
        /// Lights every corner that JudgeCanBuild allows for the local seat and sets clickType 1,
        /// so ClickBuild stages a build. Turning off resets every corner.
        /// </summary>
        void HighlightCanBuildsLocations(bool toLight)
        {
            if (toLight)
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    if (JudgeCanBuild(meSeat, buildControl))
                    {
                        buildControl.clickType = 1;
                        // Layer 0 (Default) makes the spot clickable; layer 2 is Unity's built-in
                        // Ignore Raycast layer, so unlit spots get no pointer clicks.
                        buildControl.gameObject.layer = 0;
                        buildControl.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    buildControl.clickType = 0;
                    buildControl.gameObject.layer = 2;
                    buildControl.ShowTag(false);
                }
            }
        }

        /// <summary>
        /// Lights every edge that JudgeCanRoad allows for the local seat; turning off makes all
        /// edges unclickable again.
        /// </summary>
        void HighlightCanRoadLocations(bool toLight)
        {
            if (toLight)
            {
                foreach (RoadControl roadControl in roadControls)
                {
                    if (JudgeCanRoad(meSeat, roadControl))
                    {
                        roadControl.gameObject.layer = 0;
                        roadControl.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (RoadControl roadControl in roadControls)
                {
                    roadControl.gameObject.layer = 2;
                    roadControl.ShowTag(false);
                }
            }
        }

        /// <summary>
        /// Lights the local player's level-1 buildings with clickType 2 so a click stages an
        /// upgrade.
        /// </summary>
        void HighlightCanLevelUpBuilds(bool toLight)
        {
            if (toLight)
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    if (buildControl.playerSeat == meSeat && buildControl.level == 1)
                    {
                        buildControl.clickType = 2;
                        buildControl.gameObject.layer = 0;
                        buildControl.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    buildControl.clickType = 0;
                    buildControl.gameObject.layer = 2;
                    buildControl.ShowTag(false);
                }
            }
        }

        /// <summary>
        /// Lights every tile except the robber's current one so the robber must move. Turning off
        /// covers all tiles.
        /// </summary>
        void HighlightCanRobePices(bool toLight)
        {
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                PiceCoontrol pice = piceCoontrols[i];
                if (toLight)
                {
                    if (i != RobberPosition)
                    {
                        pice.gameObject.layer = 0;
                        pice.ShowTag(true);
                    }
                }
                else
                {
                    pice.gameObject.layer = 2;
                    pice.ShowTag(false);
                }
            }
        }

        /// <summary>
        /// Buildings on the tile that belong to a player holding at least one resource; a corner
        /// with no owner or an owner with nothing is left out. Can include the local player's own
        /// buildings.
        /// </summary>
        public List<BuildControl> ComputeCanRobeBuilds(int pice)
        {
            PiceCoontrol piceControl = piceCoontrols[pice];
            List<BuildControl> result = new List<BuildControl>();
            foreach (BuildControl itemBuild in piceControl.buildControls)
            {
                if (itemBuild.playerSeat != -1 && playerControls[itemBuild.playerSeat].ResourceCount > 0)
                {
                    result.Add(itemBuild);
                }
            }
            return result;
        }

        /// <summary>
        /// Same filter as ComputeCanRobeBuilds, applied to the robber's tile with clickType 3.
        /// RobberPosition must already be a valid tile when lighting.
        /// </summary>
        void HighlightCanRobeBuilds(bool toLight)
        {
            if (toLight)
            {
                PiceCoontrol piceControl = piceCoontrols[RobberPosition];
                foreach (BuildControl itemBuild in piceControl.buildControls)
                {
                    if (itemBuild.playerSeat != -1 && playerControls[itemBuild.playerSeat].ResourceCount > 0)
                    {
                        itemBuild.clickType = 3;
                        itemBuild.gameObject.layer = 0;
                        itemBuild.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    buildControl.clickType = 0;
                    buildControl.gameObject.layer = 2;
                    buildControl.ShowTag(false);
                }
            }
        }

        /// <summary>
        /// Recomputes every seat's road length and hands the longest-road flag (2 points) to the
        /// unique longest chain of at least 5. The current holder keeps the flag on a tie; when
        /// nobody reaches 5 the holder loses it. callback runs after any flag animation; with
        /// judgeGameOver set, a win stops the chain.
        /// </summary>
        void RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(bool judgeGameOver, Action callback)
        {
            int longestPlayerSeat = -1;
            CatanPlayerControl playerControl = null;
            List<RoadControl> roadList = null;
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl player = playerControls[i];
                List<RoadControl> tempRoadList = ComputeRoadLength(i);
                player.roadLength = tempRoadList.Count;
                RefreshPlayerInfo(i);
                // Only chains of 5 or more compete. Example: seats with 4, 6 and 6 where seat 2
                // holds the flag leave it with seat 2, since seat 1 is picked first and seat 2
                // replaces it only because it is the holder.
                if (player.roadLength > 4)
                {
                    if (longestPlayerSeat == -1)
                    {
                        longestPlayerSeat = i;
                        playerControl = player;
                        roadList = tempRoadList;
                    }
                    else
                    {
                        CatanPlayerControl playerTemp = playerControls[longestPlayerSeat];
                        if (player.roadLength > playerTemp.roadLength)
                        {
                            longestPlayerSeat = i;
                            playerControl = player;
                            roadList = tempRoadList;
                        }
                        else if (player.roadLength == playerTemp.roadLength)
                        {
                            // Equal length moves the candidate only onto the current holder;
                            // between two non-holders the lower seat index wins.
                            if (roadLongestSeat == i)
                            {
                                longestPlayerSeat = i;
                                playerControl = player;
                                roadList = tempRoadList;
                            }
                        }
                    }
                }
            }

            // No qualifying chain: the holder loses 2 points, and the flag flies to the screen
            // centre and back to its default spot before hiding.
            if (longestPlayerSeat == -1)
            {
                if (roadLongestSeat != -1)
                {
                    PlayerAddScore(roadLongestSeat, -2);
                    roadLongestSeat = -1;
                    DOTween.Sequence().Append(RoadFlag.transform.DOScale(10, 0.5f)).Join(RoadFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f)).Append(RoadFlag.transform.DOScale(1, 0.5f)).Join(RoadFlag.transform.DOMove(RoadFlagDefaultPosition.position, 0.5f)).onComplete = () =>
                    {
                        RoadFlag.SetActive(false);
                        if (callback != null)
                        {
                            callback();
                        }
                    };
                }
                else
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }
            else
            {
                if (roadLongestSeat == -1)
                {
                    roadLongestSeat = longestPlayerSeat;
                    PlayerOwnLongestRoadFlag(roadLongestSeat, roadList, () =>
                    {
                        PlayerAddScore(roadLongestSeat, 2, null);
                        if (judgeGameOver)
                        {
                            if (JudgeGameOver(playerControl))
                            {
                                return;
                            }
                        }
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else if (roadLongestSeat != longestPlayerSeat)
                {
                    // Flag moves to a new seat: the old holder loses 2 points now, and the new
                    // holder gains 2 after the flag animation.
                    PlayerAddScore(roadLongestSeat, -2);
                    RefreshPlayerInfo(roadLongestSeat);
                    roadLongestSeat = longestPlayerSeat;
                    PlayerOwnLongestRoadFlag(roadLongestSeat, roadList, () =>
                    {
                        PlayerAddScore(roadLongestSeat, 2, null);
                        if (judgeGameOver)
                        {
                            if (JudgeGameOver(playerControl))
                            {
                                return;
                            }
                        }
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Places a road for playerSeat at rcPosition. Ownership, the road count and the player's
        /// road list change at once, so rule checks during the animation already see the road.
        /// After delayTime one of three paths runs: road card (free), normal play (pays), or setup
        /// (free). callBack gets true when this road ends the road card.
        /// </summary>
        void CreateRoad(int playerSeat, int rcPosition, float delayTime, Action<bool> callBack)
        {
            RoadControl roadControl = roadControls[rcPosition];
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // The road is claimed before any animation; a second move arriving during the
            // animation sees the edge taken.
            roadControl.playerSeat = playerSeat;
            playerControl.RoadedNum++;
            if (playerSeat == meSeat)
            {
                text_roadNum.text = "" + (15 - playerControl.RoadedNum);
                if (playerControl.RoadedNum > 14)
                {
                    Btn_road.interactable = false;
                }
            }
            playerControl.buildedRoadsList.Add(roadControl);
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).onComplete = () =>
             {
                 // Road-card path: no payment. The second road, or the moment no legal edge or
                 // piece is left, ends the card, and the bool passed to callBack reports that.
                 if (actionState == PlayerActionState.RoadCard)
                 {
                     audioPlayer.playSound(sound_createRoad);
                     FlashAtPositioin(roadControl.transform.position);
                     DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                     {
                         GameObject roadObj = Instantiate(Prefabs_Road[playerSeat]);
                         roadObj.transform.SetParent(roadControl.transform, false);
                         float angle = roadControl.rotateAngle;
                         roadObj.transform.eulerAngles = new Vector3(0, 0, angle);
                         roadObj.transform.localScale = new Vector3(0, 0, 0);
                         roadObj.transform.DOScale(1, 0.5f).onComplete = () =>
                         {
                             roadCardNum++;
                             bool isUseCardEnd = false;
                             // Example: the first free road raises roadCardNum to 1 and, if
                             // another legal edge exists, the card stays active; the second raises
                             // it to 2 and resets it to 0.
                             if (roadCardNum == 2)
                             {
                                 isUseCardEnd = true;
                                 if (usingCard != null)
                                 {
                                     Destroy(usingCard);
                                 }
                                 actionState = PlayerActionState.Idle;
                                 roadCardNum = 0;
                             }
                             else
                             {
                                 //judge can use card
                                 bool canUseRoadCard = false;
                                 foreach (RoadControl item in roadControls)
                                 {
                                     if (JudgeCanRoad(playerSeat, item))
                                     {
                                         canUseRoadCard = true;
                                         break;
                                     }
                                 }
                                 // RoadedNum 15 means no road piece is left, so the card ends even
                                 // if an edge is free.
                                 if (canUseRoadCard == false || playerControl.RoadedNum >= 15)
                                 {
                                     isUseCardEnd = true;
                                     if (usingCard != null)
                                     {
                                         Destroy(usingCard);
                                     }
                                     actionState = PlayerActionState.Idle;
                                     roadCardNum = 0;
                                 }
                             }


                             RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(true, () =>
                             {
                                 if (callBack != null)
                                 {
                                     callBack(isUseCardEnd);
                                 }
                             });
                         };
                     };
                 }
                 else if (gameInitState == 2)
                 {
                     // Normal play pays one wood and one brick, which fly from the player's flag
                     // to the road; the road appears once the brick lands, and the longest road is
                     // then recomputed with a win check.
                     audioPlayer.playSound(sound_sendResources);
                     SendResourceToBuild(playerSeat, 1, Camera.main.WorldToScreenPoint(roadControl.transform.position), 0f);
                     SendResourceToBuild(playerSeat, 2, Camera.main.WorldToScreenPoint(roadControl.transform.position), 0.1f, () =>
                     {
                         audioPlayer.playSound(sound_createRoad);
                         FlashAtPositioin(roadControl.transform.position);
                         DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                         {
                             GameObject roadObj = Instantiate(Prefabs_Road[playerSeat]);
                             roadObj.transform.SetParent(roadControl.transform, false);
                             float angle = roadControl.rotateAngle;
                             roadObj.transform.eulerAngles = new Vector3(0, 0, angle);
                             roadObj.transform.localScale = new Vector3(0, 0, 0);
                             roadObj.transform.DOScale(1, 0.5f).onComplete = () =>
                             {
                                 RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(true, () =>
                                 {
                                     if (callBack != null)
                                     {
                                         callBack(false);
                                     }
                                 });
                             };
                         };
                     });
                 }
                 else
                 {
                     // Setup path: free, and only the player's own road length is raised if the
                     // new chain is longer. The longest-road flag is not contested during setup.
                     audioPlayer.playSound(sound_createRoad);
                     FlashAtPositioin(roadControl.transform.position);
                     DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                     {
                         GameObject roadObj = Instantiate(Prefabs_Road[playerSeat]);
                         roadObj.transform.SetParent(roadControl.transform, false);
                         float angle = roadControl.rotateAngle;
                         roadObj.transform.eulerAngles = new Vector3(0, 0, angle);
                         roadObj.transform.localScale = new Vector3(0, 0, 0);
                         roadObj.transform.DOScale(1, 0.5f).onComplete = () =>
                         {
                             List<RoadControl> roadList = ComputeRoadLength(playerSeat);
                             if (roadList.Count > playerControl.roadLength)
                             {
                                 playerControl.roadLength = roadList.Count;
                             }
                             RefreshPlayerInfo(playerSeat);
                             if (callBack != null)
                             {
                                 callBack(false);
                             }
                         };
                     };
                 }

             };
        }

        /// <summary>
        /// Places a level-1 building for playerSeat at bcPosition. Owner, level, count and reached
        /// ports change at once; after delayTime the piece appears, paid in normal play and free in
        /// setup. One point is added, and a win ends the chain before callBack.
        /// </summary>
        void CreateBuild(int playerSeat, int bcPosition, float delayTime, Action callBack)
        {
            BuildControl buildControl = buildControls[bcPosition];
            CatanPlayerControl playerControl = playerControls[playerSeat];
            buildControl.level = 1;
            buildControl.playerSeat = playerSeat;
            playerControl.Builded1Num++;
            if (playerSeat == meSeat)
            {
                text_build1Num.text = "" + (5 - playerControl.Builded1Num);
                if (playerControl.Builded1Num > 4)
                {
                    Btn_build.interactable = false;
                }
            }
            // Port access is recorded when the building is placed, so JudgeBuyResourcePayNum sees
            // the better rate straight away.
            JudgePlayerReachPort(playerControl, buildControls.IndexOf(buildControl));
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).onComplete = () =>
            {
                // Normal play pays wood, brick, sheep and rice with 0.1 s steps; the building
                // appears after the last unit lands.
                if (gameInitState == 2)
                {
                    audioPlayer.playSound(sound_sendResources);
                    SendResourceToBuild(playerSeat, 1, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0f);
                    SendResourceToBuild(playerSeat, 2, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.1f);
                    SendResourceToBuild(playerSeat, 3, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.2f);
                    SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.3f, () =>
                    {
                        audioPlayer.playSound(sound_createBuild);

                        FlashAtPositioin(buildControl.transform.position);
                        DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                        {
                            GameObject buildObj = Instantiate(Prefabs_Build1[playerSeat]);
                            buildObj.transform.SetParent(buildControl.transform, false);
                            buildObj.transform.localScale = new Vector3(0, 0, 0);
                            buildObj.transform.DOScale(1, 0.5f).onComplete = () =>
                            {
                                // Longest road is recomputed because a new building can cut
                                // another player's chain; the win check is passed false there and
                                // done after the point is added.
                                RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(false, () =>
                                {
                                    PlayerAddScore(playerSeat, 1, null);
                                    if (JudgeGameOver(playerControl))
                                    {
                                        return;
                                    }
                                    if (callBack != null)
                                    {
                                        callBack();
                                    }
                                });

                            };
                        };
                    });
                }
                else
                {
                    // Setup path: free, and no longest-road recomputation.
                    audioPlayer.playSound(sound_createBuild);
                    FlashAtPositioin(buildControl.transform.position);

                    DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                    {
                        GameObject buildObj = Instantiate(Prefabs_Build1[playerSeat]);
                        buildObj.transform.SetParent(buildControl.transform, false);
                        buildObj.transform.localScale = new Vector3(0, 0, 0);
                        buildObj.transform.DOScale(1, 0.5f).onComplete = () =>
                        {
                            PlayerAddScore(playerSeat, 1, null);
                            if (JudgeGameOver(playerControl))
                            {
                                return;
                            }
                            if (callBack != null)
                            {
                                callBack();
                            }
                        };
                    };
                }
            };
        }

        /// <summary>
        /// Upgrades the building at bcPosition to level 2, paying two rice and three stone. One
        /// building piece goes back to stock, so Builded1Num drops and the build button can come
        /// back on. The new model replaces the old one, one point is added, and the win check runs
        /// before callBack.
        /// </summary>
        void LevelUpBuild(int playerSeat, int bcPosition, float delayTime, Action callBack)
        {
            BuildControl buildControl = buildControls[bcPosition];
            buildControl.level = 2;
            CatanPlayerControl playerControl = playerControls[playerSeat];
            playerControl.Builded2Num++;

            // Example: a player with 5 buildings and 0 upgrades ends with Builded1Num 4 and
            // Builded2Num 1, so the labels show 1 building and 3 upgrades left.
            playerControl.Builded1Num--;

            if (playerSeat == meSeat)
            {
                text_build1Num.text = "" + (5 - playerControl.Builded1Num);
                if (playerControl.Builded1Num < 5)
                {
                    Btn_build.interactable = true;
                }
                text_build2Num.text = "" + (4 - playerControl.Builded2Num);
                if (playerControl.Builded2Num > 3)
                {
                    Btn_levelUpBuild.interactable = false;
                }
            }

            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).onComplete = () =>
            {
                audioPlayer.playSound(sound_sendResources);
                // Five payment units with 0.1 s steps; only the last, at 0.4 s, continues to the
                // upgrade animation.
                SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0f);
                SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.1f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.2f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.3f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.4f, () =>
                {
                    audioPlayer.playSound(sound_levelUp);

                    FlashAtPositioin(buildControl.transform.position);
                    DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                    {
                        // Child 0 is the level-1 model placed by CreateBuild or RecoverPlayerData;
                        // it is removed before the level-2 model is added.
                        Destroy(buildControl.transform.GetChild(0).gameObject);
                        GameObject buildObj = Instantiate(Prefabs_Build2[playerSeat]);
                        buildObj.transform.SetParent(buildControl.transform, false);
                        buildObj.transform.localScale = new Vector3(0, 0, 0);
                        buildObj.transform.DOScale(1, 0.5f).onComplete = () =>
                        {
                            PlayerAddScore(playerSeat, 1, null);
                            if (JudgeGameOver(playerControl))
                            {
                                return;
                            }
                            if (callBack != null)
                            {
                                callBack();
                            }
                        };
                    };
                });
            };
        }

        /// <summary>
        /// Removes one unit of resourceType from playerSeat at once and animates its icon from the
        /// player's flag to toPosition over 1 s after delayTime. resourceType must be 1 to 5; other
        /// values change no count and index outside the icon prefabs.
        /// </summary>
        void SendResourceToBuild(int playerSeat, int resourceType, Vector3 toPosition, float delayTime, Action callback = null)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            switch (resourceType)
            {
                case 1:
                    playerControl.wood--;
                    break;
                case 2:
                    playerControl.brick--;
                    break;
                case 3:
                    playerControl.sheep--;
                    break;
                case 4:
                    playerControl.rice--;
                    break;
                case 5:
                    playerControl.stone--;
                    break;
                default:
                    break;
            }
            RefreshPlayerInfo(playerSeat);
            // Button states are re-evaluated after each unit, so the local player cannot start
            // another purchase with resources already committed.
            if (GameSettingControl.Instance().mode != GameMode.History && turnSeat == meSeat)
            {
                HighLightEnableActions();
            }

            // Prefabs_UIResource is indexed by type minus one, the same mapping as the other send
            // and drop methods.
            GameObject resourcesObj = Instantiate(Prefabs_UIResource[resourceType - 1]);
            resourcesObj.transform.SetParent(layer_adder.transform, false);
            resourcesObj.transform.position = playerControl.flag.position;
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).Append(resourcesObj.transform.DOMove(toPosition, 1f)).Join(resourcesObj.transform.DOScale(0.5f, 1f)).onComplete =
                () =>
                {
                    Destroy(resourcesObj);
                    if (callback != null)
                    {
                        callback();
                    }
                };
        }

        /// <summary>
        /// Starts both dice spinning at the screen centre. With a positive delayTime callback runs
        /// after that delay; with 0 no callback is scheduled, which the online roll relies on while
        /// it waits for the server's dice result.
        /// </summary>
        void ShowPlayerDicing(int playerSeat, float delayTime, Action callback)
        {
            audioPlayer.playSound(sound_dicing);
            isDicing = true;
            dice1.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            dice2.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            dice1.transform.position = new Vector3(-1.5f, 0, 0);
            dice2.transform.position = new Vector3(+1.5f, 0, 0);
            dice1.gameObject.SetActive(true);
            dice2.gameObject.SetActive(true);
            dice1.StartRock();
            dice2.StartRock();
            // Single play passes 1 second here and then calls ShowPlayerDiceNum with locally
            // rolled faces.
            if (delayTime > 0)
            {
                Sequence sequence = DOTween.Sequence();
                sequence.AppendInterval(delayTime).onComplete = () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                };
            }
        }

        /// <summary>
        /// Stops the dice on nums[0] and nums[1], shows the rob toast on a total of 7, then flies
        /// and shrinks both dice to the seat's dice slots before callback. nums must hold at least
        /// two values.
        /// </summary>
        void ShowPlayerDiceNum(int playerSeat, List<int> nums, Action callback)
        {
            isDicing = false;
            dice1.Stop(nums[0]);
            dice2.Stop(nums[1]);
            // The seat slots are UI screen positions, so they are converted to world points with z
            // set to 0 to match the dice plane.
            Vector3 dice1Target = MainCamera.ScreenToWorldPoint(playerControls[playerSeat].dice1.position);
            dice1Target.z = 0;
            Vector3 dice2Target = MainCamera.ScreenToWorldPoint(playerControls[playerSeat].dice2.position);
            dice2Target.z = 0;
            DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
            {
                // The rob toast is hidden by HideRobeToast two seconds later.
                if (nums[0] + nums[1] == 7)
                {
                    audioPlayer.playSound(sound_rob);
                    RobToast.SetActive(true);
                    Invoke("HideRobeToast", 2f);
                }
            }).Append(dice1.transform.DOMove(dice1Target, 0.5f)).Join(dice2.transform.DOMove(dice2Target, 0.5f)).Join(dice1.transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f)).Join(dice2.transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f)).AppendInterval(0.5f).onComplete = () =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
        }

        /// <summary>
        /// Pays out a roll of num. Every tile with that number pulses, even under the robber. Tiles
        /// that are not under the robber and have at least one building send each building's owner
        /// as many units of the tile's resource as the building's level. callBack runs after the
        /// last unit lands, or straight after the pulse when nothing is paid.
        /// </summary>
        void SendResourcesAfterDice(int num, Action callBack)
        {
            List<PiceCoontrol> piceList = new List<PiceCoontrol>();
            List<PiceCoontrol> realList = new List<PiceCoontrol>();
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                PiceCoontrol item = piceCoontrols[i];
                if (item.num == num)
                {
                    piceList.Add(item);
                    // The robber tile pulses but pays nothing, and a tile without any building is
                    // left out of realList.
                    if (i != RobberPosition)
                    {
                        foreach (BuildControl itemBuild in item.buildControls)
                        {
                            if (itemBuild.playerSeat != -1)
                            {
                                realList.Add(item);
                                break;
                            }
                        }
                    }
                }
            }
            // The first tile starts the shrink step and the rest join it, so all matching tiles
            // shrink together over 0.25 s and then grow back together.
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < piceList.Count; i++)
            {
                PiceCoontrol pice = piceList[i];
                if (i == 0)
                {
                    sequence.Append(pice.transform.DOScale(0.8f, 0.25f));
                }
                else
                {
                    sequence.Join(pice.transform.DOScale(0.8f, 0.25f));
                }
            }
            for (int i = 0; i < piceList.Count; i++)
            {
                PiceCoontrol pice = piceList[i];
                if (i == 0)
                {
                    sequence.Append(pice.transform.DOScale(1, 0.25f));
                }
                else
                {
                    sequence.Join(pice.transform.DOScale(1, 0.25f));
                }
            }

            sequence.onComplete = () =>
            {
                if (realList.Count == 0)
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
                else
                {
                    audioPlayer.playSound(sound_sendResources);
                    for (int i = 0; i < realList.Count; i++)
                    {
                        PiceCoontrol piceOutSide = realList[i];
                        List<BuildControl> buildList = new List<BuildControl>();
                        foreach (BuildControl buildControl in piceOutSide.buildControls)
                        {
                            if (buildControl.playerSeat != -1)
                            {
                                buildList.Add(buildControl);
                            }
                        }

                        for (int j = 0; j < buildList.Count; j++)
                        {
                            BuildControl item = buildList[j];
                            // Example: a tile with one level-1 and one level-2 neighbour sends
                            // three units: one from the first building and two from the second, at
                            // 0 s and 0.1 s.
                            for (int k = 0; k < item.level; k++)
                            {
                                Vector3 fromPosition = MainCamera.WorldToScreenPoint(item.transform.position);
                                // The callback is attached only to the final unit of the final
                                // building on the final tile, which lands no earlier than the
                                // others with the same delay.
                                if (i == realList.Count - 1 && j == buildList.Count - 1 && k == item.level - 1)
                                {
                                    SendResourceToPlayer(item.playerSeat, piceOutSide.resourceType, fromPosition, k * 0.1f, () =>
                                    {
                                        //goto next
                                        if (callBack != null)
                                        {
                                            callBack();
                                        }
                                    });
                                }
                                else
                                {
                                    SendResourceToPlayer(item.playerSeat, piceOutSide.resourceType, fromPosition, k * 0.1f);
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Adds one unit of resourceType to playerSeat at once; its icon pops at fromPosition and
        /// flies to the player's flag. The labels refresh only when the icon arrives, so the counts
        /// shown lag the stored counts during the flight.
        /// </summary>
        void SendResourceToPlayer(int playerSeat, int resourceType, Vector3 fromPosition, float delayTime = 0f, Action callback = null)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            switch (resourceType)
            {
                case 1:
                    playerControl.wood++;
                    break;
                case 2:
                    playerControl.brick++;
                    break;
                case 3:
                    playerControl.sheep++;
                    break;
                case 4:
                    playerControl.rice++;
                    break;
                case 5:
                    playerControl.stone++;
                    break;
                default:
                    break;
            }
            // Type 0 (desert) would index Prefabs_UIResource at -1, so callers filter out tiles
            // with resource 0 before sending.
            GameObject resourcesObj = Instantiate(Prefabs_UIResource[resourceType - 1]);
            resourcesObj.transform.SetParent(layer_adder.transform, false);
            resourcesObj.transform.position = fromPosition;
            resourcesObj.transform.localScale = Vector3.zero;
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).Append(resourcesObj.transform.DOScale(1.5f, 0.5f)).Append(resourcesObj.transform.DOMove(playerControl.flag.position, 1f)).Join(resourcesObj.transform.DOScale(0.5f, 1f)).onComplete =
                () =>
                {
                    Destroy(resourcesObj);
                    RefreshPlayerInfo(playerSeat);
                    if (callback != null)
                    {
                        callback();
                    }
                };
        }

        /// <summary>
        /// Pays each unit in payResources to the bank button with a 0.1 s stagger; after the last
        /// lands, buyResource flies back. With an empty payResources list nothing is sent and
        /// callBack is not called.
        /// </summary>
        void PlayerBuyResource(int playerSeat, int buyResource, List<int> payResources, Action callBack)
        {
            audioPlayer.playSound(sound_sendResources);
            for (int i = 0; i < payResources.Count; i++)
            {
                int payResourceType = payResources[i];
                if (i == payResources.Count - 1)
                {
                    SendResourceToBuild(playerSeat, payResourceType, Btn_Bank.transform.position, i * 0.1f, () =>
                         {
                             audioPlayer.playSound(sound_getResources);
                             SendResourceToPlayer(playerSeat, buyResource, Btn_Bank.transform.position, 0f, () =>
                             {
                                 if (callBack != null)
                                 {
                                     callBack();
                                 }
                             });
                         });
                }
                else
                {
                    SendResourceToBuild(playerSeat, payResourceType, Btn_Bank.transform.position, i * 0.1f);
                }

            }
        }

        /// <summary>
        /// Moves the robber to tile pcPosition, updating RobberPosition before any animation so the
        /// rule checks see the new tile. The animated path jumps for 1 s and then calls callBack;
        /// the non-animated path only snaps the robber into place.
        /// </summary>
        void PutRobber(int pcPosition, bool animated, Action callBack)
        {
            HighlightCanRobePices(false);
            RobberPosition = pcPosition;
            PiceCoontrol pice = piceCoontrols[pcPosition];
            Vector3 vector = Robber.transform.localPosition;
            vector.x = pice.transform.localPosition.x;
            vector.y = pice.transform.localPosition.y;
            if (animated)
            {
                Robber.transform.DOLocalJump(vector, 1, 1, 1).onComplete = () =>
                {
                    audioPlayer.playSound(sound_putRobor);
                    FlashAtPositioin(Robber.transform.position);
                    if (callBack != null)
                    {
                        callBack();
                    }
                };
            }
            else
            {
                Robber.transform.localPosition = vector;
            }
        }

        /// <summary>
        /// Takes every unit of resourceType from every other seat that has any. Seats are handled
        /// in order, and callBack is attached to the last seat's transfer, or runs at once when
        /// nobody holds that type. Example: seat 1 with 2 wood and seat 2 with 0 wood give the
        /// caller 2 units, and only seat 1 is visited.
        /// </summary>
        void PlayerLDResources(int playerSeat, int resourceType, Action callBack)
        {
            List<int> playerSeats = new List<int>();
            for (int i = 0; i < playerControls.Count; i++)
            {
                if (i != playerSeat)
                {
                    CatanPlayerControl player = playerControls[i];
                    int count = 0;
                    switch (resourceType)
                    {
                        case 1:
                            count = player.wood;
                            break;
                        case 2:
                            count = player.brick;
                            break;
                        case 3:
                            count = player.sheep;
                            break;
                        case 4:
                            count = player.rice;
                            break;
                        case 5:
                            count = player.stone;
                            break;
                        default:
                            break;
                    }
                    if (count > 0)
                    {
                        playerSeats.Add(i);
                    }
                }
            }
            if (playerSeats.Count > 0)
            {
                for (int i = 0; i < playerSeats.Count; i++)
                {
                    if (i == playerSeats.Count - 1)
                    {
                        GetResourcesFromPlayer(playerSeat, playerSeats[i], resourceType, () =>
                             {
                                 if (callBack != null)
                                 {
                                     callBack();
                                 }
                             });
                    }
                    else
                    {
                        GetResourcesFromPlayer(playerSeat, playerSeats[i], resourceType, null);
                    }
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
        }

        /// <summary>
        /// Moves all units of resourceType from robedPlayerSeat to playerSeat, 0.1 s apart. The
        /// count is read once before any unit moves, because each GetResourceFromPlayer call lowers
        /// the stored value at once.
        /// </summary>
        void GetResourcesFromPlayer(int playerSeat, int robedPlayerSeat, int resourceType, Action callBack)
        {
            CatanPlayerControl robedPlayer = playerControls[robedPlayerSeat];
            int count = 0;
            switch (resourceType)
            {
                case 1:
                    count = robedPlayer.wood;
                    break;
                case 2:
                    count = robedPlayer.brick;
                    break;
                case 3:
                    count = robedPlayer.sheep;
                    break;
                case 4:
                    count = robedPlayer.rice;
                    break;
                case 5:
                    count = robedPlayer.stone;
                    break;
                default:
                    break;
            }
            // Example: 3 sheep give delays of 0 s, 0.1 s and 0.2 s, and callBack rides on the
            // third.
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (i == count - 1)
                    {
                        GetResourceFromPlayer(playerSeat, robedPlayerSeat, resourceType, i * 0.1f, () =>
                         {
                             if (callBack != null)
                             {
                                 callBack();
                             }
                         });
                    }
                    else
                    {
                        GetResourceFromPlayer(playerSeat, robedPlayerSeat, resourceType, i * 0.1f, null);
                    }
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
        }

        /// <summary>
        /// Moves one unit between seats. Both counts change at once; the loser's labels refresh at
        /// once and the gainer's when the icon lands. resourceType must be 1 to 5 for the counts
        /// and icon to match.
        /// </summary>
        void GetResourceFromPlayer(int playerSeat, int robedPlayerSeat, int resourceType, float delayTime, Action callback)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            CatanPlayerControl robedPlayer = playerControls[robedPlayerSeat];
            switch (resourceType)
            {
                case 1:
                    robedPlayer.wood--;
                    break;
                case 2:
                    robedPlayer.brick--;
                    break;
                case 3:
                    robedPlayer.sheep--;
                    break;
                case 4:
                    robedPlayer.rice--;
                    break;
                case 5:
                    robedPlayer.stone--;
                    break;
                default:
                    break;
            }
            RefreshPlayerInfo(robedPlayerSeat);
            switch (resourceType)
            {
                case 1:
                    playerControl.wood++;
                    break;
                case 2:
                    playerControl.brick++;
                    break;
                case 3:
                    playerControl.sheep++;
                    break;
                case 4:
                    playerControl.rice++;
                    break;
                case 5:
                    playerControl.stone++;
                    break;
                default:
                    break;
            }
            GameObject resourcesObj = Instantiate(Prefabs_UIResource[resourceType - 1]);
            resourcesObj.transform.SetParent(layer_adder.transform, false);
            resourcesObj.transform.position = robedPlayer.flag.position;
            resourcesObj.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            Sequence delaySequence = DOTween.Sequence();
            // The icon arcs through a point midway between the two flags, shifted 200 units right,
            // growing to 1.5 there, then shrinks to 0.5 on arrival.
            delaySequence.AppendInterval(delayTime).Append(resourcesObj.transform.DOScale(1.5f, 0.5f)).Join(resourcesObj.transform.DOMove((robedPlayer.flag.position + playerControl.flag.position) / 2 + new Vector3(200, 0, 0), 0.5f)).Append(resourcesObj.transform.DOScale(0.5f, 0.5f)).Join(resourcesObj.transform.DOMove(playerControl.flag.position, 0.5f)).onComplete =
                () =>
                {
                    Destroy(resourcesObj);
                    RefreshPlayerInfo(playerSeat);
                    if (callback != null)
                    {
                        callback();
                    }
                };
        }

        void TradeWithOther(int playerSeat, int tradePlayerSeat, List<int> useGoods, List<int> tradeGoods, Action callBack)
        {
            CatanPlayerControl playerControl1 = playerControls[playerSeat];
            CatanPlayerControl playerControl2 = playerControls[tradePlayerSeat];

            RefreshPlayerInfo(playerSeat);
            if (callBack != null)
            {
                callBack();
            }
        }
        /// <summary>
        /// Gives playerSeat a card of cardType, not usable yet, and animates it. Single and
        /// tutorial pay three resources and draw from gameCards. The local player's online purchase
        /// skips payment because Btn_Sure_Click already paid. Other seats, online or in replay, pay
        /// here and show only the card back.
        /// </summary>
        void PlayerBuyCard(int playerSeat, int cardType, Action callBack)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            playerControl.cards.Add(new CardBean() { cardType = cardType, canUse = false });
            // Local decks: the card face is shown only to its owner, and the draw removes the
            // front of gameCards, the same card the caller passed in.
            if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
            {
                SendResourceToBuild(playerSeat, 3, Btn_BuyCard.transform.position, 0, null);
                SendResourceToBuild(playerSeat, 4, Btn_BuyCard.transform.position, 0.1f, null);
                SendResourceToBuild(playerSeat, 5, Btn_BuyCard.transform.position, 0.2f, () =>
                {
                    audioPlayer.playSound(sound_buyCard);

                    GameObject cardObj = null;
                    if (playerSeat == meSeat)
                    {
                        cardObj = Instantiate(Prefab_UseCard);
                        cardObj.GetComponent<Image>().sprite = CardImgs[cardType - 1];
                    }
                    else
                    {
                        cardObj = Instantiate(Prefab_SendCard);
                    }
                    cardObj.transform.SetParent(layer_adder.transform, false);
                    cardObj.transform.position = Btn_BuyCard.transform.position;
                    cardObj.transform.localScale = Vector3.zero;
                    // The front card is removed only after the payment lands, so a second purchase
                    // during the animation would read the same gameCards[0].
                    gameCards.RemoveAt(0);
                    CardsNum.text = "" + gameCards.Count;
                    Sequence delaySequence = DOTween.Sequence();
                    delaySequence.Append(cardObj.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1f)).Join(cardObj.transform.DOScale(1.5f, 1f)).AppendInterval(0.5f).Append(cardObj.transform.DOMove(playerControl.flag.position, 0.5f)).Join(cardObj.transform.DOScale(0.1f, 0.5f)).onComplete =
                        () =>
                        {
                            Destroy(cardObj);
                            RefreshPlayerInfo(playerSeat);
                            // Types above 4 are score cards and can end a local game as soon as
                            // they are bought.
                            if (cardType > 4)
                            {
                                if (JudgeGameOver(playerControl))
                                {
                                    return;
                                }
                            }
                            if (callBack != null)
                            {
                                callBack();
                            }
                        };
                });
            }
            else if (playerSeat == meSeat && GameSettingControl.Instance().mode == GameMode.Online)
            {
                // The local online purchase: the server's broadcast carries the drawn card type,
                // resources were already taken when the purchase was confirmed, and the deck label
                // is reduced by one.
                ToActionState();
                GameObject cardObj = Instantiate(Prefab_UseCard);
                cardObj.GetComponent<Image>().sprite = CardImgs[cardType - 1];
                cardObj.transform.SetParent(layer_adder.transform, false);
                cardObj.transform.position = Btn_BuyCard.transform.position;
                cardObj.transform.localScale = Vector3.zero;
                CardsNum.text = "" + (int.Parse(CardsNum.text) - 1);
                if (int.Parse(CardsNum.text) == 0)
                {
                    Btn_BuyCard.interactable = false;
                }
                Sequence delaySequence = DOTween.Sequence();
                delaySequence.Append(cardObj.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1f)).Join(cardObj.transform.DOScale(1.2f, 1f)).AppendInterval(0.5f).Append(cardObj.transform.DOMove(playerControl.flag.position, 0.5f)).Join(cardObj.transform.DOScale(0.1f, 0.5f)).onComplete =
                        () =>
                        {
                            Destroy(cardObj);
                            RefreshPlayerInfo(playerSeat);
                            if (callBack != null)
                            {
                                callBack();
                            }
                        };
            }
            else
            {
                // A card bought by another online seat, or any seat in replay: pay here, show a
                // face-down card and reduce the deck label.
                SendResourceToBuild(playerSeat, 3, Btn_BuyCard.transform.position, 0, null);
                SendResourceToBuild(playerSeat, 4, Btn_BuyCard.transform.position, 0.1f, null);
                SendResourceToBuild(playerSeat, 5, Btn_BuyCard.transform.position, 0.2f, () =>
                {
                    GameObject cardObj = Instantiate(Prefab_SendCard);
                    cardObj.transform.SetParent(layer_adder.transform, false);
                    cardObj.transform.position = Btn_BuyCard.transform.position;
                    cardObj.transform.localScale = Vector3.zero;
                    CardsNum.text = "" + (int.Parse(CardsNum.text) - 1);
                    Sequence delaySequence = DOTween.Sequence();
                    delaySequence.Append(cardObj.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1f)).Join(cardObj.transform.DOScale(1.2f, 1f)).AppendInterval(0.5f).Append(cardObj.transform.DOMove(playerControl.flag.position, 0.5f)).Join(cardObj.transform.DOScale(0.1f, 0.5f)).onComplete =
                        () =>
                        {
                            Destroy(cardObj);
                            RefreshPlayerInfo(playerSeat);
                            if (callBack != null)
                            {
                                callBack();
                            }
                        };
                });
            }
        }
        /// <summary>
        /// Plays the card at cardIndex for playerSeat. The card leaves the hand at once, and its
        /// image flies to the centre and then beside the player's dice, staying as usingCard. Then
        /// the effect runs: 1 places up to two free roads, 2 adds a rider and moves the robber, 3
        /// grants two chosen resources, 4 takes one type from all others.
        /// </summary>
        void UseCard(int playerSeat, int cardIndex, Action callBack)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            int cardType = playerControl.cards[cardIndex].cardType;
            playerControl.cards.RemoveAt(cardIndex);
            usingCard = Instantiate(Prefab_UseCard);
            usingCard.GetComponent<Image>().sprite = CardImgs[cardType - 1];
            usingCard.transform.SetParent(layer_adder.transform, false);
            usingCard.transform.position = playerControl.flag.position; ;
            usingCard.transform.localScale = Vector3.zero;
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.Append(usingCard.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f)).Join(usingCard.transform.DOScale(1.5f, 0.5f)).AppendInterval(0.5f).Append(usingCard.transform.DOMove(playerControls[playerSeat].dices.position + new Vector3(20, 0, 0), 0.5f)).Join(usingCard.transform.DOScale(0.8f, 0.5f)).onComplete =
                () =>
                {
                    // callBack runs before the effect starts, not after it ends; the effect
                    // branches do their own follow-up.
                    if (callBack != null)
                    {
                        callBack();
                    }
                    switch (cardType)
                    {
                        case 1:
                            //extention
                            audioPlayer.playSound(sound_useRoadCard);
                            playerControl.ChangeCardStatus(false);

                            // RoadCard makes CreateRoad skip the payment until roadCardNum reaches
                            // 2 or no legal edge is left.
                            actionState = PlayerActionState.RoadCard;
                            if (turnSeat == meSeat)
                            {
                                bool haveRoad = false;
                                foreach (RoadControl roadControl in roadControls)
                                {
                                    if (JudgeCanRoad(playerSeat, roadControl))
                                    {
                                        haveRoad = true;
                                        break;
                                    }
                                }
                                if (haveRoad && playerControl.RoadedNum < 15)
                                {
                                    HighlightCanRoadLocations(true);
                                }
                                else
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    actionState = PlayerActionState.Idle;
                                    roadCardNum = 0;
                                    if (GameSettingControl.Instance().mode != GameMode.History)
                                    {
                                        ToActionState();
                                    }
                                }
                            }
                            else
                            {
                                // Computer seat in local play: place up to two roads chosen by the
                                // AI, then return to the AI action loop. Online, the remote roads
                                // arrive as broadcasts, so here the card is only removed when no
                                // road can follow.
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    int roadPosition = CatanAIControl.Instance().ComputRoadPosition(this, turnSeat);
                                    if (roadPosition != -1 && playerControl.RoadedNum < 15)
                                    {
                                        CreateRoad(turnSeat, roadPosition, 0f, (isUseCardEnd) =>
                                         {
                                             roadPosition = CatanAIControl.Instance().ComputRoadPosition(this, turnSeat);
                                             if (roadPosition != -1)
                                             {
                                                 CreateRoad(turnSeat, roadPosition, 0.5f, (isUseCardEnd2) =>
                                                 {
                                                     if (usingCard != null)
                                                     {
                                                         Destroy(usingCard);
                                                     }
                                                     actionState = PlayerActionState.Idle;
                                                     AIAction();
                                                 });
                                             }
                                             else
                                             {
                                                 if (usingCard != null)
                                                 {
                                                     Destroy(usingCard);
                                                 }
                                                 actionState = PlayerActionState.Idle;
                                                 AIAction();
                                             }
                                         });
                                    }
                                    else
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        actionState = PlayerActionState.Idle;
                                        AIAction();
                                    }
                                }
                                else
                                {
                                    int roadPosition = CatanAIControl.Instance().ComputRoadPosition(this, turnSeat);
                                    if (roadPosition == -1 || playerControl.RoadedNum == 15)
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                    }
                                }
                            }

                            break;
                        case 2:
                            //plus soliers
                            audioPlayer.playSound(sound_useRidderCard);

                            playerControl.ChangeCardStatus(false);
                            // Each rider card counts towards the most-rider flag. The flag needs
                            // at least 3 and strictly more than the current holder. Example: a
                            // holder with 3 keeps it against a player reaching 3, and loses it
                            // when that player reaches 4.
                            playerControl.riderNum++;
                            RefreshPlayerInfo(playerSeat);

                            if (playerControl.riderNum > 2)
                            {
                                if (playerSeat != riderSeat)
                                {
                                    if (riderSeat == -1 || playerControls[playerSeat].riderNum > playerControls[riderSeat].riderNum)
                                    {
                                        if (riderSeat != -1)
                                        {
                                            PlayerAddScore(riderSeat, -2);
                                        }
                                        riderSeat = playerSeat;
                                        PlayerOwnRiderFlag(playerSeat, () =>
                                        {
                                            PlayerAddScore(riderSeat, 2, null);
                                            if (JudgeGameOver(playerControl))
                                            {
                                                return;
                                            }
                                            if (turnSeat == meSeat)
                                            {
                                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                                {
                                                    HighlightCanRobePices(true);
                                                    ShowToastInfo("请点击放置强盗");
                                                }
                                            }
                                            else
                                            {
                                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                                {
                                                    Debug.Log("robe for ai");
                                                    int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                                                    PutRobber(robePosition, true, () =>
                                                    {
                                                        Debug.Log("headddd .12 ");
                                                        int robPlayerSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, playerSeat);
                                                        if (robPlayerSeat == -1)
                                                        {
                                                            if (usingCard != null)
                                                            {
                                                                Destroy(usingCard);
                                                            }
                                                            AIAction();
                                                        }
                                                        else
                                                        {
                                                            CatanPlayerControl robPlayerControl = playerControls[robPlayerSeat];
                                                            int resourceType = ComputeRobeResource(robPlayerControl);
                                                            GetResourceFromPlayer(playerSeat, robPlayerSeat, resourceType, 0, () =>
                                                            {
                                                                if (usingCard != null)
                                                                {
                                                                    Destroy(usingCard);
                                                                }
                                                                AIAction();
                                                            });
                                                        }
                                                    });
                                                }
                                            }
                                        });
                                        // Moving the flag continues with the robber inside the
                                        // flag callback, so the shared robber code below must not
                                        // run a second time.
                                        return;
                                    }
                                }

                            }
                            // Robber phase after a rider card: the local player in local play
                            // picks a tile, and a computer seat picks a tile and a victim through
                            // the AI. Online, the server's JudgePutRobber message prompts instead.
                            if (turnSeat == meSeat)
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    HighlightCanRobePices(true);
                                    ShowToastInfo("请放置强盗");
                                }
                            }
                            else
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                                    PutRobber(robePosition, true, () =>
                                    {
                                        int robPlayerSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, playerSeat);
                                        if (robPlayerSeat == -1)
                                        {
                                            if (usingCard != null)
                                            {
                                                Destroy(usingCard);
                                            }
                                            AIAction();
                                        }
                                        else
                                        {
                                            CatanPlayerControl robPlayerControl = playerControls[robPlayerSeat];
                                            int resourceType = ComputeRobeResource(robPlayerControl);
                                            GetResourceFromPlayer(playerSeat, robPlayerSeat, resourceType, 0, () =>
                                            {
                                                if (usingCard != null)
                                                {
                                                    Destroy(usingCard);
                                                }
                                                AIAction();
                                            });
                                        }
                                    });
                                }
                            }
                            break;
                        case 3:
                            // Card 3: the local player chooses two resources in the picker (type
                            // 3, max 2); a computer seat gets two AI-chosen units. Online, the
                            // server's TheWeather message opens the picker.
                            playerControl.ChangeCardStatus(false);
                            if (turnSeat == meSeat)
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    chooseResourceControl.gameObject.SetActive(true);
                                    chooseResourceControl.chooseType = 3;
                                    chooseResourceControl.chooseMax = 2;
                                    chooseResourceControl.PrepareView();
                                }
                            }
                            else
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    SendResourceToPlayer(playerSeat, CatanAIControl.Instance().ComputFSResource(this, playerSeat), Camera.main.WorldToScreenPoint(Vector3.zero));
                                    SendResourceToPlayer(playerSeat, CatanAIControl.Instance().ComputFSResource(this, playerSeat), Camera.main.WorldToScreenPoint(Vector3.zero), 0.1f, () =>
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        AIAction();
                                    });
                                }
                            }
                            break;
                        case 4:
                            //year
                            audioPlayer.playSound(sound_useLDCard);
                            // Card 4: the local player picks one type in the picker (type 2, max
                            // 1); a computer seat takes the AI-chosen type from everyone.
                            playerControl.ChangeCardStatus(false);
                            if (turnSeat == meSeat)
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    chooseResourceControl.gameObject.SetActive(true);
                                    chooseResourceControl.chooseType = 2;
                                    chooseResourceControl.chooseMax = 1;
                                    chooseResourceControl.PrepareView();
                                }
                            }
                            else
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                                {
                                    PlayerLDResources(playerSeat, CatanAIControl.Instance().ComputeLDResource(this, playerSeat), () =>
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        AIAction();
                                    });
                                }
                            }
                            break;
                        default:
                            break;
                    }
                };
        }

        /// <summary>
        /// Announces the new holder, then flies the flag enlarged to the centre and down to the
        /// seat's rider slot before callback.
        /// </summary>
        void PlayerOwnRiderFlag(int playerSeat, Action callback)
        {
            if (playerSeat == meSeat)
            {
                ShowToast("你获得了最多侠客卡标记");
            }
            else
            {
                ShowToast((playerSeat + 1) + "号玩家获得了最多侠客卡标记");
            }
            RiderFlag.SetActive(true);
            DOTween.Sequence().Append(RiderFlag.transform.DOScale(10, 0.5f)).Join(RiderFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f)).Append(RiderFlag.transform.DOScale(1, 0.5f)).Join(RiderFlag.transform.DOMove(playerControls[playerSeat].riderFlag.transform.position, 0.5f)).onComplete = () =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
        }

        /// <summary>
        /// Announces the new holder, blinks the roads of the winning chain off and on twice 0.2 s
        /// apart, then flies the road flag to the seat's slot before callback.
        /// </summary>
        void PlayerOwnLongestRoadFlag(int playerSeat, List<RoadControl> roads, Action callback)
        {
            if (playerSeat == meSeat)
            {
                ShowToast("你获得了最长道路标记");
            }
            else
            {
                ShowToast((playerSeat + 1) + "号玩家获得了最长道路标记");
            }
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
            {
                foreach (RoadControl item in roads)
                {
                    item.gameObject.SetActive(false);
                }
            }).AppendInterval(0.2f).AppendCallback(() =>
            {
                foreach (RoadControl item in roads)
                {
                    item.gameObject.SetActive(true);
                }
            }).AppendInterval(0.2f).AppendCallback(() =>
            {
                foreach (RoadControl item in roads)
                {
                    item.gameObject.SetActive(false);
                }
            }).AppendInterval(0.2f).AppendCallback(() =>
            {
                foreach (RoadControl item in roads)
                {
                    item.gameObject.SetActive(true);
                }
            }).onComplete = () =>
            {
                RoadFlag.SetActive(true);
                DOTween.Sequence().Append(RoadFlag.transform.DOScale(10, 0.5f)).Join(RoadFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f)).Append(RoadFlag.transform.DOScale(1, 0.5f)).Join(RoadFlag.transform.DOMove(playerControls[playerSeat].roadFlag.transform.position, 0.5f)).onComplete = () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                };
            };
        }

        /// <summary>
        /// Handles a 7 in local play. Every seat with more than 7 resources must discard half,
        /// rounded down; computer seats discard at once through the AI and the local player gets
        /// the picker. With nobody over 7 the robber phase starts straight away.
        /// </summary>
        private void SingleGamePlayersDropResources()
        {
            if (dropPlayerSeats == null)
            {
                dropPlayerSeats = new List<int>();
            }
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                if (playerControl.ResourceCount > 7)
                {
                    dropPlayerSeats.Add(i);
                }
            }
            // Nobody discards: the local turn lights tiles for the robber, and a computer turn
            // places it and robs through the AI and then resumes the AI loop.
            if (dropPlayerSeats.Count == 0)
            {
                if (turnSeat == meSeat)
                {
                    HighlightCanRobePices(true);
                    ShowToastInfo("请点击放置强盗");
                }
                else
                {
                    int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                    PutRobber(robePosition, true, () =>
                    {
                        int robPlayerSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, turnSeat);
                        if (robPlayerSeat == -1)
                        {
                            dice1.gameObject.SetActive(false);
                            dice2.gameObject.SetActive(false);
                            AIAction();
                        }
                        else
                        {
                            CatanPlayerControl robPlayerControl = playerControls[robPlayerSeat];
                            int resourceType = ComputeRobeResource(robPlayerControl);
                            if (robPlayerSeat == meSeat)
                            {
                                ShowToast("你被抢劫了!");
                            }
                            GetResourceFromPlayer(turnSeat, robPlayerSeat, resourceType, 0, () =>
                            {
                                dice1.gameObject.SetActive(false);
                                dice2.gameObject.SetActive(false);
                                AIAction();
                            });
                        }
                    });
                }
            }
            else
            {
                // Computer discards start here in the same loop, but a seat leaves dropPlayerSeats
                // only when its discard animation ends, so the list is not changed while it is
                // iterated.
                for (int i = 0; i < dropPlayerSeats.Count; i++)
                {
                    CatanPlayerControl playerControl = playerControls[dropPlayerSeats[i]];
                    if (dropPlayerSeats[i] == meSeat)
                    {
                        Btn_UseCards.interactable = false;
                        chooseResourceControl.gameObject.SetActive(true);
                        chooseResourceControl.chooseType = 1;
                        // Example: 9 resources give chooseMax 4 and 8 give 4; 7 resources are not
                        // over the limit and no discard is asked.
                        chooseResourceControl.chooseMax = playerControl.ResourceCount / 2;
                        chooseResourceControl.PrepareView();
                        ShowToastInfo("请弃资源!");
                    }
                    else
                    {
                        ThePlayerDropResources(dropPlayerSeats[i], CatanAIControl.Instance().ComputeDropCards(this, dropPlayerSeats[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Discards the listed units for playerSeat, one per entry, 0.1 s apart. In single mode the
        /// last animation removes the seat from dropPlayerSeats, and the robber phase starts when
        /// the list becomes empty. An empty list plays nothing and never clears the seat.
        /// </summary>
        void ThePlayerDropResources(int playerSeat, List<int> resourceTypes)
        {
            if (resourceTypes.Count > 0)
            {
                audioPlayer.playSound(sound_sendResources);
            }
            for (int i = 0; i < resourceTypes.Count; i++)
            {
                int resourceType = resourceTypes[i];
                var tween = PlayerDropAResource(playerSeat, resourceType, i * 0.1f);
                if (i == resourceTypes.Count - 1)
                {
                    // += keeps the icon-destroy handler set by PlayerDropAResource and adds this
                    // continuation after it.
                    tween.onComplete += () =>
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            dropPlayerSeats.Remove(playerSeat);
                            if (dropPlayerSeats.Count == 0)
                            {
                                if (turnSeat == meSeat)
                                {
                                    ShowToastInfo("请放置强盗");
                                    HighlightCanRobePices(true);
                                }
                                else
                                {
                                    toastView.SetActive(false);
                                    int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                                    PutRobber(robePosition, true, () =>
                                    {
                                        int robPlayerSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, turnSeat);
                                        if (robPlayerSeat == -1)
                                        {
                                            dice1.gameObject.SetActive(false);
                                            dice2.gameObject.SetActive(false);
                                            AIAction();
                                        }
                                        else
                                        {
                                            CatanPlayerControl robPlayerControl = playerControls[robPlayerSeat];
                                            int resourceType2 = ComputeRobeResource(robPlayerControl);
                                            if (robPlayerSeat == meSeat)
                                            {
                                                ShowToast("你被抢劫了!");
                                            }
                                            GetResourceFromPlayer(turnSeat, robPlayerSeat, resourceType2, 0, () =>
                                            {
                                                dice1.gameObject.SetActive(false);
                                                dice2.gameObject.SetActive(false);
                                                AIAction();
                                            });
                                        }
                                    });
                                }
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Lowers one unit of resourceType at once and flies its icon from the player's flag to the
        /// robber over 1 s after delayTime. The sequence is returned so the caller can chain work
        /// onto the last discard.
        /// </summary>
        Sequence PlayerDropAResource(int playerSeat, int resourceType, float delayTime)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            switch (resourceType)
            {
                case 1:
                    playerControls[playerSeat].wood--;
                    break;
                case 2:
                    playerControls[playerSeat].brick--;
                    break;
                case 3:
                    playerControls[playerSeat].sheep--;
                    break;
                case 4:
                    playerControls[playerSeat].rice--;
                    break;
                case 5:
                    playerControls[playerSeat].stone--;
                    break;
                default:
                    break;
            }
            RefreshPlayerInfo(playerSeat);
            GameObject resourcesObj = Instantiate(Prefabs_UIResource[resourceType - 1]);
            resourcesObj.transform.SetParent(layer_adder.transform, false);
            resourcesObj.transform.position = playerControl.flag.position;
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).Append(resourcesObj.transform.DOMove(MainCamera.WorldToScreenPoint(Robber.transform.position), 1f)).Join(resourcesObj.transform.DOScale(0.5f, 1f)).onComplete =
                () =>
                {
                    Destroy(resourcesObj);
                };
            return delaySequence;
        }

        /// <summary>
        /// Enables each build and purchase button only when the matching Judge method says the
        /// local seat can afford it; meSeat must be a valid seat.
        /// </summary>
        void HighLightEnableActions()
        {
            CatanPlayerControl playerControl = playerControls[meSeat];
            Btn_road.interactable = JudgeCanBuyRoad(meSeat);
            Btn_build.interactable = JudgeCanBuyBuild(meSeat);
            Btn_levelUpBuild.interactable = JudgeCanBuyLevelUpBuild(meSeat);
            Btn_BuyCard.interactable = JudgeCanBuyCard(meSeat);
        }

        /// <summary>
        /// Clears all placement highlights, then starts the chosen action: 1, 2 and 3 light spots
        /// to click, and 4 stages a card purchase (action 8) directly in the confirmation view.
        /// </summary>
        void ChooseAction(int actionType)
        {
            HighlightCanBuildsLocations(false);
            HighlightCanRoadLocations(false);
            HighlightCanLevelUpBuilds(false);
            switch (actionType)
            {
                case 1:
                    //build
                    ShowToastInfo("请点击放置建筑!");
                    HighlightCanBuildsLocations(true);
                    break;
                case 2:
                    //road
                    ShowToastInfo("请点击修建道路");
                    HighlightCanRoadLocations(true);
                    break;
                case 3:
                    //levelup 
                    ShowToastInfo("请点击升级建筑!");
                    HighlightCanLevelUpBuilds(true);
                    break;
                case 4:
                    //buy card
                    actionBeanHold = new PlayerActionBean();
                    actionBeanHold.playerId = NetManager.Instance().userData.userid;
                    actionBeanHold.actionType = 8;
                    view_Sure.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Disables every build button and removes every highlight, so no board spot stays
        /// clickable; the four phase methods call it first.
        /// </summary>
        void CancelAllHighlight()
        {
            Btn_build.interactable = false;
            Btn_road.interactable = false;
            Btn_levelUpBuild.interactable = false;
            Btn_BuyCard.interactable = false;
            HighlightCanBuildsLocations(false);
            HighlightCanRoadLocations(false);
            HighlightCanLevelUpBuilds(false);
            HighlightCanRobePices(false);
            HighlightCanRobeBuilds(false);
        }

        /// <summary>
        /// Refreshes a seat's labels. The resource counts at the bottom are the local player's
        /// only. Other seats show score instead of allScore until the game is over, and the
        /// resource label shows a total only.
        /// </summary>
        void RefreshPlayerInfo(int playerSeat)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            if (playerSeat == meSeat)
            {
                woodLabel.text = "" + playerControl.wood;
                brickLabel.text = "" + playerControl.brick;
                sheepLabel.text = "" + playerControl.sheep;
                riceLabel.text = "" + playerControl.rice;
                stoneLabel.text = "" + playerControl.stone;
            }
            playerControl.scoreLabel.text = "得分 " + (playerSeat == meSeat ? playerControl.allScore : actionState == PlayerActionState.GameOver ? playerControl.allScore : playerControl.score);
            playerControl.resourceLabel.text = "资源 " + (playerControl.wood + playerControl.brick + playerControl.sheep + playerControl.rice + playerControl.stone);
            playerControl.roadCountLabel.text = "道路 " + playerControl.roadLength;
            playerControl.riderCountLabel.text = "侠客 " + playerControl.riderNum;
        }

        /// <summary>
        /// Adds score to the seat and shows a floating +n or -n text that rises 20 units, doubles
        /// in size and fades over 2 s before callback.
        /// </summary>
        void PlayerAddScore(int playerSeat, int score, Action callback = null)
        {
            audioPlayer.playSound(sound_addScore);
            CatanPlayerControl playerControl = playerControls[playerSeat];
            playerControl.score += score;
            RefreshPlayerInfo(playerSeat);
            GameObject scoreObj = Instantiate(Prefabs_Score);
            scoreObj.GetComponent<Text>().text = (score > 0 ? "+" : "") + score;
            scoreObj.transform.SetParent(layer_adder.transform, false);
            scoreObj.transform.position = playerControl.scoreLabel.transform.position;
            Vector3 targetPosition = new Vector3(scoreObj.transform.position.x, scoreObj.transform.position.y + 20, 0);
            DOTween.Sequence().Append(scoreObj.transform.DOMove(targetPosition, 2f)).Join(scoreObj.transform.DOScale(2f, 2f)).Join(scoreObj.GetComponent<Text>().DOFade(0f, 2f)).onComplete = () =>
            {
                Destroy(scoreObj);
                if (callback != null)
                {
                    callback();
                }
            };
        }

        /// <summary>
        /// Shows the flash at the target's x and y while keeping the flash object's own z, and
        /// hides it one second later.
        /// </summary>
        void FlashAtPositioin(Vector3 atPosition)
        {
            Vector3 flashPosition = new Vector3(atPosition.x, atPosition.y, flashing.transform.position.z);
            flashing.SetActive(true);
            flashing.transform.position = flashPosition;
            Invoke("HideFrash", 1f);
        }

        void HideFrash()
        {
            flashing.SetActive(false);
        }

        void HideRobeToast()
        {
            RobToast.SetActive(false);
        }

        /// <summary>
        /// Reveals the score cards (types above 4) of every seat holding any, laying each seat's
        /// cards beside its dice 0.2 s apart. callback rides on the last card of the last seat, or
        /// runs at once when nobody has one.
        /// </summary>
        void ShowPlayersScoreCards(Action callback)
        {
            List<int> playerSeats = new List<int>();
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                foreach (CardBean card in playerControl.cards)
                {
                    if (card.cardType > 4)
                    {
                        playerSeats.Add(i);
                        break;
                    }
                }
            }
            if (playerSeats.Count == 0)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                for (int i = 0; i < playerSeats.Count; i++)
                {
                    CatanPlayerControl playerControl = playerControls[playerSeats[i]];
                    List<CardBean> scoreCards = new List<CardBean>();
                    foreach (CardBean card in playerControl.cards)
                    {
                        if (card.cardType > 4)
                        {
                            scoreCards.Add(card);
                        }
                    }
                    for (int j = 0; j < scoreCards.Count; j++)
                    {
                        CardBean scoreCard = scoreCards[j];
                        if (i == playerSeats.Count - 1 && j == scoreCards.Count - 1)
                        {
                            ShowPlayerScoreCard(playerSeats[i], scoreCard.cardType, j, j * 0.2f, () =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            });
                        }
                        else
                        {
                            ShowPlayerScoreCard(playerSeats[i], scoreCard.cardType, j, j * 0.2f, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flies one face-up card from the seat's flag to a slot beside its dice, offset 20 units
        /// per index so several cards fan out.
        /// </summary>
        void ShowPlayerScoreCard(int playerSeat, int cardType, int index, float delayTime, Action callback)
        {
            CatanPlayerControl playerControl = playerControls[playerSeat];
            GameObject cardObj = Instantiate(Prefab_UseCard);
            cardObj.GetComponent<Image>().sprite = CardImgs[cardType - 1];
            cardObj.transform.SetParent(layer_adder.transform, false);
            cardObj.transform.position = playerControl.flag.position;
            cardObj.transform.localScale = Vector3.zero;
            Sequence delaySequence = DOTween.Sequence();
            delaySequence.AppendInterval(delayTime).Append(cardObj.transform.DOMove(new Vector3(playerControl.dices.position.x + 20 + index * 20, playerControl.dices.position.y, playerControl.dices.position.z), 0.5f)).Join(cardObj.transform.DOScale(0.8f, 0.5f)).onComplete =
                () =>
                {
                    RefreshPlayerInfo(playerSeat);
                    if (callback != null)
                    {
                        callback();
                    }
                };
        }

        /// <summary>
        /// Ends the match: locks the UI, stops the timer, clears the turn marker, reveals score
        /// cards and then opens the result dialog. A null gameOverBean means a local result ranked
        /// from allScore; otherwise the server's list and winner are used.
        /// </summary>
        void ShowGameOver(GameOverBean gameOverBean)
        {
            ToForbidActionState();
            actionState = PlayerActionState.GameOver;
            if (usingCard != null)
            {
                Destroy(usingCard);
            }
            toastView.SetActive(false);
            timeNow = 0;
            CatanPlayerControl turnPlayer = playerControls[turnSeat];
            turnPlayer.turnBg.SetActive(false);
            turnPlayer.turnImage.gameObject.SetActive(false);
            turnPlayer.timeView.SetActive(false);
            for (int i = 0, n = turnPlayer.timeView.transform.childCount; i < n; i++)
            {
                Destroy(turnPlayer.timeView.transform.GetChild(i).gameObject);
            }
            ShowPlayersScoreCards(() =>
            {
                List<PlayerGameResult> results = new List<PlayerGameResult>();
                int gameType = 0;
                // A tick is 100 ns, so dividing the tick difference by 10,000,000 gives whole
                // seconds; 95.4 s of play reports 95.
                int costSeconds = (int)((DateTime.UtcNow.Ticks - dateStart.Ticks) / 10000000L);
                if (gameOverBean == null)
                {
                    List<CatanPlayerControl> sortedPlayers = new List<CatanPlayerControl>();
                    foreach (CatanPlayerControl item in playerControls)
                    {
                        sortedPlayers.Add(item);
                    }
                    // Bubble sort, highest allScore first. Equal scores keep seat order, because
                    // only a strictly smaller score is swapped back.
                    for (int i = 0; i < sortedPlayers.Count; i++)
                    {
                        for (int j = 0; j < sortedPlayers.Count - 1 - i; j++)
                        {
                            if (sortedPlayers[j].allScore < sortedPlayers[j + 1].allScore)
                            {
                                CatanPlayerControl temp = sortedPlayers[j + 1];
                                sortedPlayers[j + 1] = sortedPlayers[j];
                                sortedPlayers[j] = temp;
                            }
                        }
                    }
                    for (int i = 0; i < sortedPlayers.Count; i++)
                    {
                        CatanPlayerControl player = sortedPlayers[i];
                        results.Add(new PlayerGameResult() { userid = player.playerId, score = player.allScore, nickname = player.nicknameLabel.text, sortnum = i, avatarUrl = player.skinUrlList[0] });
                    }
                    if (sortedPlayers[0] == playerControls[meSeat])
                    {
                        audioPlayer.playSound(sound_win);
                    }
                    else
                    {
                        audioPlayer.playSound(sound_lose);
                    }
                }
                else
                {
                    // A surrender is announced as a seat number to spectators, or as self or
                    // opponent to a seated player.
                    if (gameOverBean.surrenderPlayerId != 0)
                    {
                        if (meSeat == -1)
                        {
                            int surrenderSeat = 0;
                            for (int i = 0; i < playerControls.Count; i++)
                            {
                                CatanPlayerControl player = playerControls[i];
                                if (player.playerId == gameOverBean.surrenderPlayerId)
                                {
                                    surrenderSeat = i;
                                    break;
                                }
                            }
                            ShowToast((surrenderSeat + 1) + "号玩家认输了");
                        }
                        else if (gameOverBean.surrenderPlayerId == NetManager.Instance().userData.userid)
                        {
                            ShowToast("你认输了");
                        }
                        else
                        {
                            ShowToast("对方认输了");
                        }
                    }
                    for (int i = 0; i < gameOverBean.playerlist.Count; i++)
                    {
                        GameOverPlayerBean playerResult = gameOverBean.playerlist[i];
                        CatanPlayerControl resultPlayer = null;
                        foreach (CatanPlayerControl item in playerControls)
                        {
                            if (item.playerId == playerResult.playerId)
                            {
                                resultPlayer = item;
                                break;
                            }
                        }
                        results.Add(new PlayerGameResult() { userid = playerResult.playerId, score = playerResult.score, nickname = resultPlayer.nicknameLabel.text, sortnum = i, avatarUrl = resultPlayer.skinUrlList[0], addExp = playerResult.addExp, addGold = playerResult.addGold, addStanding = playerResult.addStanding });
                    }
                    // A spectator hears the win sound whoever won.
                    if (gameOverBean.winnerId == NetManager.Instance().userData.userid || meSeat == -1)
                    {
                        audioPlayer.playSound(sound_win);
                    }
                    else
                    {
                        audioPlayer.playSound(sound_lose);
                    }
                }
                // The dialog gets an online flag only for a seated online player; its close action
                // goes to Btn_Continue_Click, which starts a new single game or leaves the scene.
                CommonFunc.ShowGameOverDlg("Root/Canvas", GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1, gameType, results, costSeconds, () =>
                {
                    Btn_Continue_Click();
                });
            });
        }

        public void Btn_SurrenderGame()
        {
            view_SureSurrender.SetActive(true);
        }

        public void Btn_CancelSurrender_Click()
        {
            view_SureSurrender.SetActive(false);
        }

        /// <summary>
        /// Sends a surrender request with request code 310 and this user's id. The reply comes back
        /// as PlayersMemberActionInfo when surrender is not yet allowed, or as a game-over message.
        /// </summary>
        public void Btn_SureSurrender_Click()
        {
            view_SureSurrender.SetActive(false);
            Dictionary<string, object> requestDic = new Dictionary<string, object>();
            requestDic.Add("code", 310);
            Dictionary<string, object> bodyDic = new Dictionary<string, object>();
            bodyDic.Add("playerId", NetManager.Instance().userData.userid);
            requestDic.Add("body", JsonMapper.ToJson(bodyDic));
            NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
        }

        void ShowToastInfo(string info)
        {
            toastView.SetActive(true);
            text_toast.text = info;
        }

        /// <summary>
        /// In the tutorial each button works only at its expected guideStep. ShowNextStepInPage
        /// raises the step after showing a hint, so step 2 is reached after the hint about rolling
        /// is replaced by the road hint.
        /// </summary>
        public void Btn_Road_Click()
        {
            audioPlayer.playSound(sound_buyCreate);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (guideStep != 2)
                {
                    return;
                }
                guideView.transform.GetChild(1).gameObject.SetActive(false);
                ShowNextStepInPage();
            }
            ChooseAction(2);
        }

        public void Btn_Build_Click()
        {
            audioPlayer.playSound(sound_buyCreate);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (guideStep != 4)
                {
                    return;
                }
                guideView.transform.GetChild(3).gameObject.SetActive(false);
                ShowNextStepInPage();
            }
            ChooseAction(1);
        }

        public void Btn_LevelUp_Click()
        {
            audioPlayer.playSound(sound_buyCreate);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (guideStep != 6)
                {
                    return;
                }
                guideView.transform.GetChild(5).gameObject.SetActive(false);
                ShowNextStepInPage();
            }
            ChooseAction(3);
        }

        public void Btn_BuyCard_Click()
        {
            audioPlayer.playSound(sound_buyCreate);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (guideStep != 8)
                {
                    return;
                }

                guideView.transform.GetChild(6).gameObject.SetActive(false);
            }
            ChooseAction(4);
        }

        /// <summary>
        /// The bank is disabled in the tutorial, where the click only plays the sound.
        /// </summary>
        public void Btn_Bank_Click()
        {
            audioPlayer.playSound(sound_market);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                return;
            }
            buyResourceControl.gameObject.SetActive(true);
            buyResourceControl.PrepareView();
        }

        /// <summary>
        /// Card use is disabled in the tutorial as well.
        /// </summary>
        public void Btn_UseCards_Click()
        {
            audioPlayer.playSound(sound_useCards);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                return;
            }
            useCardControl.gameObject.SetActive(true);
            useCardControl.PrepareView();
        }

        /// <summary>
        /// Drops the staged move. The tutorial ignores cancelling so the scripted move cannot be
        /// abandoned.
        /// </summary>
        public void Btn_Cancel_Click()
        {
            audioPlayer.playSound(sound_btn);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                return;
            }
            view_Sure.SetActive(false);
            actionBeanHold = null;
        }

        /// <summary>
        /// Executes the staged move in actionBeanHold and marks it hasPost, which a server robot
        /// echo later checks. Online, every case sends the move before animating, so the room and
        /// the local board change together; single and tutorial play only animate.
        /// </summary>
        public void Btn_Sure_Click()
        {
            audioPlayer.playSound(sound_btn);
            actionBeanHold.hasPost = true;
            view_Sure.SetActive(false);
            CatanPlayerControl playerControl = playerControls[meSeat];
            switch (actionBeanHold.actionType)
            {
                case 1:
                    // Sent before the local animation; ReceiveAMessage skips this user's own
                    // non-robot build broadcast, so the building is not placed twice.
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }

                    HighlightCanBuildsLocations(false);
                    toastView.SetActive(false);
                    CreateBuild(meSeat, actionBeanHold.position, 0, () =>
                    {
                        // In setup, the second building grants one unit from each neighbouring
                        // non-desert tile. In single mode the road step follows, since a setup
                        // turn is a building followed by a road.
                        if (gameInitState != 2)
                        {
                            // Builded1Num 2 identifies the second setup building. Example: a
                            // corner touching wood, sheep and the desert yields one wood and one
                            // sheep.
                            if (playerControl.Builded1Num == 2)
                            {
                                List<PiceCoontrol> sendResourcesList = new List<PiceCoontrol>();
                                foreach (PiceCoontrol item in buildControls[actionBeanHold.position].piceCoontrols)
                                {
                                    if (item.resourceType != 0)
                                    {
                                        sendResourcesList.Add(item);
                                    }
                                }
                                if (sendResourcesList.Count == 0)
                                {
                                    // single game
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {
                                        HighlightCanRoadLocations(true);
                                        ShowToastInfo("请点击修建道路");
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < sendResourcesList.Count; i++)
                                    {
                                        PiceCoontrol item = sendResourcesList[i];
                                        Vector3 fromPosition = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(item)].transform.position);
                                        if (i == sendResourcesList.Count - 1)
                                        {
                                            SendResourceToPlayer(turnSeat, item.resourceType, fromPosition, 0, () =>
                                            {
                                                //goto next
                                                if (GameSettingControl.Instance().mode == GameMode.Single)
                                                {
                                                    HighlightCanRoadLocations(true);
                                                    ShowToastInfo("请点击修建道路");
                                                }
                                            });
                                        }
                                        else
                                        {
                                            SendResourceToPlayer(turnSeat, item.resourceType, fromPosition);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Single)
                                {
                                    HighlightCanRoadLocations(true);
                                    ShowToastInfo("请点击修建道路");
                                }
                            }
                        }
                        if (GameSettingControl.Instance().mode == GameMode.Guide)
                        {
                            ShowNextStepInPage();
                        }
                    });
                    break;
                case 2:
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    HighlightCanRoadLocations(false);
                    toastView.SetActive(false);
                    CreateRoad(meSeat, actionBeanHold.position, 0, (isUseCardEnd) =>
                    {
                        // During a road card the player keeps placing until CreateRoad reports the
                        // card finished; the edges are lit again for the next free road.
                        if (actionState == PlayerActionState.RoadCard)
                        {
                            HighlightCanRoadLocations(true);
                        }
                        else
                        {
                            if (isUseCardEnd)
                            {
                                ToActionState();
                            }
                            else
                            {
                                // A setup road ends the local turn in single mode; in normal play
                                // the UI stays in the action state.
                                if (gameInitState != 2)
                                {
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {
                                        Invoke("NextPlayerAction", 1f);
                                    }
                                }
                            }
                        }

                        if (GameSettingControl.Instance().mode == GameMode.Guide)
                        {
                            ShowNextStepInPage();
                        }
                    });
                    break;
                case 3:
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }

                    HighlightCanLevelUpBuilds(false);
                    toastView.SetActive(false);
                    LevelUpBuild(meSeat, actionBeanHold.position, 0, () =>
                     {
                         if (GameSettingControl.Instance().mode == GameMode.Guide)
                         {
                             ShowNextStepInPage();
                         }

                     });
                    break;
                // Online the three resources are paid here, and the server's broadcast later
                // delivers the card through PlayerBuyCard's local online path, which does not pay
                // again.
                case 8:
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        SendResourceToBuild(meSeat, 3, Btn_BuyCard.transform.position, 0, null);
                        SendResourceToBuild(meSeat, 4, Btn_BuyCard.transform.position, 0.1f, null);
                        SendResourceToBuild(meSeat, 5, Btn_BuyCard.transform.position, 0.2f, null);
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    // Local play draws the front card of the shuffled gameCards.
                    if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                    {
                        int cardType = gameCards[0];
                        PlayerBuyCard(meSeat, cardType, null);
                    }
                    break;
                case 6:
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    HighlightCanRobePices(false);
                    toastView.SetActive(false);
                    PutRobber(actionBeanHold.position, true, () =>
                     {
                         // After the robber lands the owners of eligible buildings are checked.
                         // Several different owners need a choice (action 7 through ClickBuild);
                         // one owner is robbed of a random held type at once. Online, the server's
                         // RobResources message drives the choice.
                         List<BuildControl> canRobeBuilds = ComputeCanRobeBuilds(actionBeanHold.position);
                         if (canRobeBuilds.Count > 0)
                         {
                             if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                             {
                                 bool hasDifferentPlayer = false;
                                 if (canRobeBuilds.Count > 1)
                                 {
                                     BuildControl prePlayerControl = canRobeBuilds[0];
                                     for (int i = 1; i < canRobeBuilds.Count; i++)
                                     {
                                         if (canRobeBuilds[i].playerSeat != prePlayerControl.playerSeat)
                                         {
                                             hasDifferentPlayer = true;
                                             break;
                                         }
                                     }
                                 }
                                 if (hasDifferentPlayer)
                                 {
                                     ShowToastInfo("请选择一位玩家掠夺资源");
                                     HighlightCanRobeBuilds(true);
                                 }
                                 else
                                 {
                                     // The robber can land next to the local player's own
                                     // building, in which case the player robs themself and is
                                     // told so.
                                     if (canRobeBuilds[0].playerSeat == meSeat)
                                     {
                                         ShowToast("你把自己抢劫了!");
                                     }
                                     GetResourceFromPlayer(meSeat, canRobeBuilds[0].playerSeat, ComputeRobeResource(playerControls[canRobeBuilds[0].playerSeat]), 0, () =>
                                     {
                                         if (usingCard != null)
                                         {
                                             Destroy(usingCard);
                                         }
                                         dice1.gameObject.SetActive(false);
                                         dice2.gameObject.SetActive(false);
                                         ToActionState();
                                     });
                                 }
                             }
                         }
                         else
                         {
                             if (usingCard != null)
                             {
                                 Destroy(usingCard);
                             }
                             dice1.gameObject.SetActive(false);
                             dice2.gameObject.SetActive(false);
                             ToActionState();
                         }
                     });
                    break;
                case 7:
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> requestDic = new Dictionary<string, object>();
                        requestDic.Add("code", (int)RequestCode.UserGameAction);
                        requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
                    }
                    HighlightCanRobeBuilds(false);
                    toastView.SetActive(false);
                    // In online play the server's rob broadcast carries the stolen type, so the
                    // transfer runs only in single mode here.
                    if (GameSettingControl.Instance().mode == GameMode.Single)
                    {
                        if (actionBeanHold.robPlayerSeat == meSeat)
                        {
                            ShowToast("你把自己抢劫了!");
                        }
                        GetResourceFromPlayer(meSeat, actionBeanHold.robPlayerSeat, ComputeRobeResource(playerControls[actionBeanHold.robPlayerSeat]), 0, () =>
                        {
                            if (usingCard != null)
                            {
                                Destroy(usingCard);
                            }
                            dice1.gameObject.SetActive(false);
                            dice2.gameObject.SetActive(false);
                            ToActionState();
                        });
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rolls the dice for the local turn. Online, the dice spin without a deadline and action
        /// 11 is sent; the server's broadcast then stops them on the real faces. Locally, faces are
        /// rolled after 1 s and the roll is resolved here.
        /// </summary>
        public void Btn_Dice_Click()
        {
            audioPlayer.playSound(sound_btn);
            toastView.SetActive(false);
            Btn_Dice.interactable = false;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                ShowPlayerDicing(meSeat, 0, null);
                actionBeanHold = new PlayerActionBean();
                actionBeanHold.playerId = NetManager.Instance().userData.userid;
                actionBeanHold.actionType = 11;
                Dictionary<string, object> requestDic = new Dictionary<string, object>();
                requestDic.Add("code", (int)RequestCode.UserGameAction);
                requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
            }
            if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (GameSettingControl.Instance().mode == GameMode.Guide)
                {
                    guideView.transform.GetChild(0).gameObject.SetActive(false);
                }
                ShowPlayerDicing(meSeat, 1, () =>
                    {
                        // Random.Range with integers excludes the upper bound, so each die is 1 to
                        // 6. The tutorial fixes the faces at 2 and 4, a total of 6.
                        int diceNum1 = GameSettingControl.Instance().mode == GameMode.Guide ? 2 : Random.Range(1, 7);
                        int diceNum2 = GameSettingControl.Instance().mode == GameMode.Guide ? 4 : Random.Range(1, 7);
                        ShowPlayerDiceNum(turnSeat, new List<int>() { diceNum1, diceNum2 }, () =>
                        {
                            if (diceNum1 + diceNum2 == 7)
                            {
                                SingleGamePlayersDropResources();
                            }
                            else
                            {
                                SendResourcesAfterDice(diceNum1 + diceNum2, () =>
                                {
                                    dice1.gameObject.SetActive(false);
                                    dice2.gameObject.SetActive(false);
                                    ToActionState();
                                    if (GameSettingControl.Instance().mode == GameMode.Guide)
                                    {
                                        ShowNextStepInPage();
                                    }
                                });
                            }
                        });
                    });
            }
        }

        /// <summary>
        /// Ends the local turn. Online, action 10 is sent; single mode hands the turn on after one
        /// second. The tutorial ignores the button.
        /// </summary>
        public void Btn_FinishAction_Click()
        {
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                return;
            }
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                actionBeanHold = new PlayerActionBean();
                actionBeanHold.playerId = NetManager.Instance().userData.userid;
                actionBeanHold.actionType = 10;
                Dictionary<string, object> requestDic = new Dictionary<string, object>();
                requestDic.Add("code", (int)RequestCode.UserGameAction);
                requestDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(requestDic));
            }
            toastView.SetActive(false);
            audioPlayer.playSound(sound_btn);
            // The local player's card status is switched off at the end of the turn;
            // NextPlayerAction switches the outgoing seat's status back on.
            playerControls[meSeat].ChangeCardStatus(false);

            ToOtherPlayerActionState();
            if (GameSettingControl.Instance().mode == GameMode.Single)
            {
                Invoke("NextPlayerAction", 1f);
            }
        }

        /// <summary>
        /// Continuing after a result restarts single play with a new map; every other mode leaves.
        /// </summary>
        public void Btn_Continue_Click()
        {
            audioPlayer.playSound(sound_btn);
            switch (GameSettingControl.Instance().mode)
            {
                case GameMode.Single:
                    ResetSingleGame();
                    StartSingleGame();
                    break;
                default:
                    Btn_SureExit_Click();
                    break;
            }
        }

        public void Btn_Share_Click()
        {
            audioPlayer.playSound(sound_btn);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                ShowToast("此模式不支持分享");
                return;
            }
            GlobalListener global = GameObject.Find("GlobalListener").GetComponent<GlobalListener>();
            global.ShareSDK_ShareScore();
        }

        public void Btn_ExitGame_Click()
        {
            view_SureExit.SetActive(true);
        }

        public void Btn_CancelExit_Click()
        {
            view_SureExit.SetActive(false);
        }

        /// <summary>
        /// Leaves the match by mode. A seated online player finishes the game through CommonFunc,
        /// while a spectator also leaves the room first; replay returns to its origin scene; other
        /// modes load the hall. Sleep timeout -2 is Unity's SleepTimeout.SystemSetting, so the
        /// device may dim again.
        /// </summary>
        public void Btn_SureExit_Click()
        {
            view_SureExit.SetActive(false);
            audioPlayer.playSound(sound_btnExit);
            timeNow = 0;
            Screen.sleepTimeout = -2;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                if (meSeat == -1)
                {
                    NetManager.Instance().RequestLeaveRoom();
                }
                CommonFunc.FinishGame();
            }
            else if (GameSettingControl.Instance().mode == GameMode.History)
            {
                CommonFunc.ReturnSceneFromReplay();
            }
            else
            {
                SceneManager.LoadScene("Hall");
            }
            SysInfo.SetScreenOrientation(ScreenOrientation.Portrait);
        }

        /// <summary>
        /// Starts single play: seat 0 moves first, the local user gets a random seat, and a
        /// generated map is shown before the first turn one second later.
        /// </summary>
        void StartSingleGame()
        {
            turnSeat = 0;
            dateStart = DateTime.UtcNow;
            // Random.Range with integers excludes the upper bound, so the local seat is a valid
            // index, 0 to Count - 1.
            SetUpPlayers(Random.Range(0, playerControls.Count));
            audioPlayer.playSound(sound_gameStart);
            ShowMap(CreateSingleGameData(), true, () =>
            {
                Invoke("SingleGamePlayerAction", 1f);
            });
        }

        /// <summary>
        /// Fills the seat panels for local play: the user's name, avatar and skins go to mSeat; the
        /// other seats become numbered computer players with the AI avatar and one default skin.
        /// </summary>
        void SetUpPlayers(int mSeat)
        {
            meSeat = mSeat;
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                if (i == meSeat)
                {
                    playerControl.nicknameLabel.text = NetManager.Instance().userData.nickname;
                    // The tutorial gives the local seat id -1000, the same id the tutorial
                    // snapshot uses for the current player.
                    playerControl.playerId = GameSettingControl.Instance().mode == GameMode.Guide ? -1000 : NetManager.Instance().userData.userid;
                    playerControl.headIconImage.GetComponent<AsyncImageDownload>().SetAsyncImage(NetManager.Instance().userData.iconurl, playerControl.headIconImage);
                    playerControl.skinUrlList = NetManager.Instance().userData.wearedUrlList;
                    playerControl.vip.SetActive(NetManager.Instance().userData.isvip);
                }
                else
                {
                    // A computer seat's player id equals its seat index, which is how local
                    // results and gift lookups identify it.
                    playerControl.playerId = i;
                    playerControl.nicknameLabel.text = "机器人" + (i + 1) + "号";
                    playerControl.headIconImage.sprite = AIHead;
                    playerControl.skinUrlList = new List<string>() { "http://skins.example/skin/base.png" };
                }
                foreach (string skinUrl in playerControl.skinUrlList)
                {
                    GameObject skinObj = Instantiate(Prefab_Skin);
                    Image skinImage = skinObj.GetComponent<Image>();
                    skinObj.transform.SetParent(playerControl.skin, false);
                    skinImage.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, skinImage);
                }
            }
        }

        /// <summary>
        /// Starts the current seat's turn in local play. The local player gets a build prompt
        /// during setup and the dice otherwise. A computer seat places a building and a road in
        /// setup, collecting from the second building in round 1, or rolls and resolves the dice in
        /// normal play before entering AIAction.
        /// </summary>
        void SingleGamePlayerAction()
        {
            HighlightPlayer();
            CatanPlayerControl playerControl = playerControls[turnSeat];
            if (turnSeat == meSeat)
            {
                audioPlayer.playSound(sound_yourTurn);
                buyResourceControl.CloseView();
                useCardControl.CloseView();
                if (gameInitState != 2)
                {
                    ShowToastInfo("请点击放置建筑!");
                    HighlightCanBuildsLocations(true);
                }
                else
                {
                    ShowToastInfo("请投骰子");
                    ToDiceState();
                }
            }
            else
            {
                // Round 0: no resources are granted for the first building, and the next seat
                // starts one second after the road is placed.
                if (gameInitState == 0)
                {
                    CreateBuild(turnSeat, CatanAIControl.Instance().ComputeBuildPosition(this, turnSeat), 0, () =>
                      {
                          CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0.5f, (isUseCardEnd) =>
                          {
                              Invoke("NextPlayerAction", 1f);
                          });
                      });

                }
                else if (gameInitState == 1)
                {
                    // Round 1: the second building grants one unit per neighbouring non-desert
                    // tile, and the road follows only after the last unit lands.
                    int computeBuildPosition = CatanAIControl.Instance().ComputeBuildPosition(this, turnSeat);
                    CreateBuild(turnSeat, computeBuildPosition, 0, () =>
                    {
                        List<PiceCoontrol> sendResourcesList = new List<PiceCoontrol>();
                        foreach (PiceCoontrol item in buildControls[computeBuildPosition].piceCoontrols)
                        {
                            if (item.resourceType != 0)
                            {
                                sendResourcesList.Add(item);
                            }
                        }
                        if (sendResourcesList.Count == 0)
                        {
                            CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0, (isUseCardEnd) =>
                            {
                                Invoke("NextPlayerAction", 1f);
                            });
                        }
                        else
                        {
                            for (int i = 0; i < sendResourcesList.Count; i++)
                            {
                                PiceCoontrol item = sendResourcesList[i];
                                Vector3 fromPosition = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(item)].transform.position);
                                if (i == sendResourcesList.Count - 1)
                                {
                                    SendResourceToPlayer(turnSeat, item.resourceType, fromPosition, 0, () =>
                                    {
                                        CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0, (isUseCardEnd) =>
                                        {
                                            Invoke("NextPlayerAction", 1f);
                                        });
                                    });
                                }
                                else
                                {
                                    SendResourceToPlayer(turnSeat, item.resourceType, fromPosition);
                                }
                            }
                        }

                    });
                }
                else
                {
                    // Normal play: a 7 leads to discards and the robber, any other total to
                    // payouts, and then the AI action loop.
                    ShowPlayerDicing(turnSeat, 1, () =>
                    {
                        int diceNum1 = Random.Range(1, 7);
                        int diceNum2 = Random.Range(1, 7);
                        ShowPlayerDiceNum(turnSeat, new List<int>() { diceNum1, diceNum2 }, () =>
                         {
                             if (diceNum1 + diceNum2 == 7)
                             {
                                 SingleGamePlayersDropResources();
                             }
                             else
                             {
                                 SendResourcesAfterDice(diceNum1 + diceNum2, () =>
                                 {
                                     dice1.gameObject.SetActive(false);
                                     dice2.gameObject.SetActive(false);
                                     AIAction();
                                 });
                             }
                         });
                    });
                }
            }

        }

        /// <summary>
        /// 玩家下一步动作
        /// </summary>
        void NextPlayerAction()
        {
            // Hands the turn on in local play: a finished game stops here, and the outgoing seat's
            // card status is switched on before turnSeat moves.
            if (actionState == PlayerActionState.GameOver)
            {
                return;
            }
            //hold it, let player to use cards
            CatanPlayerControl playerControl = playerControls[turnSeat];
            playerControl.ChangeCardStatus(true);
            // Snake order for setup. Example with 3 seats: round 0 plays 0, 1, 2, and at 3 it
            // clamps to 2 and enters round 1; round 1 plays 2, 1, 0, and at -1 it resets to 0 and
            // enters normal play. Seat 2 and later seat 0 thus act twice in a row, and normal play
            // cycles 0, 1, 2.
            switch (gameInitState)
            {
                case 0:
                    turnSeat++;
                    if (turnSeat == playerControls.Count)
                    {
                        turnSeat = playerControls.Count - 1;
                        gameInitState = 1;
                        stepCount++;
                    }
                    break;
                case 1:
                    turnSeat--;
                    if (turnSeat == -1)
                    {
                        turnSeat = 0;
                        gameInitState = 2;
                        stepCount++;
                    }

                    break;
                case 2:
                    turnSeat++;
                    if (turnSeat == playerControls.Count)
                    {
                        turnSeat = 0;
                        stepCount++;
                    }
                    break;
                default:
                    break;
            }

            SingleGamePlayerAction();
        }

        /// <summary>
        /// Runs one computer move chosen by the AI and loops back to itself after each animated
        /// result, until action 10 ends the turn. A card use (9) continues through UseCard's own
        /// branches, which call AIAction when the effect ends.
        /// </summary>
        void AIAction()
        {
            if (actionState == PlayerActionState.GameOver)
            {
                return;
            }
            PlayerActionBean action = CatanAIControl.Instance().ComputeAction(this, turnSeat);
            switch (action.actionType)
            {
                case 1:
                    CreateBuild(action.seatNum, action.position, 0, () =>
                    {
                        AIAction();
                    });
                    break;
                case 2:
                    CreateRoad(action.seatNum, action.position, 0, (isUseCardEnd) =>
                    {
                        AIAction();
                    });
                    break;
                case 3:
                    LevelUpBuild(action.seatNum, action.position, 0, () =>
                    {
                        AIAction();
                    });
                    break;
                case 4:
                    PlayerBuyResource(action.seatNum, action.resource[0], action.castoff, () =>
                    {
                        AIAction();
                    });
                    break;
                case 5:
                    break;
                case 8:
                    PlayerBuyCard(action.seatNum, action.cardIndex, () =>
                    {
                        AIAction();
                    });
                    break;
                case 9:
                    UseCard(action.seatNum, action.cardIndex, null);
                    break;
                case 10:
                    Invoke("NextPlayerAction", 1f);
                    break;
                default:
                    break;
            }

        }


        //datas
        MapBean CreateSingleGameData()
        {
            //init cards
            List<int> tempCards = new List<int>() { 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 4, 4, 5, 6, 7, 8, 9 };
            // Builds a random single-player map and deck. The 25-card deck holds two type 1,
            // fourteen type 2, two each of types 3 and 4, and one each of score types 5 to 9. Each
            // slot is swapped with a random slot.
            for (int i = 0; i < tempCards.Count; i++)
            {
                int u = Random.Range(0, tempCards.Count);
                int tempValue = tempCards[i];
                tempCards[i] = tempCards[u];
                tempCards[u] = tempValue;
            }
            // The shuffled deck becomes gameCards, the draw pile for PlayerBuyCard.
            gameCards = tempCards;

            //init map 
            tempCards = new List<int>() { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 0 };
            // The 19 tiles: four of type 1, three of type 2, four each of types 3 and 4, three of
            // type 5 and one desert 0, shuffled in place. tempCards2 refers to this same list.
            List<int> tempCards2 = tempCards;
            for (int i = 0; i < tempCards2.Count; i++)
            {
                int u = Random.Range(0, tempCards2.Count);
                int tempValue = tempCards2[i];
                tempCards2[i] = tempCards2[u];
                tempCards2[u] = tempValue;
            }
            List<int> picesList = new List<int>();
            // yuante jiasha
            tempCards = new List<int>() { 0, 3, 7, 12, 16, 17, 18, 15, 11, 6, 2, 1 };
            List<int> outSideList = tempCards;
            // zhonghuan
            tempCards = new List<int>() { 4, 8, 13, 14, 10, 5 };
            List<int> middleSideList = tempCards;
            // picesList is the tile order in which number tokens are laid: the outer ring of 12
            // starting at a random point and going round, then the middle ring of 6 starting next
            // to where the outer walk ended, then centre tile 9.
            int randomPosition = Random.Range(0, outSideList.Count);
            picesList.AddRange(outSideList.GetRange(randomPosition, outSideList.Count - randomPosition));
            picesList.AddRange(outSideList.GetRange(0, randomPosition));

            // Example: randomPosition 3 gives the outer order 12, 16, 17, 18, 15, 11, 6, 2, 1, 0,
            // 3, 7; the last tile 7 maps to middle tile 8, so the middle order is 8, 13, 14, 10,
            // 5, 4, followed by 9.
            int takeRoomIndex = GetMiddleDoorIndex(picesList[picesList.Count - 1]);
            randomPosition = middleSideList.IndexOf(takeRoomIndex);
            picesList.AddRange(middleSideList.GetRange(randomPosition, middleSideList.Count - randomPosition));
            picesList.AddRange(middleSideList.GetRange(0, randomPosition));
            picesList.Add(9);

            List<PiceBean> pices = new List<PiceBean>();

            for (int i = 0; i < tempCards2.Count; i++)
            {
                PiceBean pice = new PiceBean();
                pice.hexagonResource = tempCards2[i];
                pices.Add(pice);
            }

            //dice
            tempCards = new List<int>() { 5, 2, 6, 3, 8, 10, 9, 12, 11, 4, 8, 10, 9, 4, 5, 6, 3, 11 };
            // The 18 tokens are handed out in spiral order, skipping the desert, so exactly one
            // token is used per resource tile and the desert keeps number 0.
            List<int> resoutcesList = tempCards;
            int resoutcesIndex = 0;
            for (int i = 0; i < pices.Count; i++)
            {
                // picesList holds board positions, and pices was filled in board order from the
                // shuffled tiles, so the token goes to whatever tile landed at that position.
                PiceBean item = pices[picesList[i]];
                if (item.hexagonResource != 0)
                {
                    item.diceResourceNum = resoutcesList[resoutcesIndex];
                    resoutcesIndex++;
                }
            }

            MapBean mapBean = new MapBean() { resourceAndIndex = pices };
            return mapBean;
        }

        /// <summary>
        /// Maps an outer-ring tile to the middle-ring tile that the spiral continues into, so the
        /// walk from the outer ring steps inward to a neighbour. Unlisted values fall back to 4.
        /// </summary>
        private int GetMiddleDoorIndex(int inNum)
        {
            switch (inNum)
            {
                case 0:
                    return 4;
                case 3:
                    return 8;
                case 7:
                    return 8;
                case 12:
                    return 13;
                case 16:
                    return 13;
                case 17:
                    return 14;
                case 18:
                    return 14;
                case 15:
                    return 10;
                case 11:
                    return 5;
                case 6:
                    return 5;
                case 2:
                    return 5;
                case 1:
                    return 4;
                default:
                    return 4;
            }
        }
        // 1wood 2brick 3sheep 4rice 5stone
        private int ComputeRobeResource(CatanPlayerControl playerControl)
        {
            // Picks the stolen type uniformly among the types the player holds, so one brick among
            // ten wood is as likely to be taken as wood. Returns -1 when the player has nothing.
            List<int> resSource = new List<int>();
            if (playerControl.wood > 0)
            {
                resSource.Add(1);
            }
            if (playerControl.brick > 0)
            {
                resSource.Add(2);
            }
            if (playerControl.sheep > 0)
            {
                resSource.Add(3);
            }
            if (playerControl.rice > 0)
            {
                resSource.Add(4);
            }
            if (playerControl.stone > 0)
            {
                resSource.Add(5);
            }
            if (resSource.Count > 0)
            {
                return resSource[Random.Range(0, resSource.Count)];
            }
            return -1;
        }
        #region Online

        /// <summary>
        /// Seats every room member from the cached member list; meSeat is set when the local user
        /// is found. A spectator online gets the exit button and a forced-off mic, and a seated
        /// player in a two-player online game gets the surrender button.
        /// </summary>
        public void RefreshOnlineGamePlayers()
        {
            List<RoomMemberData> roomMemberDataList = NetManager.Instance().userData.roomMemberDataList;
            foreach (RoomMemberData memberData in roomMemberDataList)
            {
                PlayerBean playerBean = new PlayerBean()
                {
                    playerId = memberData.userid,
                    nickname = memberData.nickName,
                    iconurl = memberData.iconUrl,
                    seatNum = memberData.seatNum,
                    isonline = !memberData.offLine,
                    skinUrlList = memberData.skinUrlList,
                    isvip = memberData.isvip
                };
                RefreshplayerState(playerBean);
            }
            if (GameSettingControl.Instance().mode == GameMode.Online && meSeat == -1)
            {
                btn_exit.SetActive(true);
                if (GVoiceController.Instance().GetMicStatus())
                {
                    GVoiceController.Instance().SwitchMic();
                }
                btn_speak.GetComponent<Image>().sprite = sprite_micOff;
            }
            else if (GameSettingControl.Instance().mode == GameMode.Online && GameSettingControl.Instance().playerNum == 2)
            {
                btn_surrender.SetActive(true);
            }
        }

        /// <summary>
        /// Fills one seat panel from the member data and shows the offline marker when the member
        /// is not online. Each call adds one skin image per URL under the seat's skin holder.
        /// </summary>
        private void RefreshplayerState(PlayerBean playerBean)
        {
            if (playerBean.playerId == NetManager.Instance().userData.userid)
            {
                meSeat = playerBean.seatNum;
            }

            CatanPlayerControl playerControl = playerControls[playerBean.seatNum];
            playerControl.playerId = playerBean.playerId;
            playerControl.nicknameLabel.text = playerBean.nickname;
            playerControl.vip.SetActive(playerBean.isvip);
            playerControl.headIconImage.GetComponent<AsyncImageDownload>().SetAsyncImage(playerBean.iconurl, playerControl.headIconImage);
            playerControl.skinUrlList = playerBean.skinUrlList;
            foreach (string skinUrl in playerControl.skinUrlList)
            {
                GameObject skinObj = Instantiate(Prefab_Skin);
                Image skinImage = skinObj.GetComponent<Image>();
                skinObj.transform.SetParent(playerControl.skin, false);
                skinImage.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, skinImage);
            }
            playerControl.onlineFlag.SetActive(!playerBean.isonline);
        }

        #region 游戏内：网络交互
        /// <summary>
        /// Entry for raw room messages. Only text wrapped in braces that parses as a server-sent
        /// MessageBean is queued with HoldAMessage. A recovery message addressed to this user first
        /// clears the queue, so older queued moves are not replayed over the snapshot.
        /// </summary>
        public void ReceiveMessage(string message)
        {
            // The brace test is a cheap filter that rejects heartbeat or plain-text frames before
            // JSON parsing.
            if (!message.StartsWith("{") || !message.EndsWith("}"))
            {
                return;
            }
            MessageBean messageBean = JsonUtility.FromJson<MessageBean>(message);//转换为MessageBean对象  
            if (messageBean == null)
            {
                return;
            }
            if (!messageBean.fromserver)
            {
                return;
            }

            if (messageBean.code == (int)ResponseCode.RecoverGame)
            {
                RecoverBean recoverBean = JsonUtility.FromJson<RecoverBean>(messageBean.body);
                if (recoverBean.playerId != NetManager.Instance().userData.userid)
                {
                    return;
                }
                ResetMessagesHolder();
            }

            HoldAMessage(message);
        }

        /// <summary>
        /// Processes one queued server message. Messages older than the last handled timestamp are
        /// dropped; the others are dispatched by code. Each handled branch calls
        /// InvokeCompleteMessage(0), and the StartGame branch waits until the map animation
        /// finishes before doing so.
        /// </summary>
        public override void ReceiveAMessage(string message)
        {
            base.ReceiveAMessage(message);
            MessageBean messageBean = JsonUtility.FromJson<MessageBean>(message);
            // An older timestamp means an out-of-order or repeated message, which is skipped
            // without touching the board.
            if (messageBean.timestamp < timeStamp)
            {
                InvokeCompleteMessage(0);
                return;
            }
            timeStamp = messageBean.timestamp;
            switch (messageBean.code)
            {
                case (int)ResponseCode.StartGame:
                    {
                        MapBean mapBean = JsonMapper.ToObject<MapBean>(messageBean.body);
                        audioPlayer.playSound(sound_gameStart);
                        ShowMap(mapBean, true, () =>
                        {
                            InvokeCompleteMessage(0);
                        });
                    }
                    break;
                case (int)ResponseCode.GameAction:
                    {
                        ServerPlayerActionBean playerAction = JsonMapper.ToObject<ServerPlayerActionBean>(messageBean.body);
                        // Every phase message resets the turn timer to the server's remaining
                        // seconds.
                        timeNow = playerAction.leftTime;
                        switch (playerAction.actionType)
                        {
                            // The phase messages set the acting seat, prompt the local player if
                            // it is their seat, and otherwise show which numbered seat is awaited;
                            // toasts count seats from 1.
                            case (int)PlayerActionState.JudgeBuild:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        audioPlayer.playSound(sound_yourTurn);
                                        ShowToastInfo("请点击放置建筑!");
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            HighlightCanBuildsLocations(true);
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家放置建筑");
                                    }
                                }
                                break;
                            case (int)PlayerActionState.JudgeRoad:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        ShowToastInfo("请点击修建道路");
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            HighlightCanRoadLocations(true);
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家修建道路");
                                    }
                                }
                                break;
                            case (int)PlayerActionState.JudgePutRobber:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    toastView.SetActive(false);
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        ShowToastInfo("请点击放置强盗");
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            HighlightCanRobePices(true);
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家放置强盗");
                                    }
                                }
                                break;
                            case (int)PlayerActionState.RobResources:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        ShowToastInfo("选择一位玩家掠夺资源");
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            HighlightCanRobeBuilds(true);
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家掠夺资源");
                                    }
                                }
                                break;
                            // Normal play starts here, so gameInitState is forced to 2 in case the
                            // setup messages were missed. A seated non-acting player waits with
                            // card use available, and a spectator is fully locked.
                            case (int)PlayerActionState.NormalAction:
                                {
                                    gameInitState = 2;
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        audioPlayer.playSound(sound_yourTurn);
                                        ShowToastInfo("请投骰子");
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            CatanPlayerControl playerControl = playerControls[meSeat];
                                            playerControl.ChangeCardStatus(true);
                                            ToDiceState();
                                        }
                                    }
                                    else
                                    {
                                        actionState = PlayerActionState.Idle;
                                        roadCardNum = 0;
                                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                                        {
                                            ToOtherPlayerActionState();
                                        }
                                        else
                                        {
                                            ToForbidActionState();
                                        }
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家投骰子");
                                    }
                                }
                                break;
                            case (int)PlayerActionState.TheWeather:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            chooseResourceControl.gameObject.SetActive(true);
                                            chooseResourceControl.chooseType = 3;
                                            chooseResourceControl.chooseMax = 2;
                                            chooseResourceControl.PrepareView();
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家选择丰收资源");
                                    }
                                }
                                break;
                            case (int)PlayerActionState.SelectARes:
                                {
                                    turnSeat = playerAction.nextSeatNum;
                                    HighlightPlayer();
                                    if (playerAction.nextSeatNum == meSeat)
                                    {
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            chooseResourceControl.gameObject.SetActive(true);
                                            chooseResourceControl.chooseType = 2;
                                            chooseResourceControl.chooseMax = 1;
                                            chooseResourceControl.PrepareView();
                                        }
                                    }
                                    else
                                    {
                                        ShowToastInfo("等待" + (playerAction.nextSeatNum + 1) + "号玩家选择垄断资源");
                                    }
                                }
                                break;
                            // Discard phase after a 7: only a seated player with more than 7
                            // resources opens the picker, for half of the total, rounded down.
                            case (int)PlayerActionState.DropCards:
                                {
                                    ShowToastInfo("玩家弃资源");
                                    if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                                    {
                                        CatanPlayerControl playerControl = playerControls[meSeat];
                                        if (playerControl.ResourceCount > 7)
                                        {
                                            Btn_UseCards.interactable = false;
                                            chooseResourceControl.gameObject.SetActive(true);
                                            chooseResourceControl.chooseType = 1;
                                            chooseResourceControl.chooseMax = playerControl.ResourceCount / 2;
                                            chooseResourceControl.PrepareView();
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        InvokeCompleteMessage(0);
                    }
                    break;
                case (int)ResponseCode.UserActionBroadcast:
                    {
                        PlayerActionBean actionBean = JsonMapper.ToObject<PlayerActionBean>(messageBean.body);
                        // This user's own moves were already animated locally by Btn_Sure_Click,
                        // so they are skipped. Exceptions: types 7, 8 and 11, whose outcome
                        // (stolen type, drawn card, dice faces) only the server knows, and robot
                        // moves that the server made on this user's behalf.
                        if (actionBean.playerId == NetManager.Instance().userData.userid)
                        {
                            if (GameSettingControl.Instance().mode == GameMode.Online)
                            {
                                if (actionBean.isRobot)
                                {
                                    if (actionBean.hasPost)
                                    {
                                        if (actionBeanHold != null && actionBean.actionType == actionBeanHold.actionType)
                                        {
                                            NetManager.Instance().RecoverGame();
                                        }
                                    }
                                    else
                                    {
                                        ToForbidActionState();
                                    }
                                }
                                else
                                {
                                    // A robot move echoing a move this user had already posted
                                    // means the two sides may disagree, so a full game recovery is
                                    // requested; an unposted robot move only locks the UI.
                                    if (actionBean.actionType != 7 && actionBean.actionType != 8 && actionBean.actionType != 11)
                                    {
                                        InvokeCompleteMessage(0);
                                        return;
                                    }
                                }
                            }
                        }
                        // Applies a move from another seat, or a server-resolved move, through the
                        // same animation methods used for local play, using the seat number in the
                        // broadcast.
                        switch (actionBean.actionType)
                        {
                            case 1:
                                //build
                                toastView.SetActive(false);
                                CreateBuild(actionBean.seatNum, actionBean.position, 0, () =>
                                {
                                    // The second setup building of the acting seat grants its
                                    // neighbouring resources here as well, mirroring
                                    // Btn_Sure_Click.
                                    if (gameInitState != 2)
                                    {
                                        CatanPlayerControl playerControl = playerControls[actionBean.seatNum];
                                        if (playerControl.Builded1Num == 2)
                                        {
                                            List<PiceCoontrol> sendResourcesList = new List<PiceCoontrol>();
                                            foreach (PiceCoontrol item in buildControls[actionBean.position].piceCoontrols)
                                            {
                                                if (item.resourceType != 0)
                                                {
                                                    sendResourcesList.Add(item);
                                                }
                                            }
                                            if (sendResourcesList.Count == 0)
                                            {

                                            }
                                            else
                                            {
                                                for (int i = 0; i < sendResourcesList.Count; i++)
                                                {
                                                    PiceCoontrol item = sendResourcesList[i];
                                                    Vector3 fromPosition = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(item)].transform.position);
                                                    if (i == sendResourcesList.Count - 1)
                                                    {
                                                        SendResourceToPlayer(actionBean.seatNum, item.resourceType, fromPosition, 0, () =>
                                                        {
                                                        });
                                                    }
                                                    else
                                                    {
                                                        SendResourceToPlayer(actionBean.seatNum, item.resourceType, fromPosition, 0);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                });
                                break;
                            case 2:
                                //road
                                toastView.SetActive(false);
                                CreateRoad(actionBean.seatNum, actionBean.position, 0, (isUseCardEnd) =>
                                {
                                });
                                break;
                            case 3:
                                //levelUp
                                toastView.SetActive(false);
                                LevelUpBuild(actionBean.seatNum, actionBean.position, 0, () =>
                                {
                                });
                                break;
                            case 4:
                                //buy resource
                                toastView.SetActive(false);
                                PlayerBuyResource(actionBean.seatNum, actionBean.resource[0], actionBean.castoff, () =>
                                {
                                });
                                break;
                            case 5:
                                //trade with others
                                toastView.SetActive(false);
                                break;
                            case 6:
                                //put robe
                                toastView.SetActive(false);
                                // With no eligible building next to the robber, the dice and card
                                // are cleared and the acting local player goes to the action
                                // state; otherwise the server sends RobResources next.
                                PutRobber(actionBean.position, true, () =>
                                {
                                    List<BuildControl> canRobeBuilds = ComputeCanRobeBuilds(actionBean.position);
                                    if (canRobeBuilds.Count == 0)
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        dice1.gameObject.SetActive(false);
                                        dice2.gameObject.SetActive(false);
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            if (turnSeat == meSeat)
                                            {
                                                ToActionState();
                                            }
                                        }
                                    }
                                });
                                break;
                            case 7:
                                //rob resource
                                toastView.SetActive(false);
                                if (actionBean.robPlayerSeat == meSeat)
                                {
                                    ShowToast("你被抢劫了!");
                                }
                                // The server picked the stolen type, so resource[0] is used
                                // instead of ComputeRobeResource.
                                GetResourceFromPlayer(actionBean.seatNum, actionBean.robPlayerSeat, actionBean.resource[0], 0, () =>
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    dice1.gameObject.SetActive(false);
                                    dice2.gameObject.SetActive(false);
                                    if (GameSettingControl.Instance().mode == GameMode.Online)
                                    {
                                        if (turnSeat == meSeat)
                                        {
                                            ToActionState();
                                        }
                                    }
                                });
                                break;
                            case 8:
                                //buy card
                                toastView.SetActive(false);
                                // cardIndex carries the drawn card type here, which PlayerBuyCard
                                // takes as cardType.
                                PlayerBuyCard(actionBean.seatNum, actionBean.cardIndex, () =>
                                {

                                });
                                break;
                            case 9:
                                //use card
                                toastView.SetActive(false);
                                UseCard(actionBean.seatNum, actionBean.cardIndex, () =>
                                {

                                });
                                break;
                            case 11:
                                //player dice
                                toastView.SetActive(false);
                                // If the local dice are already spinning from Btn_Dice_Click, they
                                // spin 1.5 s more before stopping on the server's faces; otherwise
                                // the roll is shown from the start for 1 s.
                                if (isDicing)
                                {
                                    Sequence sequence = DOTween.Sequence();
                                    sequence.AppendInterval(1.5f).onComplete = () =>
                                    {
                                        ShowPlayerDiceNum(actionBean.seatNum, actionBean.dices, () =>
                                        {
                                            // A 7 only shows a waiting toast here; discards and
                                            // the robber follow from the server's DropCards and
                                            // JudgePutRobber messages.
                                            int diceCount = actionBean.dices[0] + actionBean.dices[1];
                                            if (diceCount == 7)
                                            {
                                                // other player drop resources
                                                for (int i = 0; i < playerControls.Count; i++)
                                                {
                                                    CatanPlayerControl playerControl = playerControls[i];
                                                    if (playerControl.ResourceCount > 7)
                                                    {
                                                        if (i != meSeat)
                                                        {
                                                            ShowToastInfo("等待其他玩家弃资源");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                SendResourcesAfterDice(diceCount, () =>
                                                {
                                                    dice1.gameObject.SetActive(false);
                                                    dice2.gameObject.SetActive(false);
                                                    if (GameSettingControl.Instance().mode == GameMode.Online)
                                                    {
                                                        if (turnSeat == meSeat)
                                                        {
                                                            ToActionState();
                                                        }
                                                    }
                                                });
                                            }
                                        });
                                    };
                                }
                                else
                                {
                                    if (actionBean.seatNum == meSeat)
                                    {
                                        Btn_Dice.interactable = false;
                                    }
                                    ShowPlayerDicing(actionBean.seatNum, 1, () =>
                                    {
                                        ShowPlayerDiceNum(actionBean.seatNum, actionBean.dices, () =>
                                        {
                                            int diceCount = actionBean.dices[0] + actionBean.dices[1];
                                            if (diceCount == 7)
                                            {
                                                // other player drop resources
                                                for (int i = 0; i < playerControls.Count; i++)
                                                {
                                                    CatanPlayerControl playerControl = playerControls[i];
                                                    if (playerControl.ResourceCount > 7)
                                                    {
                                                        if (i != meSeat)
                                                        {
                                                            ShowToastInfo("等待其他玩家弃资源");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                SendResourcesAfterDice(diceCount, () =>
                                                {
                                                    dice1.gameObject.SetActive(false);
                                                    dice2.gameObject.SetActive(false);
                                                    if (GameSettingControl.Instance().mode == GameMode.Online)
                                                    {
                                                        if (turnSeat == meSeat)
                                                        {
                                                            ToActionState();
                                                        }
                                                    }
                                                });
                                            }
                                        });
                                    });
                                }
                                break;
                            case 13:
                                //TheWeatherResult
                                toastView.SetActive(false);
                                for (int i = 0; i < actionBean.resource.Count; i++)
                                {
                                    int resourceType = actionBean.resource[i];
                                    if (i == actionBean.resource.Count - 1)
                                    {
                                        SendResourceToPlayer(actionBean.seatNum, resourceType, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f, () =>
                                        {
                                            if (usingCard != null)
                                            {
                                                Destroy(usingCard);
                                            }
                                            if (GameSettingControl.Instance().mode == GameMode.Online)
                                            {
                                                if (turnSeat == meSeat)
                                                {
                                                    ToActionState();
                                                }
                                            }
                                        });
                                    }
                                    else
                                    {
                                        SendResourceToPlayer(actionBean.seatNum, resourceType, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f);
                                    }
                                }
                                break;
                            case 14:
                                toastView.SetActive(false);
                                if (actionBean.resource.Count > 0)
                                {
                                    PlayerLDResources(actionBean.seatNum, actionBean.resource[0], () =>
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        if (GameSettingControl.Instance().mode == GameMode.Online)
                                        {
                                            if (turnSeat == meSeat)
                                            {
                                                ToActionState();
                                            }
                                        }
                                    });
                                }
                                else
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                }
                                break;
                            case 15:
                                //drop resources
                                ThePlayerDropResources(actionBean.seatNum, actionBean.castoff);
                                break;
                            default:
                                break;
                        }
                    }
                    InvokeCompleteMessage(0);
                    break;
                // GameOver shows the result. The timeout variant also completes the message so the
                // queue can go on.
                case (int)ResponseCode.GameOver:
                    {
                        GameOverBean gameOverBean = JsonMapper.ToObject<GameOverBean>(messageBean.body);
                        ShowGameOver(gameOverBean);
                    }
                    break;
                case (int)ResponseCode.TimeOutGameOver:
                    {
                        GameOverBean gameOverBean = JsonMapper.ToObject<GameOverBean>(messageBean.body);
                        ShowGameOver(gameOverBean);
                        InvokeCompleteMessage(0);
                    }
                    break;
                case (int)ResponseCode.RecoverGame:
                    {
                        RecoverBean recoverBean = JsonMapper.ToObject<RecoverBean>(messageBean.body);
                        RecoverGameData(recoverBean);
                        InvokeCompleteMessage(0);
                    }
                    break;
                // A board reset from the server is answered with a full recovery request, which
                // rebuilds the board from a snapshot.
                case (int)ResponseCode.MapResetBroadcast:
                    NetManager.Instance().RecoverGame();
                    break;
                // Surrender refused: the remaining wait is shown in hours, minutes and seconds,
                // with zero parts left out. Example: 3725 s gives 1 hour, 2 minutes and 5 seconds.
                case (int)ResponseCode.PlayersMemberActionInfo:
                    {
                        SurrenderBean surrenderBean = JsonMapper.ToObject<SurrenderBean>(messageBean.body);
                        if (surrenderBean.playerId == NetManager.Instance().userData.userid)
                        {
                            string result = null;
                            int leftTime = surrenderBean.leftTime;

                            int time = 0;
                            time = leftTime / 3600;
                            if (time > 0)
                            {
                                result += (time + "小时");
                                leftTime = leftTime % 3600;
                            }
                            time = leftTime / 60;
                            if (time > 0)
                            {
                                result += (time + "分");
                                leftTime = leftTime % 60;

                            }
                            time = leftTime;
                            if (time > 0)
                            {
                                result += (time + "秒");
                            }
                            ShowToast(result + "后才允许认输");
                        }
                        InvokeCompleteMessage(0);
                    }
                    break;
                default:
                    InvokeCompleteMessage(0);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the board from a snapshot, on a board cleared first, because counts are
        /// incremented as the pieces are laid.
        /// </summary>
        private void RecoverGameData(RecoverBean recoverBean)
        {
            // Clearing first is required because RecoverPlayerData adds to counts and lists;
            // without it, pieces from the earlier board would be counted twice.
            ResetSingleGame();
            roadLongestSeat = recoverBean.longestRoadSeatNum;
            riderSeat = recoverBean.mostRiderSeatNum;
            CardsNum.text = "" + recoverBean.cardsNum;
            //recover pice and ni
            ShowMap(new MapBean() { resourceAndIndex = recoverBean.hexagonInfo }, false, null);
            RobberPosition = recoverBean.robberStay;
            PutRobber(RobberPosition, false, null);
            // The snapshot is assumed to be in normal play unless RecoverPlayerData finds a player
            // still short of setup pieces.
            gameInitState = 2;

            foreach (PlayerBean player in recoverBean.playerTableInfos)
            {
                RecoverPlayerData(player);
            }

            if (roadLongestSeat != -1)
            {
                RoadFlag.SetActive(true);
                RoadFlag.transform.position = playerControls[roadLongestSeat].roadFlag.transform.position;
            }

            if (riderSeat != -1)
            {
                RiderFlag.SetActive(true);
                RiderFlag.transform.position = playerControls[riderSeat].riderFlag.transform.position;
            }
            //recover cards
            if (recoverBean.currentCardNo > 0)
            {
                // A card effect in progress is restored as usingCard beside the acting seat's
                // dice. For a road card the free roads already placed are restored as well, so
                // CreateRoad ends the card at the right time.
                if (recoverBean.currentCardNo == 1)
                {
                    actionState = PlayerActionState.RoadCard;
                    roadCardNum = recoverBean.roadCardNum;
                }
                usingCard = Instantiate(Prefab_UseCard);
                usingCard.GetComponent<Image>().sprite = CardImgs[recoverBean.currentCardNo - 1];
                usingCard.transform.SetParent(layer_adder.transform, false);
                usingCard.transform.position = playerControls[recoverBean.currentSeatNum].dices.position + new Vector3(20, 0, 0);
            }

            timeNow = recoverBean.leftTime;
            // Resumes the snapshot's pending step with the same action codes as moves: 1 build, 2
            // road, 6 robber, 7 rob, 12 roll, 13 and 14 card pickers, 15 discard, 16 free action.
            // Each case sets the acting seat, lights the local choices or shows whom the game
            // waits for.
            switch (recoverBean.actionType)
            {
                case 1:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        audioPlayer.playSound(sound_yourTurn);
                        HighlightCanBuildsLocations(true);
                        ShowToastInfo("请点击放置建筑!");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家放置建筑");
                    }
                    break;
                case 2:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRoadLocations(true);
                        ShowToastInfo("请点击修建道路");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家修建道路");
                    }
                    break;
                case 6:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRobePices(true);
                        ShowToastInfo("请点击放置强盗");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家放置强盗");
                    }
                    break;
                case 7:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRobeBuilds(true);
                        ShowToastInfo("选择一位玩家掠夺资源");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家掠夺资源");
                    }
                    break;
                case 12:
                    gameInitState = 2;
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        audioPlayer.playSound(sound_yourTurn);
                        CatanPlayerControl playerControl = playerControls[meSeat];
                        playerControl.ChangeCardStatus(true);
                        ToDiceState();
                        ShowToastInfo("请投骰子");
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                        {
                            ToOtherPlayerActionState();
                        }
                        else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家投骰子");
                    }
                    break;
                case 13:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        ToForbidActionState();
                        chooseResourceControl.gameObject.SetActive(true);
                        chooseResourceControl.chooseType = 3;
                        chooseResourceControl.chooseMax = 2;
                        chooseResourceControl.PrepareView();

                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                        {
                            ToOtherPlayerActionState();
                        }
                        else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家选择丰收资源");
                    }
                    break;
                case 14:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        ToForbidActionState();
                        chooseResourceControl.gameObject.SetActive(true);
                        chooseResourceControl.chooseType = 2;
                        chooseResourceControl.chooseMax = 1;
                        chooseResourceControl.PrepareView();
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                        {
                            ToOtherPlayerActionState();
                        }
                        else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家选择垄断资源");
                    }
                    break;
                case 15:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    ShowToastInfo("玩家弃资源");
                    if (meSeat != -1)
                    {
                        CatanPlayerControl playerControl = playerControls[meSeat];
                        if (playerControl.ResourceCount > 7)
                        {
                            Btn_UseCards.interactable = false;
                            chooseResourceControl.gameObject.SetActive(true);
                            chooseResourceControl.chooseType = 1;
                            chooseResourceControl.chooseMax = playerControl.ResourceCount / 2;
                            chooseResourceControl.PrepareView();
                        }
                    }
                    break;
                case 16:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        ToActionState();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Lays one seat's pieces and counts from a snapshot without animation. Resources come as a
        /// list with one entry per unit, so [1, 1, 3] gives two wood and one sheep. Building and
        /// road counts are raised per piece, just as in live placement.
        /// </summary>
        private void RecoverPlayerData(PlayerBean playerBean)
        {
            CatanPlayerControl playerControl = playerControls[playerBean.seatNum];

            //resources
            if (playerBean.resource != null)
            {
                foreach (int resourceType in playerBean.resource)
                {
                    switch (resourceType)
                    {
                        case 1:
                            playerControl.wood++;
                            break;
                        case 2:
                            playerControl.brick++;
                            break;
                        case 3:
                            playerControl.sheep++;
                            break;
                        case 4:
                            playerControl.rice++;
                            break;
                        case 5:
                            playerControl.stone++;
                            break;
                        default:
                            break;
                    }
                }
            }

            playerControl.score = playerBean.score;
            playerControl.roadLength = playerBean.roadLength;
            playerControl.riderNum = playerBean.useKnight;
            if (playerBean.cards != null)
            {
                playerControl.cards = playerBean.cards;
            }


            if (playerBean.village != null)
            {
                foreach (int item in playerBean.village)
                {
                    BuildControl bc = buildControls[item];
                    bc.level = 1;
                    bc.playerSeat = playerBean.seatNum;
                    // Ports are recorded for every restored building, level 1 or 2, so bank rates
                    // match those of live play.
                    playerControls[playerBean.seatNum].Builded1Num++;

                    JudgePlayerReachPort(playerControl, buildControls.IndexOf(bc));

                    GameObject buildObj = Instantiate(Prefabs_Build1[playerBean.seatNum]);
                    buildObj.transform.SetParent(bc.transform, false);
                }
                if (playerBean.seatNum == meSeat)
                {
                    text_build1Num.text = "" + (5 - playerBean.village.Count);
                }
            }
            if (playerBean.cities != null)
            {
                foreach (int item in playerBean.cities)
                {
                    BuildControl bc = buildControls[item];
                    bc.level = 2;
                    bc.playerSeat = playerBean.seatNum;
                    playerControls[playerBean.seatNum].Builded2Num++;

                    JudgePlayerReachPort(playerControl, buildControls.IndexOf(bc));

                    GameObject buildObj = Instantiate(Prefabs_Build2[playerBean.seatNum]);
                    buildObj.transform.SetParent(bc.transform, false);
                }
                if (playerBean.seatNum == meSeat)
                {
                    text_build2Num.text = "" + (4 - playerBean.cities.Count);
                }
            }
            if (playerBean.road != null)
            {
                foreach (int item in playerBean.road)
                {
                    RoadControl rc = roadControls[item];
                    rc.playerSeat = playerBean.seatNum;
                    playerControl.RoadedNum++;

                    playerControl.buildedRoadsList.Add(rc);

                    GameObject roadObj = Instantiate(Prefabs_Road[playerBean.seatNum]);
                    roadObj.transform.SetParent(rc.transform, false);
                    float angle = rc.rotateAngle;
                    roadObj.transform.eulerAngles = new Vector3(0, 0, angle);
                }
                if (playerBean.seatNum == meSeat)
                {
                    text_roadNum.text = "" + (15 - playerBean.road.Count);
                }
            }

            // A player with fewer than two roads and fewer than two buildings is still in setup,
            // so the whole board goes back to gameInitState 0 and the setup placement rules apply.
            if (playerControl.RoadedNum < 2 && playerControl.Builded1Num + playerControl.Builded2Num < 2)
            {
                gameInitState = 0;
            }

            RefreshPlayerInfo(playerBean.seatNum);
        }

        #endregion

        #endregion

        #region guide

        /// <summary>
        /// Starts the tutorial: a fixed snapshot of a three-seat mid-game board is stored in
        /// guideDatas, the local user takes seat 0, and a fixed deck is set before the first page
        /// loads.
        /// </summary>
        private void ShowGuide()
        {
            dateStart = DateTime.UtcNow;
            guideDatas = new string[] { "{\"playerId\":0,\"seatNum\":0,\"currentPlayerId\":-1000,\"currentSeatNum\":0,\"actionType\":12,\"currentCardNo\":0,\"leftTime\":0,\"robberStay\":0,\"roadCardNum\":0,\"hexagonInfo\":[{\"hexagonIndex\":0,\"hexagonResource\":1,\"diceResourceNum\":5},{\"hexagonIndex\":1,\"hexagonResource\":4,\"diceResourceNum\":10},{\"hexagonIndex\":2,\"hexagonResource\":3,\"diceResourceNum\":8},{\"hexagonIndex\":3,\"hexagonResource\":5,\"diceResourceNum\":2},{\"hexagonIndex\":4,\"hexagonResource\":2,\"diceResourceNum\":9},{\"hexagonIndex\":5,\"hexagonResource\":5,\"diceResourceNum\":11},{\"hexagonIndex\":6,\"hexagonResource\":1,\"diceResourceNum\":4},{\"hexagonIndex\":7,\"hexagonResource\":4,\"diceResourceNum\":6},{\"hexagonIndex\":8,\"hexagonResource\":3,\"diceResourceNum\":4},{\"hexagonIndex\":9,\"hexagonResource\":0,\"diceResourceNum\":0},{\"hexagonIndex\":10,\"hexagonResource\":4,\"diceResourceNum\":3},{\"hexagonIndex\":11,\"hexagonResource\":5,\"diceResourceNum\":11},{\"hexagonIndex\":12,\"hexagonResource\":1,\"diceResourceNum\":3},{\"hexagonIndex\":13,\"hexagonResource\":4,\"diceResourceNum\":5},{\"hexagonIndex\":14,\"hexagonResource\":2,\"diceResourceNum\":6},{\"hexagonIndex\":15,\"hexagonResource\":3,\"diceResourceNum\":12},{\"hexagonIndex\":16,\"hexagonResource\":2,\"diceResourceNum\":8},{\"hexagonIndex\":17,\"hexagonResource\":3,\"diceResourceNum\":10},{\"hexagonIndex\":18,\"hexagonResource\":1,\"diceResourceNum\":9}],\"playerTableInfos\":[{\"isvip\":false,\"isonline\":false,\"playerId\":-1000,\"nickname\":null,\"iconurl\":null,\"seatNum\":0,\"score\":5,\"roadLength\":3,\"useKnight\":0,\"road\":[24,34,50,56,57],\"resource\":[1,1,3,3,4,4,5,5,5,5],\"cards\":null,\"village\":[39],\"cities\":[16,40],\"reachPorts\":null},{\"isvip\":false,\"isonline\":false,\"playerId\":1,\"nickname\":null,\"iconurl\":null,\"seatNum\":1,\"score\":6,\"roadLength\":4,\"useKnight\":0,\"road\":[14,15,21,30],\"resource\":[1,1,3,3,5,5],\"cards\":null,\"village\":null,\"cities\":[13,14,25],\"reachPorts\":null},{\"isvip\":false,\"isonline\":false,\"playerId\":2,\"nickname\":null,\"iconurl\":null,\"seatNum\":2,\"score\":4,\"roadLength\":3,\"useKnight\":0,\"road\":[11,65,71],\"resource\":[1,1,3,5],\"cards\":null,\"village\":[12,46],\"cities\":[53],\"reachPorts\":null}],\"cardsNum\":25,\"longestRoadSeatNum\":-1,\"mostRiderSeatNum\":-1}" };

            guideView.SetActive(true);
            SetUpPlayers(0);
            // The deck starts with the score cards, so the card bought in the tutorial is type 5
            // and the last step shows a point being scored.
            gameCards = new List<int>() { 5, 6, 7, 8, 9, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 4, 4 };
            ShowGuidePage(0);
        }

        /// <summary>
        /// Loads a tutorial page by restoring the snapshot through RecoverGameData, which resets
        /// the board, and starts its hints from step 0.
        /// </summary>
        private void ShowGuidePage(int page)
        {
            guideIndex = page;
            RecoverBean recoverBean = JsonMapper.ToObject<RecoverBean>(guideDatas[0]);
            RecoverGameData(recoverBean);
            guideStep = 0;
            ShowNextStepInPage();
        }

        /// <summary>
        /// Shows the hint for guideStep and then raises it. Trace: step 0 shows the roll hint;
        /// after the payout step 1 shows the road-button hint; the road button needs step 2 and
        /// shows the road hint; the build button needs 4; the upgrade button needs 6, which shows
        /// hint 4 again for corner 28; the card button needs 8.
        /// </summary>
        void ShowNextStepInPage()
        {
            switch (guideStep)
            {
                case 0:
                    guideView.transform.GetChild(0).gameObject.SetActive(true);
                    break;
                case 1:
                    guideView.transform.GetChild(1).gameObject.SetActive(true);
                    break;
                case 2:
                    guideView.transform.GetChild(2).gameObject.SetActive(true);
                    break;
                case 3:
                    guideView.transform.GetChild(3).gameObject.SetActive(true);
                    break;
                case 4:
                    guideView.transform.GetChild(4).gameObject.SetActive(true);
                    break;
                case 5:
                    guideView.transform.GetChild(5).gameObject.SetActive(true);
                    break;
                case 6:
                    guideView.transform.GetChild(4).gameObject.SetActive(true);
                    break;
                case 7:
                    guideView.transform.GetChild(6).gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            guideStep++;
        }
        #endregion

        #region 声音消息
        /// <summary>
        /// Turns on the speaking icon of each seat whose member is currently speaking, matched by
        /// user id against the cached member list.
        /// </summary>
        void RefreshSpeakerStatus()
        {
            if (playerControls == null)
            {
                return;
            }
            List<RoomMemberData> roomMemberDataList = NetManager.Instance().userData.roomMemberDataList;
            foreach (CatanPlayerControl item in playerControls)
            {
                foreach (RoomMemberData item2 in roomMemberDataList)
                {
                    if (item2.userid == item.playerId)
                    {
                        item.speakIcon.SetActive(item2.speakStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the microphone in online play only. Spectators may not speak, and the icon
        /// follows the state the voice controller reports back.
        /// </summary>
        public void Btn_begSpeak_click()
        {
            if (GameSettingControl.Instance().mode != GameMode.Online)
            {
                return;
            }
            if (meSeat == -1)
            {
                //观战        
                ShowToast("你在旁观，不能发言");
                return;
            }

            if (GVoiceController.Instance().SwitchMic())
            {
                btn_speak.GetComponent<Image>().sprite = sprite_micOn;
            }
            else
            {
                btn_speak.GetComponent<Image>().sprite = sprite_micOff;
            }
        }

        /// <summary>
        /// Toggles voice playback and shows the state the voice controller reports back.
        /// </summary>
        public void Btn_Listen_Click()
        {
            if (GVoiceController.Instance().SwitchSpeaker())
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOn;
            }
            else
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOff;
            }
        }

        #endregion

        #region 礼物

        /// <summary>
        /// Opens the gift dialog for the clicked seat, online only.
        /// </summary>
        private void ClickPlayer(CatanPlayerControl playerScript)
        {
            if (GameSettingControl.Instance().mode != GameMode.Online)
            {
                return;
            }
            CommonFunc.ShowGiftDlg("Root/Canvas", playerScript.playerId);
        }

        /// <summary>
        /// Screen position of the avatar of the seat with userId. Vector3.zero means not seated, so
        /// callers treat a zero result as not found.
        /// </summary>
        Vector3 GetAimPisitionFromUserId(int userId)
        {
            if (playerControls != null)
            {
                foreach (CatanPlayerControl item in playerControls)
                {
                    if (item.playerId == userId)
                    {
                        return item.headIconImage.transform.position;
                    }
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Plays a sent gift towards the target seat only when the gift dialog is open and the
        /// target is seated.
        /// </summary>
        public void PlaySendGift(ReceiveGiftData receiveGiftData)
        {
            GameObject giftDlg = GameObject.Find("Root/Canvas/ImageGift");
            if (giftDlg != null)
            {
                GiftDlg script = giftDlg.GetComponent<GiftDlg>();

                Vector3 toTargetPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
                if (toTargetPosition != Vector3.zero)
                {
                    script.StartCatanSendGiftAnim(toTargetPosition, receiveGiftData.giftid);
                }
            }
        }

        /// <summary>
        /// Gifts between two seated players fly avatar to avatar; a gift from someone not seated,
        /// such as a spectator, starts from watchPosition. Gifts to an unseated target are not
        /// shown.
        /// </summary>
        public void PlayCatanGiftAnim(ReceiveGiftData receiveGiftData)
        {
            Vector3 fromPosition = GetAimPisitionFromUserId(receiveGiftData.userid);
            Vector3 toPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
            if (fromPosition != Vector3.zero && toPosition != Vector3.zero)
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(fromPosition, toPosition, receiveGiftData.giftid);
            }
            if (fromPosition == Vector3.zero && toPosition != Vector3.zero)
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(watchPosition.transform.position, toPosition, receiveGiftData.giftid);
            }
        }

        public void OnClick_Chat()
        {
            string parentPath = CommonFunc.GetChatParentPathInScene();
            CommonFunc.ShowChatDlg(parentPath);
        }

        #endregion
    }
}
