/*
 * Runs one match of a two-seat tile-building board game in a Unity scene, with online, server-run
 * AI, History and a local single-player mode. Server text arrives through ReceiveMessage or
 * ReceiveAMessage, stale timestamps are dropped, and ReceiveBMessage's switch sets the shared
 * fields `state`, `turnSeat`, `timeCount`, the allowed-tile lists and the cached piece counts,
 * moving pieces through putRoleToDesk, putBuildToDesk and buildCap. Update reads those fields
 * every frame to show the hint, run the countdown and enable desk colliders only while the local
 * player may act. Taps on builders, desks and hero cards return through clickRoleCallback,
 * clickDeskCallback and the card callbacks, which animate the change locally and then report it
 * with sendMessage. Single-player mode skips the network and cycles startPlayerTurn, AIOperation
 * and nextTurn over the same board helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using LitJson;

namespace Santorini
{
    /// <summary>
    /// Inherits ReceiveAMessage and InvokeCompleteMessage from AlvaraGameControl, and most message
    /// branches below end by calling InvokeCompleteMessage. Tiles, builders and cards assigned in
    /// the inspector are reached by list position and by child index, not by name, so reordering
    /// them in the scene changes which object each index reaches.
    /// </summary>
    public class GameControl : AlvaraGameControl
    {

        /// <summary>
        /// The sounds array is read at fixed positions from 1 up to 20 across this class, so it
        /// needs at least 21 entries in that order.
        /// </summary>
        public AlvaraAudioPlayer audioPlayer;

        /// <summary>
        /// 游戏轮次
        /// </summary>
        private int roundNum = 1;
        /// <summary>
        /// 游戏状态
        /// </summary>
        private GameState state = GameState.None;
        /// <summary>
        /// 本机位置
        /// </summary>
        private int meSeat = -1;

        /// <summary>
        /// 首个行动的位置
        /// </summary>
        private int firstSeat = -1;

        /// <summary>
        /// 对方玩家UserId
        /// </summary>
        private int otherUserid = -1;

        /// <summary>
        /// 游戏开始时间
        /// </summary>
        private DateTime dateStart;

        /// <summary>
        /// 可移动至的位置的索引
        /// </summary>
        private List<int> AIMoveToDesk;
        /// <summary>
        /// 可移动至的一层位置的索引
        /// </summary>
        private List<int> AIMoveFirstFloor;
        /// <summary>
        /// 可移动至的二层位置的索引
        /// </summary>
        private List<int> AIMoveSecondFloor;
        /// <summary>
        /// 可移动至的三层位置的索引
        /// </summary>
        private List<int> AIMoveThirdFloor;
        /// <summary>
        /// 可建筑的位置的索引
        /// </summary>
        private List<int> AIBuildFloorPosition;

        /// <summary>
        /// AI操控执行玩家索引
        /// </summary>
        private int random_player;

        /// <summary>
        /// AI决策的游戏桌索引
        /// </summary>
        private int random_poisition;

        
        /// <summary>
        /// 规则高亮材质
        /// </summary>
        public Material highLightMaterial;
        /// <summary>
        /// 可移动人物高亮材质
        /// </summary>
        public Material moveRoleHighLightMaterial;

        /// <summary>
        /// 默认材质
        /// </summary>
        public Material defaultMaterial;

        /// <summary>
        /// 游戏桌层
        /// </summary>
        public GameObject DeskLayer;
        /// <summary>
        /// 玩家层
        /// </summary>
        public GameObject PlayerLayer;

        /// <summary>
        /// 游戏结束界面
        /// </summary>
        public GameObject panel_gameOver;
        /// <summary>
        /// 英雄卡父对象
        /// </summary>
        public GameObject cardGroup;

        /// <summary>
        /// 玩家信息
        /// </summary>
        public GameObject panel_playersInfo;
        /// <summary>
        /// 游戏提示
        /// </summary>
        public GameObject gameHint;

        /// <summary>
        /// Result-panel texts. showGameResult fills them with experience, gold, standing change and
        /// elapsed time, and uses fixed zero values in single-player mode.
        /// </summary>
        public GameObject myExperience;
        public GameObject myStanding;
        public GameObject myGolds;
        public GameObject gamecoastTime;
        /// <summary>
        /// Result-panel nickname and portrait objects for the two places. showGameResult fills the
        /// first pair from the result entry with sortnum 0 and the second pair from sortnum 1.
        /// </summary>
        public GameObject firstPlayerNickName;
        public GameObject secondPlayerNickName;
        public GameObject firstPlayerSkin;
        public GameObject secondPlayerSkin;

        /// <summary>
        /// 送花界面
        /// </summary>
        public GameObject view_sendGift;

        /// <summary>
        /// Start point for a received-gift animation when only the target user resolves to a panel
        /// position in PlaySantoriniGiftAnim.
        /// </summary>
        public GameObject watcherPoint;

        /// <summary>
        /// 按钮面板
        /// </summary>
        public GameObject btn_chat;
        /// <summary>
        /// Shown by RefreshPlayers once the local user is found among the match players. It is
        /// hidden at game over and whenever the result panel opens.
        /// </summary>
        public GameObject btn_giveUp;
        /// <summary>
        /// The Image sprites of these two buttons switch between the on and off sprites below to
        /// mirror the voice controller's microphone and speaker status.
        /// </summary>
        public GameObject btn_speak;
        public GameObject btn_listen;
        public GameObject btn_exit;

        /// <summary>
        /// Level models instantiated for a desk. First, second and third floors go under desk
        /// children 0, 1 and 2, and the cap goes under child 3. cancelLastBuildAction and
        /// removeBuildWithDeskIndex destroy models from this same layout.
        /// </summary>
        public GameObject Prefab_firstFloors;
        public GameObject Prefab_secondFloors;
        public GameObject Prefab_thirdFloors;
        public GameObject Prefab_housetops;

        /// <summary>
        /// 建筑计数
        /// </summary>
        public GameObject firstFloorsCount;
        /// <summary>
        /// Each object holds a TextMesh that Update rewrites every frame as "x" plus the matching
        /// cached count, so it shows "x-1" until a server message sets the counts.
        /// </summary>
        public GameObject secondFloorsCount;
        public GameObject thirdFloorsCount;
        public GameObject housetopsCount;
        
        /// <summary>
        /// 计时器
        /// </summary>
        private float timeCount = 0f;

        /// <summary>
        /// 建筑
        /// </summary>
        public List<GameObject> Floors;
        /// <summary>
        /// 桌子
        /// </summary>
        public List<GameObject> desk;
        /// <summary>
        /// 建造师
        /// </summary>
        public List<GameObject> players;
        /// <summary>
        /// 玩家信息列表
        /// </summary>
        private List<PlayerBean> playerUsers;
        /// <summary>
        /// 建造师信息列表
        /// </summary>
        public List<GameObject> playerInfos;
        /// <summary>
        /// 至少出现过一轮的当前轮次变量
        /// </summary>
        private int turnSeat = -1;

        /// <summary>
        /// timestamp
        /// </summary>
        private long timestamp = 0;

        /// <summary>
        /// 屏蔽非法操作
        /// </summary>
        private List<int> playerPossibleIndex;
        /// <summary>
        /// Maps a builder's current tile index, written as a string, to the tiles that builder may
        /// target. The key "-1" holds tiles for a piece not yet on the board, or tiles for caps.
        /// Each PRE_BUILD, PRE_BUILD_CAP, PRE_MOVE and PRE_MOVE_OTHER message replaces the whole
        /// map.
        /// </summary>
        private Dictionary<string, List<int>> possibleMoveIndex;


        /// <summary>
        /// 英雄技能按钮
        /// </summary>
        public GameObject btn_useSkill;

        /// <summary>
        /// 结束回合结束按钮
        /// </summary>
        public GameObject btn_endRound;

        /// <summary>
        /// 英雄卡
        /// </summary>
        public List<GameObject> godCards;

        /// <summary>
        /// Hero-card ids in play during the pick phases. In RoughingCard it grows from zero to two
        /// entries as the local player confirms cards. In ChooseCard it starts as the server's two
        /// possible cards, and the confirmed card is removed, leaving the one meant for the
        /// opponent.
        /// </summary>
        private List<int> theChoosedCards;

        /// <summary>
        /// Dealt card ids restored by DATA_SYN. godCards[i] receives entry i, so the list needs at
        /// least as many entries as godCards.
        /// </summary>
        private List<int> possibleCardList;

        /// <summary>
        /// The server's prepared skill message, stored by PRE_MOVE. For some cards
        /// clickUseSkillButton feeds it straight back into ReceiveBMessage instead of sending
        /// anything.
        /// </summary>
        private ReceiveMessageBean godAction;

        /// <summary>
        /// 选中的卡片序号
        /// </summary>
        private int choosedCardIndex = -1;


        /// <summary>
        /// 正在操作的建筑桌子索引
        /// </summary>
        private int currentBuildDeskIndex = -1;

        /// <summary>
        /// 准备放置建造师至的桌子位置
        /// </summary>
        private List<int> deskIndexsForBuildCap;

        /// <summary>
        /// 要放置建造师的操作
        /// </summary>
        private int playerFromIndex = -1;

        /// <summary>
        /// 要过滤异常情况的下标
        /// </summary>
        private int errorIndex = -1;

        /// <summary>
        /// 当前选择的建造师列表
        /// </summary>
        private List<moveOtherBean> otherBeanList;

        /// <summary>
        /// 是否选择技能卡
        /// </summary>
        private bool isGodCard = false;

        /// <summary>
        /// 使用技能卡的Index
        /// </summary>
        private int currentGodCardId = -1;

        /// <summary>
        /// 执行动态的对象
        /// </summary>
        private int roleIndex = -1;

        /// <summary>
        /// 自己的卡
        /// </summary>
        private int myGodCardId = -1;

        /// <summary>
        /// 玩家的卡
        /// </summary>
        private int otherGodCardId = -1;

        /// <summary>
        /// 是否使用英雄卡
        /// </summary>
        private bool isUseAbility = false;

        /// <summary>
        /// 缓存的一层数量
        /// </summary>
        private int floor1count = -1;
        /// <summary>
        /// 缓存的二层数量
        /// </summary>
        private int floor2count = -1;

        /// <summary>
        /// 缓存的三层数量
        /// </summary>
        private int floor3count = -1;
        /// <summary>
        /// 缓存的顶层数量
        /// </summary>
        private int capcount = -1;

        /// <summary>
        /// 建筑列表
        /// </summary>
        private List<GameObject> firstFloors;
        /// <summary>
        /// Per-level model lists, filled only in single-player mode by putBuildToDesk.
        /// JudgePutBuild and the AI's build-site filter read their counts as supply limits.
        /// </summary>
        private List<GameObject> secondFloors;
        private List<GameObject> thirdFloors;
        private List<GameObject> housetops;

        /// <summary>
        /// 加入游戏
        /// </summary>
        private bool isInGame = false;

        /// <summary>
        /// 玩家UserId
        /// </summary>
        private int firstPlayerUseId = -1;
        /// <summary>
        /// Seat user ids. When the local user plays, firstPlayerUseId is the opponent and
        /// secondPlayerUseId is the local user; when spectating they follow seat 0 and seat 1. Gift
        /// targeting and the result portraits match user ids against these two values.
        /// </summary>
        private int secondPlayerUseId = -1;

        /// <summary>
        /// 玩家头像Url
        /// </summary>

        private string firstPlayerSkinUrl;
        /// <summary>
        /// Skin image URLs, taken from the first skinurl entry of each player bean. showGameResult
        /// reuses them for the result portraits.
        /// </summary>
        private string secondPlayerSkinUrl;

        /// <summary>
        /// 玩家倒计时
        /// </summary>
        public GameObject firstPlayerTime;
        /// <summary>
        /// Countdown texts. Update writes the rounded remaining seconds on the side whose turn it
        /// is and the full timeout on the other side.
        /// </summary>
        public GameObject secondPlayerTime;

        /// <summary>
        /// Skin portraits, loaded through AsyncImageDownload in RefreshplayerState.
        /// </summary>
        public GameObject img_firstPlayerSkin;
        public GameObject img_secondPlayerSkin;
        /// <summary>
        /// GetGameCardImage maps card ids 46 to 55 onto positions 0 to 9 of this array, so it needs
        /// ten sprites in that order.
        /// </summary>
        [SerializeField]
        public Sprite[] arrCardSprite;
        /// <summary>
        /// Microphone sprites. Start picks one from the voice controller's mic status, and
        /// btn_begSpeak_click picks one from the value SwitchMic returns.
        /// </summary>
        public Sprite sprite_micOn;
        public Sprite sprite_micOff;

        /// <summary>
        /// Speaker sprites. Start picks one from the speaker status, and btn_listen_click picks one
        /// from the value SwitchSpeaker returns.
        /// </summary>
        public Sprite sprite_voiceOn;
        public Sprite sprite_voiceOff;

        /// <summary>
        /// 胜利图标
        /// </summary>
        public GameObject btn_win;
        /// <summary>
        /// 失败图标
        /// </summary>
        public GameObject btn_lose;

        /// <summary>
        /// 玩家主动操作计时color图片
        /// </summary>
        private Image img_turn;

        /// <summary>
        /// Runs before Start. The screen is kept awake during the match and forced to landscape;
        /// exitGame restores the system sleep setting.
        /// </summary>
        void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        // Use this for initialization
        void Start()
        {
            // InitGame wires every desk, builder and card callback before any message or
            // single-player timer can trigger them.
            InitGame();
            FitSpecialPhonesOfTransform(this.transform);

            // RefreshSpeakerStatus is registered as the voice controller's callback, so it runs
            // whenever that controller invokes it.
            GVoiceController.Instance().InitCallback(RefreshSpeakerStatus);
            // The single-player start is delayed by 1.5 seconds through Invoke, which takes the
            // method name as a string. Renaming StartSingleGame without updating this string would
            // leave the game never starting.
            if (GameSettingControl.Instance().mode == GameMode.Single)
            {
                ShowToast("游戏开始");
                Invoke("StartSingleGame", 1.5f);
            }
            else if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.AI)
            {
                // Online and AI matches show the microphone and speaker buttons in whatever state
                // the voice controller already holds.
                if (GVoiceController.Instance().GetMicStatus())
                {
                    btn_speak.GetComponent<Image>().sprite= sprite_micOn;
                }
                else
                {
                    btn_speak.GetComponent<Image>().sprite= sprite_micOff;
                }
                if (GVoiceController.Instance().GetSpeakerStatus())
                {
                    btn_listen.GetComponent<Image>().sprite = sprite_voiceOn;
                }
                else
                {
                    btn_listen.GetComponent<Image>().sprite = sprite_voiceOff;
                }
            }
            else if(GameSettingControl.Instance().mode== GameMode.History)
            {
                // History mode hides every input button. Most handlers also return early in this
                // mode, so any tap that still reaches them does nothing.
                btn_speak.SetActive(false);
                btn_listen.SetActive(false);
                btn_useSkill.SetActive(false);
                btn_endRound.SetActive(false);
                btn_chat.SetActive(false);
                btn_giveUp.SetActive(false);
            }

        }

        /// <summary>
        /// Sets a speaking indicator per room member. The local user's indicator is child 11 of
        /// playerInfos[1], and the opponent's is child 9 of playerInfos[0]. Members matching
        /// neither id are ignored.
        /// </summary>
        private void RefreshSpeakerStatus()
        {
            // Reads NetManager's room member list; each entry's speakStatus sets indicator
            // visibility directly.
            List<RoomMemberData> list = NetManager.Instance().userData.roomMemberDataList;
            foreach (GameObject theGo in players)
            {
                foreach(RoomMemberData item in list)
                {
                    if(item.userid== NetManager.Instance().userData.userid)
                    {
                        playerInfos[1].transform.GetChild(11).gameObject.SetActive(item.speakStatus);
                    }
                    else if(item.userid == otherUserid)
                    {
                        playerInfos[0].transform.GetChild(9).gameObject.SetActive(item.speakStatus);
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The hint text follows `state` each frame, so handlers only change `state` and the
            // text updates on the next frame.
            Text hintText = gameHint.transform.GetChild(0).GetComponent<Text>();
            switch (state)
            {
                case GameState.Setup:
                    {
                        hintText.text = "游戏开始！";
                        break;
                    }
                case GameState.RoughingCard:
                    {
                        hintText.text = "请选择两张英雄卡";
                        break;
                    }
                case GameState.ChooseCard:
                    {
                        hintText.text = "请选择一张英雄卡";
                        break;
                    }
                case GameState.PlayerTurn:
                    {
                        hintText.text = "请移动自己的建造师";
                        break;
                    }
                case GameState.Move:
                    {
                        hintText.text = "请移动自己的建造师";
                        break;
                    }
                case GameState.Build:
                    {
                        hintText.text = "请选择一片区域建造建筑";
                        break;
                    }
                case GameState.BuildCap:
                    {
                        hintText.text = "请选择一片建筑放置房顶";
                        break;
                    }
                case GameState.Wait:
                    {
                        hintText.text = "请等待其他玩家操作";
                        // While waiting, child 1 of every builder is hidden every frame. That
                        // child is the selection marker clickRoleCallback turns on.
                        foreach (GameObject thePlayer in players)
                        {
                            thePlayer.transform.GetChild(1).gameObject.SetActive(false);
                        }
                        break;
                    }
                case GameState.UseAbility:
                    {
                        hintText.text="发动英雄卡技能中";
                        break;
                    }
                case GameState.ChooseOtherRole:
                    {
                        hintText.text = "选择一名对方的建造师";
                        break;
                    }
                case GameState.MoveOther:
                    {
                        hintText.text = "选择对方建造师移动至角落";
                        break;
                    }
                case GameState.isUseCard:
                    {
                        hintText.text = "是否使用英雄卡技能?";
                        break;
                    }
                case GameState.checkCardInfo:
                    {
                        hintText.text = "请等待其他玩家操作";
                        break;
                    }
                case GameState.Over:
                    {
                        hintText.text = "游戏结束";
                        break;
                    }
                default:
                    {
                        hintText.text = string.Empty;
                        break;
                    }
            }

            // The countdown runs only while timeCount is positive. Turn-opening messages set it to
            // the configured timeout, and DATA_SYN sets it from the server delay.
            if (timeCount > 0)
            {
                // True only on the frame where the timer crosses from above 5 seconds to 5 or
                // less, so the warning fires once per countdown. With 5.01 left and a 0.02 second
                // frame, the check sees 5.01 > 5 and 4.99 <= 5.
                if (timeCount > 5f && timeCount - Time.deltaTime <= 5f)
                {
                    ShowToast("只剩5秒执行时间了!");
                    audioPlayer.playSound(audioPlayer.sounds[16]);
                }
                timeCount -= Time.deltaTime;
                // On expiry the timer is clamped to 0. If the local seat is known, PlayerTurn,
                // Move and Build drop to Wait; other states such as BuildCap or MoveOther stay as
                // they are.
                if (timeCount <= 0)
                {
                    timeCount = 0;
                    if (meSeat != -1)
                        if (state == GameState.PlayerTurn || state == GameState.Move || state == GameState.Build)
                        {
                            state = GameState.Wait;
                        }
                }
                if (img_turn != null)
                {
                    // The fill fraction is remaining time over the configured timeout; 15 seconds
                    // left of 30 gives 0.5.
                    img_turn.fillAmount = timeCount / GameSettingControl.Instance().timeout;
                }
                // A seated player always sees their own countdown on the second text and the
                // opponent's on the first, matching the layout where playerInfos[1] is the local
                // user.
                if (isInGame)
                {
                    if (turnSeat == meSeat)
                    {
                        secondPlayerTime.GetComponent<Text>().text = timeCount.ToString("f0");
                        firstPlayerTime.GetComponent<Text>().text = GameSettingControl.Instance().timeout.ToString();
                    }
                    else
                    {
                        firstPlayerTime.GetComponent<Text>().text = timeCount.ToString("f0");
                        secondPlayerTime.GetComponent<Text>().text = GameSettingControl.Instance().timeout.ToString();
                    }
                }
                else
                {

                    // A spectator has no local seat, so the countdown side and the turn image
                    // follow turnSeat 0 or 1 directly. Any other value clears img_turn.
                    switch (turnSeat)
                    {
                        case 0:
                            firstPlayerTime.GetComponent<Text>().text = timeCount.ToString("f0");
                            secondPlayerTime.GetComponent<Text>().text = GameSettingControl.Instance().timeout.ToString();
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                            break;
                        case 1:
                            secondPlayerTime.GetComponent<Text>().text = timeCount.ToString("f0");
                            firstPlayerTime.GetComponent<Text>().text = GameSettingControl.Instance().timeout.ToString();
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            break;
                        default:
                            img_turn = null;
                            break;
                    }
                }
            }
            // Desk colliders are switched every frame. They are on only when it is the local
            // player's turn and the state accepts taps, and off otherwise. This also re-enables
            // them on the frame after clickDeskCallback turns them off. The two panels' turn
            // images are toggled to match.
            if (turnSeat == meSeat && (state == GameState.Move || state == GameState.Build || state == GameState.BuildCap || state == GameState.MoveOther || state == GameState.RoughingCard || state == GameState.PlayerTurn || state == GameState.ChooseCard))
            {
                handleDeskCanPut();
                playerInfos[1].transform.GetChild(10).gameObject.SetActive(true);
                playerInfos[0].transform.GetChild(8).gameObject.SetActive(false);
            }
            else
            {
                handleDeskCanNotPut();
                playerInfos[1].transform.GetChild(10).gameObject.SetActive(false);
                playerInfos[0].transform.GetChild(8).gameObject.SetActive(true);
            }

            // Counts are copied from the cached fields every frame; -1 means no server message has
            // set them yet.
            firstFloorsCount.GetComponent<TextMesh>().text = "x" + floor1count;
            secondFloorsCount.GetComponent<TextMesh>().text = "x" + floor2count;
            thirdFloorsCount.GetComponent<TextMesh>().text = "x" + floor3count;

            housetopsCount.GetComponent<TextMesh>().text = "x" + capcount;
        }


        /// <summary>
        /// 游戏初始化，将游戏元素恢复默认状态
        /// </summary>
        void InitGame()
        {
            // Returns the scene to its idle look and attaches this controller's handlers to every
            // interactive component.
            panel_gameOver.SetActive(false);
            cancelAllDeskHighLight();
            if (img_turn!=null)
            {
                img_turn = null;
            }
            for (int i = 0; i < desk.Count; i++)
            {
                GameObject theGameObject = desk[i];
                // Taps on a desk arrive at clickDeskCallback. Taps on any floor model built on
                // that desk also arrive there, through BuildingControl.
                theGameObject.GetComponent<DeskControl>().clickCallBack = clickDeskCallback;
            }

            for (int i = 0; i < players.Count; i++)
            {
                GameObject theGameObject = players[i];

                // Every builder starts as not local, idle and off the board (playerChooseIndex
                // -1). RefreshplayerState or InitSingleGamePlayers later marks the local pair.
                theGameObject.GetComponent<PlayerControl>().clickCallBack = clickRoleCallback;
                theGameObject.GetComponent<PlayerControl>().isMe = false;
                theGameObject.GetComponent<PlayerControl>().state = PlayerState.Idle;
                theGameObject.GetComponent<PlayerControl>().playerChooseIndex = -1;
            }

            for (int i = 0; i < godCards.Count; i++)
            {
                GameObject theGameObject = godCards[i];

                // Each card needs three handlers. A tap shows its description and confirm button,
                // a long press shows the info popup, and a touch outside hides the popup.
                theGameObject.GetComponent<CardControl>().clickCallBack = clickCardCallback;
                theGameObject.GetComponent<CardControl>().longTapCallBack = longTapCard;
                theGameObject.GetComponent<CardControl>().OutCallBack = touchCardOutside;
            }
            // An empty list makes RefreshPlayers iterate nothing, so this call leaves the panels
            // unchanged.
            List<PlayerBean> users = new List<PlayerBean>();

            RefreshPlayers(users);
            DeskLayer.SetActive(true);
            PlayerLayer.SetActive(true);

            
        }

        /// <summary>
        /// 重置游戏元素数据(不含位置)
        /// </summary>
        void ResetData()
        {
            // Clears board logic for a rematch: floor levels and occupancy on every desk, and
            // idle, movable builders. Caps, desk user ids and the floor models are left for
            // StartSingleGame, which runs InitSingleGameDeskData and InitGameBuildData.
            for (int i = 0; i < desk.Count; i++)
            {
                GameObject theGameObject = desk[i];
                theGameObject.GetComponent<DeskControl>().bean.floor = 0;
                theGameObject.GetComponent<DeskControl>().hasRole = false;
            }

            for (int i = 0; i < players.Count; i++)
            {
                GameObject theGameObject = players[i];
                theGameObject.GetComponent<PlayerControl>().state = PlayerState.Idle;
                theGameObject.GetComponent<PlayerControl>().playerChooseIndex = -1;
                theGameObject.GetComponent<PlayerControl>().canMove = true;
            }
        }

        void ResetScene()
        {
            panel_gameOver.SetActive(false);
            // Parks builders 0 to 3 at fixed world positions beside the board; builder 4 is not
            // moved.
            players[0].transform.position = new Vector3(-8, 14.85f, 7.3f);
            players[1].transform.position = new Vector3(-8, 14.85f, 5.4f);
            players[2].transform.position = new Vector3(8, 15.1f, -7.3f);
            players[3].transform.position = new Vector3(8, 15.25f, 8);
        }

        /// <summary>
        /// 根据不同的卡片的ID，返回不同的卡片图片
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        private Sprite GetGameCardImage(int cardId)
        {
            // Card ids 46 to 55 map in order to arrCardSprite positions 0 to 9, so id 50 gives
            // position 4. Any other id gives null.
            switch (cardId)
            {
                case 46:
                    return arrCardSprite[0];
                case 47:
                    return arrCardSprite[1];
                case 48:
                    return arrCardSprite[2];
                case 49:
                    return arrCardSprite[3];
                case 50:
                    return arrCardSprite[4];
                case 51:
                    return arrCardSprite[5];
                case 52:
                    return arrCardSprite[6];
                case 53:
                    return arrCardSprite[7];
                case 54:
                    return arrCardSprite[8];
                case 55:
                    return arrCardSprite[9];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Entry point for raw network text. It accepts only strings shaped like one JSON object,
        /// parses them with Unity's JsonUtility, and passes server-originated ones to the inherited
        /// HoldAMessage.
        /// </summary>
        public void ReceiveMessage(string message)
        {
            // A cheap shape check before parsing: text that does not start with "{" and end with
            // "}" is dropped unparsed.
            if (!message.StartsWith("{") || !message.EndsWith("}"))
            {
                return;
            }
            ReceiveMessageBean bean = JsonUtility.FromJson<ReceiveMessageBean>(message);
            if (bean == null)
            {
                return;
            }
            // Messages built by sendMessage carry fromserver false, so only messages flagged as
            // coming from the server continue past here.
            if (!bean.fromserver)
            {
                ///本机之间的消息过滤掉
                return;
            }
            HoldAMessage(message);
        }

        //缓存的回合号(为了过滤断线重连造成的处理问题)
        public override void ReceiveAMessage(string message)
        {
            // Runs after the base class has handled the text. The message is parsed again here
            // only to read its timestamp.
            base.ReceiveAMessage(message);
            ReceiveMessageBean bean = JsonUtility.FromJson<ReceiveMessageBean>(message);
            // Stale messages are skipped but still completed. With a stored timestamp of 100, a
            // message stamped 99 is discarded, while one stamped 100 is processed and kept as the
            // stored stamp. sendMessage stamps outgoing messages with this same stored value.
            if (bean.timestamp < timestamp)
            {
                InvokeCompleteMessage(0);
                return;
            }
            timestamp = bean.timestamp;
            // clickUseSkillButton also calls ReceiveBMessage directly with the stored godAction,
            // which bypasses this timestamp check.
            ReceiveBMessage(bean);
        }

        public void ReceiveBMessage(ReceiveMessageBean msg)
        {
            // The same body is read twice: here as a PlayerBean for per-turn fields, and below as
            // SynData for whole-game data. Each branch reads whichever view it needs.
            PlayerBean player_turn = JsonMapper.ToObject<PlayerBean>(msg.body);
            // In Online and AI modes, a relayed copy of the local user's own action is completed
            // and ignored, since the local click handler has already shown that change.
            if (player_turn.userid == NetManager.Instance().userData.userid && player_turn.isrelay)
            {
                //中转消息
                if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.AI)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
            }

            SynData theData = JsonMapper.ToObject<SynData>(msg.body);

            List<PlayerBean> playerBeansList = theData.players;


            // Each PRE_ code opens a turn step by setting the timer, state, allowed tiles and turn
            // image. The matching code without PRE_ applies the step's result. Result branches act
            // on messages about the other user, or on any message flagged fromserver.
            switch (msg.code)
            {
                // Game start: players, desk beans and piece counts all come from the SynData view.
                // This is the only branch that passes 1 to InvokeCompleteMessage. playerUsers must
                // be set here or by DATA_SYN before PRE_SETUP indexes it.
                case ReceiveMessageType.MessageType_START:
                    {
                        playerUsers = theData.players;
                        List<DeskBean> deskBeanList = theData.gameData;
                        RefreshPlayers(playerBeansList);
                        // initOnlineGameDesksState copies desk data without creating floor models,
                        // which matches a fresh board.
                        initOnlineGameDesks(deskBeanList);
                        state = GameState.Setup;
                        gameHint.SetActive(true);
                        gameHint.transform.GetChild(0).GetComponent<Text>().text = "游戏开始";
                        ShowToast("游戏开始！");
                        floor1count = theData.floor1count;
                        floor2count = theData.floor2count;
                        floor3count = theData.floor3count;
                        capcount = theData.capcount;
                        InvokeCompleteMessage(1);
                        break;
                    }

                // Deals the cards: godCards[i] takes cards[i], so the server list must cover every
                // card object. The user named in the message picks, and everyone else watches in
                // checkCardInfo. For other users, the picker's id is kept as otherUserid.
                case ReceiveMessageType.MessageType_PRE_SETUP_GOD:
                    {
                        cardGroup.SetActive(true);
                        theChoosedCards = new List<int>();
                        timeCount = GameSettingControl.Instance().timeout;
                        for (int i = 0; i < godCards.Count; i++)
                        {
                            godCards[i].GetComponent<CardControl>().bean.id = player_turn.cards[i];

                            Image theImage = godCards[i].GetComponent<Image>();
                            theImage.sprite = GetGameCardImage(player_turn.cards[i]);
                        }
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.RoughingCard;
                            turnSeat = meSeat;
                            img_turn= playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            turnSeat = player_turn.playerindex;
                            otherUserid = player_turn.userid;
                            state = GameState.checkCardInfo;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                case ReceiveMessageType.MessageType_SETUP_GOD:
                    {
                        // If the local player had confirmed only one card when the pick ended,
                        // recoverCardPosition sends that card back to the pool and clears
                        // theChoosedCards.
                        if (theChoosedCards.Count == 1)
                        {
                            //将没有选择的回归原位。
                            GameObject theCard = null;
                            foreach (GameObject theGo in godCards)
                            {
                                CardControl cardControl = theGo.GetComponent<CardControl>();
                                if (cardControl.bean.id == theChoosedCards[0])
                                {
                                    theCard = theGo;
                                    break;
                                }
                            }
                            int index=theCard.GetComponent<CardControl>().index;
                            recoverCardPosition(index);
                        }
                        // Child 1 of each card is its confirm button (clickConfirmButton reads a
                        // Button from it), so every confirm button is hidden here.
                        for (int i = 0; i < godCards.Count; i++)
                        {
                            godCards[i].transform.GetChild(1).gameObject.SetActive(false);
                        }
                        // For the other user's pick, or any server copy, the two selectedgodcards
                        // ids move into the two slots under cardGroup child 2, and the pool under
                        // child 0 is hidden.
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            cardGroup.transform.GetChild(1).gameObject.SetActive(false);
                            Transform transform = cardGroup.transform.GetChild(2);

                            foreach (GameObject theGO in godCards)
                            {
                                CardControl cc = theGO.GetComponent<CardControl>();
                                if (cc.bean.id == player_turn.selectedgodcards[0])
                                {                                    
                                    theGO.transform.DOMove(transform.GetChild(0).position, 0.5f);
                                    // The fixed slot scale, the same one used everywhere a card
                                    // enters a slot.
                                    theGO.transform.localScale = new Vector3(1.25f, 1.2711865f, 1);
                                    theGO.transform.SetParent(transform.GetChild(0));
                                }
                                if (cc.bean.id == player_turn.selectedgodcards[1])
                                {
                                    theGO.transform.DOMove(transform.GetChild(1).position, 0.5f);
                                    theGO.transform.localScale= new Vector3(1.25f, 1.2711865f, 1);
                                    theGO.transform.SetParent(transform.GetChild(1));
                                }
                                cardGroup.transform.GetChild(0).gameObject.SetActive(false);
                            }
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Opens the final pick. theChoosedCards becomes the server's two possible cards.
                // The chooser enters ChooseCard, the other side watches in checkCardInfo, and both
                // see the description area, cardGroup child 1.
                case ReceiveMessageType.MessageType_PRE_SELECT_GOD:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        theChoosedCards = new List<int>();
                        theChoosedCards = player_turn.possiblegodcards;
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.ChooseCard;
                            turnSeat = meSeat;
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                            cardGroup.transform.GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            turnSeat = player_turn.playerindex;
                            state = GameState.checkCardInfo;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                            cardGroup.transform.GetChild(1).gameObject.SetActive(true);
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                case ReceiveMessageType.MessageType_SELECT_GOD:
                    {
                        // Places both final hands. The card stored as myGodCardId ends under
                        // playerInfos[1] child 5, the local panel; the other card ends under
                        // playerInfos[0] child 5. The local variable myCard points at
                        // playerInfos[0]. finallyuserid names the user who receives
                        // finallygodcard.
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            Transform myCard = playerInfos[0].transform.GetChild(5);
                            Transform otherCard = playerInfos[1].transform.GetChild(5);
                            GameObject finallyGo = null;
                            GameObject theCard = null;
                            // Example: the opponent picked 47 and left 52, with finallyuserid
                            // equal to the local id. myGodCardId then becomes 52 and
                            // otherGodCardId 47.
                            if (player_turn.finallyuserid == NetManager.Instance().userData.userid)
                            {

                                myGodCardId = player_turn.finallygodcard;
                                otherGodCardId = player_turn.godcard;
                                //选出所有其余的卡
                                foreach (GameObject theGo in godCards)
                                {
                                    CardControl cardControl = theGo.GetComponent<CardControl>();
                                    if (cardControl.bean.id == player_turn.godcard)
                                    {
                                        finallyGo = theGo;
                                        break;
                                    }
                                }

                                finallyGo.transform.DOMove(myCard.position, 0.5f);
                                finallyGo.transform.GetChild(1).gameObject.SetActive(false);
                                finallyGo.transform.SetParent(myCard);


                                //最后要选的一张卡
                                foreach (GameObject theGo in godCards)
                                {
                                    CardControl cardControl = theGo.GetComponent<CardControl>();
                                    if (cardControl.bean.id == player_turn.finallygodcard)
                                    {
                                        theCard = theGo;
                                        break;
                                    }
                                }
                                theCard.transform.DOMove(otherCard.position, 0.5f);
                                theCard.transform.GetChild(1).gameObject.SetActive(false);
                                theCard.transform.SetParent(otherCard);
                            }
                            else
                            {

                                myGodCardId = player_turn.godcard;
                                otherGodCardId = player_turn.finallygodcard;
                                //选出所有其余的卡
                                foreach (GameObject theGo in godCards)
                                {
                                    CardControl cardControl = theGo.GetComponent<CardControl>();
                                    if (cardControl.bean.id == player_turn.finallygodcard)
                                    {
                                        finallyGo = theGo;
                                        break;
                                    }
                                }
                                finallyGo.transform.DOMove(myCard.position, 0.5f);
                                finallyGo.transform.GetChild(1).gameObject.SetActive(false);
                                finallyGo.transform.SetParent(myCard);

                                //最后要选的一张卡
                                foreach (GameObject theGo in godCards)
                                {
                                    CardControl cardControl = theGo.GetComponent<CardControl>();
                                    if (cardControl.bean.id == player_turn.godcard)
                                    {
                                        theCard = theGo;
                                        break;
                                    }
                                }
                                theCard.transform.DOMove(otherCard.position, 0.5f);
                                theCard.transform.GetChild(1).gameObject.SetActive(false);
                                theCard.transform.SetParent(otherCard);
                            }
                            // The card pool closes once both hands are placed.
                            // InvokeCompleteMessage is called only on this applied path.
                            cardGroup.SetActive(false);
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                // Opens builder placement. playerPossibleIndex holds the allowed start tiles,
                // which clickRoleCallback highlights in round 1.
                case ReceiveMessageType.MessageType_PRE_SETUP:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        playerPossibleIndex = new List<int>();
                        playerPossibleIndex = player_turn.possibleindexs;

                        // playerindex indexes playerUsers, which START or DATA_SYN must have
                        // filled first. The local branch then overrides turnSeat with meSeat.
                        turnSeat = playerUsers[player_turn.playerindex].seatnum;
                        if (firstSeat == -1)
                        {
                            firstSeat = turnSeat;
                        }

                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.PlayerTurn;
                            turnSeat = meSeat;
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                            // Builders 2 and 3 are the local pair when seated (see
                            // RefreshplayerState), so their selection markers invite the first
                            // tap.
                            players[2].transform.GetChild(1).gameObject.SetActive(true);
                            players[3].transform.GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            state = GameState.Wait;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                case ReceiveMessageType.MessageType_SETUP:
                    {

                        // Places both builders of the acting user, collected by user id. The first
                        // goes to positionindex, and only after its move finishes does the second
                        // go to positionindex1, so the first tile is already marked occupied. At
                        // least two builders must carry that user id.
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            List<GameObject> playerGo = new List<GameObject>();
                            foreach (GameObject theGO in players)
                            {
                                PlayerControl playerControl = theGO.GetComponent<PlayerControl>();
                                if (playerControl.bean.userid == player_turn.userid)
                                {

                                    playerGo.Add(theGO);

                                }
                            }
                            putRoleToDesk(playerGo[0], desk[player_turn.positionindex].GetComponent<DeskControl>(), () =>
                            {
                                putRoleToDesk(playerGo[1], desk[player_turn.positionindex1].GetComponent<DeskControl>(), () =>
                                {
                                    cancelAllDeskHighLight();
                                });
                            });
                        }
                        // Completion is reported at once, without waiting for the two move
                        // animations.
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Lets the local user choose among the tiles in possibleremoveindexs, each holding
                // an opposing builder. clickRoleCallback checks a tapped builder's tile against
                // playerPossibleIndex.
                case ReceiveMessageType.MessageType_PRE_REMOVE_BUILDER:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            playerPossibleIndex = new List<int>();
                            playerPossibleIndex = player_turn.possibleremoveindexs;
                            state = GameState.ChooseOtherRole;
                            // These highlights ignore occupancy, which suits this step because
                            // every target tile is occupied.
                            handleDeskHighLightForFirstRound(player_turn.possibleremoveindexs);
                            ShowToast("请选择你要移除的对方建造师");

                            turnSeat = meSeat;
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();

                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Hides the builder standing on positionindex and frees that tile. The builder
                // object stays in the players list, inactive.
                case ReceiveMessageType.MessageType_REMOVE_BUILDER:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            foreach (GameObject theGo in players)
                            {
                                PlayerControl pc = theGo.GetComponent<PlayerControl>();
                                if (pc.playerChooseIndex == player_turn.positionindex)
                                {
                                    theGo.SetActive(false);
                                    desk[player_turn.positionindex].GetComponent<DeskControl>().bean.userid = -1;
                                    desk[player_turn.positionindex].GetComponent<DeskControl>().hasRole = false;
                                }
                            }
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Opens a build step with the server's allowed-tile map and piece counts.
                case ReceiveMessageType.MessageType_PRE_BUILD:
                    {
                        timeCount = GameSettingControl.Instance().timeout;

                        possibleMoveIndex = new Dictionary<string, List<int>>();
                        possibleMoveIndex = player_turn.possibleindexmap;

                        // selectedindex is the tile of the builder that must build, or -1. When
                        // set, that builder becomes roleIndex and its allowed tiles are
                        // highlighted; the local/other split below then sets the final state.
                        if (player_turn.selectedindex != -1)
                        {
                            PlayerControl theKeyPlayer = null;

                            foreach (GameObject theGo in players)
                            {
                                PlayerControl pc = theGo.GetComponent<PlayerControl>();
                                if (player_turn.selectedindex == pc.playerChooseIndex)
                                {
                                    theKeyPlayer = pc;
                                }
                            }

                            // If no builder stands on that tile, the step is abandoned after
                            // logging, and the counts below are not updated.
                            if (theKeyPlayer == null)
                            {

                                Debug.LogWarning("the player is null");
                                InvokeCompleteMessage(0);
                                return;
                            }
                            roleIndex = theKeyPlayer.playerIndex;

                            state = GameState.Build;
                            handleHighLightDesk(player_turn.possibleindexmap);
                        }

                        floor1count = player_turn.floor1count;
                        floor2count = player_turn.floor2count;
                        floor3count = player_turn.floor3count;
                        capcount = player_turn.capcount;

                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.Build;
                            turnSeat = meSeat;
                            // Raising roundNum above 1 switches clickRoleCallback from placement
                            // handling to move and build handling.
                            roundNum++;
                            ShowToast("请放置建筑");

                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // The result of a build: counts are updated and a level is added on positionindex,
                // and completion waits for the build animation. For the local user's own build
                // without the server flag nothing happens here, since clickDeskCallback already
                // built and completed.
                case ReceiveMessageType.MessageType_BUILD:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            floor1count = player_turn.floor1count;
                            floor2count = player_turn.floor2count;
                            floor3count = player_turn.floor3count;
                            capcount = player_turn.capcount;
                            putBuildToDesk(desk[player_turn.positionindex].GetComponent<DeskControl>(), () =>
                            {
                                InvokeCompleteMessage(0);
                            });
                        }
                        break;
                    }
                // Opens cap placement. For the local user the tiles under key "-1" are
                // highlighted, and deskIndexsForBuildCap starts empty for clickDeskCallback to
                // fill.
                case ReceiveMessageType.MessageType_PRE_BUILD_CAP:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        possibleMoveIndex = new Dictionary<string, List<int>>();
                        possibleMoveIndex = player_turn.possibleindexmap;

                        floor1count = player_turn.floor1count;
                        floor2count = player_turn.floor2count;
                        floor3count = player_turn.floor3count;
                        capcount = player_turn.capcount;

                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.BuildCap;
                            deskIndexsForBuildCap = new List<int>();
                            turnSeat = meSeat;
                            ShowToast("请放置房顶");
                            handleHighLightDeskForBuildCap(possibleMoveIndex);
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Counts update for every user. Caps are drawn only on the other-user or
                // server-flagged path, and only when the index list is not empty.
                case ReceiveMessageType.MessageType_BUILD_CAP:
                    {
                        floor1count = player_turn.floor1count;
                        floor2count = player_turn.floor2count;
                        floor3count = player_turn.floor3count;
                        capcount = player_turn.capcount;

                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            if (player_turn.positionindexs.Count != 0)
                            {
                                buildCap(player_turn.positionindexs);
                            }
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                // Applied for every user, the local one included; no click handler in this class
                // removes levels locally.
                case ReceiveMessageType.MessageType_REMOVE_BUILD:
                    {
                        removeBuildWithDeskIndex(player_turn.removedbuildindexs);
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Opens a move step. The skill and end-round buttons start hidden, and roleIndex
                // is cleared so no builder is preselected.
                case ReceiveMessageType.MessageType_PRE_MOVE:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        btn_useSkill.SetActive(false);
                        btn_endRound.SetActive(false);
                        possibleMoveIndex = new Dictionary<string, List<int>>();
                        possibleMoveIndex = player_turn.possibleindexmap;
                        roleIndex = -1;
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            
                            // A one-time skill offer. The stored godaction is what
                            // clickUseSkillButton later replays, and its body names the card in
                            // usedgodcard.
                            if (player_turn.onceonly && player_turn.godaction != null)
                            {
                                btn_useSkill.SetActive(true);
                                isUseAbility = false;
                                godAction = player_turn.godaction;
                                PlayerBean theBean = JsonMapper.ToObject<PlayerBean>(godAction.body);
                                currentGodCardId = theBean.usedgodcard;
                            }
                            // Key "-1" means a piece can enter the board. Builder 4 is enabled as
                            // a local piece, preselected through roleIndex, and its entry tiles
                            // are highlighted.
                            if (possibleMoveIndex.ContainsKey("-1"))
                            {
                                players[4].SetActive(true);
                                players[4].GetComponent<PlayerControl>().isMe = true;
                                players[4].GetComponent<PlayerControl>().bean.userid = NetManager.Instance().userData.userid;
                                roleIndex = 4;
                                handleHighLightDeskForBuildCap(player_turn.possibleindexmap);
                            }
                            turnSeat = meSeat;
                            state = GameState.Move;
                            roundNum++;
                            ShowToast("请移动建造师");
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                            // Markers on builders 2 and 3 show the local player which pieces can
                            // be picked.
                            players[2].transform.GetChild(1).gameObject.SetActive(true);
                            players[3].transform.GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            turnSeat = player_turn.playerindex;
                            state = GameState.Wait;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // The result of a move. When fromindex is -1, builder 4 enters the board at
                // positionindex. Otherwise the acting user's builder on fromindex is moved.
                // Completion waits for the move animation.
                case ReceiveMessageType.MessageType_MOVE:
                    {
                        btn_useSkill.SetActive(false);
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            //从建筑移动角色
                            if (player_turn.fromindex != -1)
                            {
                                GameObject theGO = null;
                                foreach (GameObject theGo in players)
                                {
                                    PlayerControl pc = theGo.GetComponent<PlayerControl>();
                                    // Both user id and tile must match, since each user owns two
                                    // or three builder objects.
                                    if (pc.bean.userid == player_turn.userid && pc.playerChooseIndex == player_turn.fromindex)
                                    {
                                        theGO = theGo;
                                        break;
                                    }
                                }
                                if (theGO == null)
                                {
                                    Debug.LogWarning("the user is null");
                                    InvokeCompleteMessage(0);
                                    return;
                                }
                                putRoleToDesk(theGO, desk[player_turn.positionindex].GetComponent<DeskControl>(), () =>
                                {
                                    InvokeCompleteMessage(0);
                                });
                            }
                            else
                            {
                                // Builder 4 takes the acting user's id, so later lookups by user
                                // id find it.
                                players[4].SetActive(true);
                                players[4].GetComponent<PlayerControl>().playerChooseIndex = player_turn.positionindex;
                                players[4].GetComponent<PlayerControl>().bean.userid = player_turn.userid;
                                putRoleToDesk(players[4], desk[player_turn.positionindex].GetComponent<DeskControl>(), () =>
                                {
                                    InvokeCompleteMessage(0);
                                });
                            }
                        }
                        break;
                    }
                // Opens the forced-move step. Moves the local player makes are recorded in a fresh
                // otherBeanList, and the end-round button lets the player send fewer moves than
                // offered.
                case ReceiveMessageType.MessageType_PRE_MOVE_OTHER:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        possibleMoveIndex = new Dictionary<string, List<int>>();
                        possibleMoveIndex = player_turn.possibleindexmap;
                        roleIndex = -1;
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.MoveOther;
                            currentGodCardId = player_turn.usedgodcard;
                            otherBeanList = new List<moveOtherBean>();
                            turnSeat = meSeat;
                            ShowToast("请选择对方的建造师移动至角落");
                            btn_endRound.SetActive(true);
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            turnSeat = player_turn.playerindex;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                case ReceiveMessageType.MessageType_MOVE_OTHER:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            // Each entry moves whichever builder stands on fromindex to
                            // positionindex. The moves start together and are not chained.
                            foreach (moveOtherBean theBean in player_turn.moveinfos)
                            {
                                foreach (GameObject theGO in players)
                                {
                                    PlayerControl pc = theGO.GetComponent<PlayerControl>();
                                    if (pc.playerChooseIndex == theBean.fromindex)
                                    {
                                        putRoleToDesk(players[pc.playerIndex], desk[theBean.positionindex].GetComponent<DeskControl>(), () =>
                                        {
                                            cancelAllDeskHighLight();
                                        });

                                    }
                                }
                            }
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Like PRE_REMOVE_BUILDER, but for selection. It also records usedgodcard, which
                // clickRoleCallback checks to choose between REMOVE_BUILDER and SELECT_BUILDER.
                case ReceiveMessageType.MessageType_PRE_SELECT_BUILDER:
                    {
                        timeCount = GameSettingControl.Instance().timeout;
                        currentGodCardId = player_turn.usedgodcard;
                        playerPossibleIndex = new List<int>();
                        playerPossibleIndex = player_turn.possibleindexs;

                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            state = GameState.ChooseOtherRole;
                            turnSeat = meSeat;
                            handleDeskHighLightForFirstRound(player_turn.possibleindexs);
                            ShowToast("请选择一名对方的建造师");
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[5]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            turnSeat = player_turn.playerindex;
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // A selection changes nothing on the board; applicable messages only report
                // completion.
                case ReceiveMessageType.MessageType_SELECT_BUILDER:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                // End of match: the timer stops, the result panel is filled, and the icons and
                // sounds follow the result entry with sortnum 0.
                case ReceiveMessageType.MessageType_GAME_OVER:
                    {
                        state = GameState.Over;
                        timeCount = 0f;
                        GameOverData theBean = JsonMapper.ToObject<GameOverData>(msg.body);
                        btn_giveUp.SetActive(false);
                        showGameResult(theBean);
                        foreach (GameResultPlayerBean pb in theBean.playerlist)
                        {
                            // If the local user holds sortnum 0, sounds[14] plays and the win icon
                            // shows. A seated player who is not first gets sounds[15] and the lose
                            // icon. A spectator hears sounds[14] with no icon.
                            if (pb.sortnum == 0)
                            {
                                if (pb.userid == NetManager.Instance().userData.userid)
                                {
                                    audioPlayer.playSound(audioPlayer.sounds[14]);
                                    btn_win.SetActive(true);
                                }
                                else
                                {
                                    if (isInGame)
                                    {
                                        audioPlayer.playSound(audioPlayer.sounds[15]);
                                        btn_lose.SetActive(true);
                                    }
                                    else
                                    {
                                        audioPlayer.playSound(audioPlayer.sounds[14]);
                                    }
                                }
                                
                            }
                            //观战模式
                            if (pb.userid == 0)
                            {
                                // Any result entry with user id 0 hides both icons.
                                btn_win.SetActive(false);
                                btn_lose.SetActive(false);
                            }
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // A refusal matters only to the user it names. For the local user, the server's
                // text is shown and compared with exact strings to pick a rollback, so any change
                // to that wording disables the rollback.
                case ReceiveMessageType.MessageType_ACTION_REFUSE:
                    {
                        Debug.Log("<color=#ff0000ff>[Net]>>> 动作被拒绝 <<<</color>" + theData.message);
                        if (theData.userid == NetManager.Instance().userData.userid)
                        {
                            ShowToast(theData.message);
                            if (theData.message == "还没轮到你执行移动动作")
                            {
                                // Moves the builder back to the tile it left, using the roleIndex
                                // and playerFromIndex that clickDeskCallback saved.
                                putRoleToDesk(players[roleIndex], desk[playerFromIndex].GetComponent<DeskControl>(), () =>
                                {

                                });
                            }
                            if (theData.message == "还没轮到你执行建造动作")
                            {
                                cancelLastBuildAction();
                            }
                            // A shortage of pieces for a level, or of caps, undoes the build and
                            // reopens Build locally with a fresh turn image and sound. roundNum
                            // rises here as well.
                            if (theData.message == "第一层建筑数量不足")
                            {
                                cancelLastBuildAction();
                                state = GameState.Build;
                                turnSeat = meSeat;
                                roundNum++;
                                ShowToast("请放置建筑");
                                img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                audioPlayer.playSound(audioPlayer.sounds[5]);
                            }
                            if (theData.message == "第二层建筑数量不足")
                            {
                                cancelLastBuildAction();
                                state = GameState.Build;
                                turnSeat = meSeat;
                                roundNum++;
                                ShowToast("请放置建筑");
                                img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                audioPlayer.playSound(audioPlayer.sounds[5]);
                            }
                            if (theData.message == "第三层建筑数量不足")
                            {
                                cancelLastBuildAction();
                                state = GameState.Build;
                                turnSeat = meSeat;
                                roundNum++;
                                ShowToast("请放置建筑");
                                img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                audioPlayer.playSound(audioPlayer.sounds[5]);
                            }

                            if (theData.message == "已经没有屋顶了")
                            {
                                cancelLastBuildAction();
                                state = GameState.Build;
                                turnSeat = meSeat;
                                roundNum++;
                                ShowToast("请放置建筑");
                                img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                audioPlayer.playSound(audioPlayer.sounds[5]);
                            }
                            // A refused placement. errorIndex is the tile most recently vacated in
                            // putRoleToDesk, and that tile is cleared again. It stays -1 until a
                            // builder already on a tile has been moved; in that case NetManager's
                            // RecoverGame runs instead.
                            if (theData.message == "还没轮到你执行设置动作")
                            {
                                if (errorIndex >= 0)
                                {
                                    desk[errorIndex].GetComponent<DeskControl>().bean.userid = -1;
                                    desk[errorIndex].GetComponent<DeskControl>().hasRole = false;
                                }
                                else
                                {
                                    NetManager.Instance().RecoverGame();
                                }
                            }
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Offers the local user the skill decision through both buttons, while the other
                // side waits. The state is set to isUseCard first and then overwritten for the
                // other side.
                case ReceiveMessageType.MessageType_PRE_USE_GOD_CARD:
                    {
                        state = GameState.isUseCard;
                        timeCount = GameSettingControl.Instance().timeout;
                        if (player_turn.userid == NetManager.Instance().userData.userid)
                        {
                            currentGodCardId = player_turn.usedgodcard;
                            btn_useSkill.SetActive(true);
                            btn_endRound.SetActive(true);
                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                            audioPlayer.playSound(audioPlayer.sounds[20]);
                        }
                        else
                        {
                            state = GameState.Wait;
                            btn_useSkill.SetActive(false);
                            btn_endRound.SetActive(false);
                            img_turn = playerInfos[0].transform.GetChild(8).gameObject.GetComponent<Image>();
                        }
                        InvokeCompleteMessage(0);
                        break;
                    }
                // Results of a skill decision carry no board change; applicable messages only
                // report completion.
                case ReceiveMessageType.MessageType_USE_GOD_CARD:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                case ReceiveMessageType.MessageType_USER_GIVE_UP:
                    {
                        if ((player_turn.userid != NetManager.Instance().userData.userid) || msg.fromserver)
                        {
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                // Full resynchronisation, for example after a reconnect. The board, players,
                // cards, counts and the current step are all rebuilt from SynData.
                case ReceiveMessageType.MessageType_DATA_SYN:
                    {
                        // Once the game is under way, all running tweens are killed, so move and
                        // build callbacks started before the sync do not fire on the rebuilt
                        // board.
                        if (state != GameState.None)
                        {
                            DOTween.KillAll();
                        }

                        if (theData.message != null)
                        {
                            ShowToast(theData.message);
                        }
                        // All builders go idle and all tiles empty before SynOnlineDesks runs.
                        // That method places only idle builders and marks a tile occupied as it
                        // places one.
                        foreach (GameObject player in players)
                        {
                            player.GetComponent<PlayerControl>().state = PlayerState.Idle;
                        }
                        foreach (GameObject theDesk in desk)
                        {
                            theDesk.GetComponent<DeskControl>().hasRole = false;
                        }
                        gameHint.SetActive(true);
                        playerUsers = theData.players;
                        floor1count = theData.floor1count;
                        floor2count = theData.floor2count;
                        floor3count = theData.floor3count;
                        capcount = theData.capcount;
                        // isInGame is settled before RefreshPlayers, so every bean uses the seated
                        // layout whatever order the list arrives in.
                        foreach (PlayerBean theBean in playerUsers)
                        {
                            if (theBean.userid == NetManager.Instance().userData.userid)
                            {
                                isInGame = true;
                            }
                        }
                        // selfPlayer ends as the last bean in the list, so it is null only when
                        // the list is empty.
                        PlayerBean selfPlayer = null;
                        foreach (PlayerBean theBean in playerUsers)
                        {
                            selfPlayer = theBean;
                            if (isInGame)
                            {
                                if (theBean.userid == NetManager.Instance().userData.userid)
                                {
                                    if (theBean.godcard > 0)
                                    {
                                        myGodCardId = theBean.godcard;
                                        // With card 51 and godcanuse true, builder 4 is enabled,
                                        // tied to that user and set idle so SynOnlineDesks can
                                        // place it. Only the local user's copy is marked isMe.
                                        if (myGodCardId == 51 && theBean.godcanuse)
                                        {
                                            players[4].SetActive(true);
                                            players[4].GetComponent<PlayerControl>().isMe = true;
                                            players[4].GetComponent<PlayerControl>().bean.userid = theBean.userid;
                                            players[4].GetComponent<PlayerControl>().state = PlayerState.Idle;

                                        }
                                    }
                                }
                                else
                                {
                                    if (theBean.godcard > 0)
                                    {
                                        otherGodCardId = theBean.godcard;
                                        if (otherGodCardId == 51 && theBean.godcanuse)
                                        {
                                            players[4].SetActive(true);
                                            players[4].GetComponent<PlayerControl>().bean.userid = theBean.userid;
                                            players[4].GetComponent<PlayerControl>().state = PlayerState.Idle;
                                        }
                                    }
                                }
                            }
                        }

                        if (selfPlayer == null)
                        {
                            Debug.Log("self Player is null.");
                            InvokeCompleteMessage(0);
                            return;
                        }
                        // RefreshPlayers also places the hero cards, reading the myGodCardId and
                        // otherGodCardId set just above.
                        RefreshPlayers(playerBeansList);

                        List<DeskBean> deskBeanList = theData.gameData;

                        SynOnlineDesks(deskBeanList);

                        // Only the user named in currentCodeData restores an interactive state.
                        // Every other client rebuilds the card pool if needed and then waits.
                        if (theData.currentCodeData.userid == NetManager.Instance().userData.userid)
                        {
                            // turnSeat comes from the step's playerindex; the seated branches
                            // below replace it with meSeat.
                            turnSeat = theData.currentCodeData.playerindex;
                            timeCount = theData.delay;
                            Debug.Log("断线重连时当前code:" + theData.currentCode);

                            // Each handled value of currentCode restores one local state from
                            // currentCodeData. Other values only report completion.
                            switch (theData.currentCode)
                            {
                                // Restores the two-card pick: the dealt ids go onto the card
                                // objects in order, as in PRE_SETUP_GOD.
                                case 5:
                                    {
                                        Debug.Log("断线重连 选出两张英雄卡");
                                        cardGroup.SetActive(true);
                                        theChoosedCards = new List<int>();
                                        possibleCardList = new List<int>();
                                        possibleCardList = theData.currentCodeData.cards;
                                        for (int i = 0; i < godCards.Count; i++)
                                        {
                                            godCards[i].GetComponent<CardControl>().bean.id = possibleCardList[i];
                                            Image theImage = godCards[i].GetComponent<Image>();
                                            theImage.sprite= GetGameCardImage(possibleCardList[i]);
                                        }
                                        if (isInGame)
                                        {
                                            state = GameState.RoughingCard;
                                            turnSeat = meSeat;
                                            ShowToast("请选择英雄卡");
                                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                        }
                                        InvokeCompleteMessage(0);
                                        break;
                                    }
                                // Restores the one-card pick: the two possible ids go into the two
                                // slots and the pool is hidden.
                                case 7:
                                    {
                                        Debug.Log("断线重连  选出一张英雄卡");
                                        cardGroup.SetActive(true);
                                        theChoosedCards = new List<int>();
                                        theChoosedCards = theData.currentCodeData.possiblegodcards;
                                        Transform t = cardGroup.transform.GetChild(2);
                                        foreach(GameObject theGO in godCards)
                                        {
                                            CardControl cc = theGO.GetComponent<CardControl>();
                                            // Assumes godCards[0] and godCards[1] are the objects
                                            // whose CardControl.index is 0 and 1.
                                            if (cc.index == 0)
                                            {
                                                cc.bean.id = theChoosedCards[0];                 
                                                godCards[0].transform.DOMove(t.GetChild(0).position, 0.5f);
                                                godCards[0].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                                godCards[0].transform.SetParent(t.GetChild(0));
                                                Image theImage = godCards[0].GetComponent<Image>();
                                                theImage.sprite = GetGameCardImage(theChoosedCards[0]);
                                            }
                                            if (cc.index == 1)
                                            {
                                                cc.bean.id = theChoosedCards[1];
                                                godCards[1].transform.DOMove(t.GetChild(1).position, 0.5f);
                                                godCards[1].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                                godCards[1].transform.SetParent(t.GetChild(1));
                                                Image theImage = godCards[1].GetComponent<Image>();
                                                theImage.sprite = GetGameCardImage(theChoosedCards[1]);
                                            }
                                            cardGroup.transform.GetChild(0).gameObject.SetActive(false);
                                        }
                                        if (isInGame)
                                        {
                                            state = GameState.ChooseCard;
                                            turnSeat = meSeat;
                                            ShowToast("请选择英雄卡");
                                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                        }
                                        InvokeCompleteMessage(0);
                                        break;
                                    }
                                // Restores builder placement with the allowed start tiles. In this
                                // case completion is reported only inside the seated branch.
                                case 9:
                                    {
                                        if (isInGame)
                                        {
                                            state = GameState.PlayerTurn;
                                            playerPossibleIndex = new List<int>();
                                            playerPossibleIndex = theData.currentCodeData.possibleindexs;
                                            ShowToast("设置建造师起始位置");
                                            InvokeCompleteMessage(0);
                                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                        }
                                        break;
                                    }

                                // Restores a build step for the builder standing on selectedindex
                                // and highlights that builder's allowed tiles.
                                case 13:
                                    {
                                        PlayerControl thePlayer1 = null;
                                        foreach (GameObject theGo in players)
                                        {
                                            PlayerControl pc = theGo.GetComponent<PlayerControl>();
                                            if (theData.currentCodeData.selectedindex == pc.playerChooseIndex)
                                            {
                                                thePlayer1 = pc;
                                            }
                                        }

                                        if (thePlayer1 == null)
                                        {
                                            Debug.Log("thePlayer1 is null.");
                                            InvokeCompleteMessage(0);
                                            return;
                                        }
                                        if (isInGame)
                                        {
                                            state = GameState.Build;
                                            possibleMoveIndex = new Dictionary<string, List<int>>();
                                            possibleMoveIndex = theData.currentCodeData.possibleindexmap;
                                            roleIndex = thePlayer1.playerIndex;
                                            handleHighLightDesk(possibleMoveIndex);
                                            ShowToast("请放置建筑");
                                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                        }
                                        InvokeCompleteMessage(0);
                                        break;
                                    }

                                // Restores a move step. roundNum is forced to 2 so
                                // clickRoleCallback uses move handling rather than placement, and
                                // the timer is set again from the server delay.
                                case 18:
                                    {
                                        if (isInGame)
                                        {
                                            state = GameState.Move;
                                            roundNum = 2;
                                            possibleMoveIndex = new Dictionary<string, List<int>>();
                                            possibleMoveIndex = theData.currentCodeData.possibleindexmap;
                                            ShowToast("请移动建造师");
                                            timeCount = theData.delay;
                                            img_turn = playerInfos[1].transform.GetChild(10).gameObject.GetComponent<Image>();
                                        }
                                        InvokeCompleteMessage(0);
                                        break;
                                    }

                                default:
                                    {
                                        InvokeCompleteMessage(0);
                                        break;
                                    }
                            }
                        }
                        else
                        {

                            // A client that is not acting still rebuilds the card pool for the two
                            // pick steps, so the pick stays visible while it waits.
                            if (theData.currentCode == 5)
                            {
                                cardGroup.SetActive(true);
                                theChoosedCards = new List<int>();
                                possibleCardList = new List<int>();
                                possibleCardList = theData.currentCodeData.cards;
                                for (int i = 0; i < godCards.Count; i++)
                                {
                                    godCards[i].GetComponent<CardControl>().bean.id = possibleCardList[i];
                                    Image theImage = godCards[i].GetComponent<Image>();
                                    theImage.sprite = GetGameCardImage(possibleCardList[i]);
                                }
                            }
                            if (theData.currentCode == 7)
                            {
                                cardGroup.SetActive(true);
                                theChoosedCards = new List<int>();
                                theChoosedCards = theData.currentCodeData.possiblegodcards;
                                Transform t = cardGroup.transform.GetChild(2);
                                foreach (GameObject theGO in godCards)
                                {
                                    CardControl cc = theGO.GetComponent<CardControl>();
                                    if (cc.index == 0)
                                    {
                                        cc.bean.id = theChoosedCards[0];
                                        godCards[0].transform.DOMove(t.GetChild(0).position, 0.5f);
                                        godCards[0].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                        godCards[0].transform.SetParent(t.GetChild(0));
                                        Image theImage = godCards[0].GetComponent<Image>();
                                        theImage.sprite = GetGameCardImage(theChoosedCards[0]);
                                    }
                                    if (cc.index == 1)
                                    {
                                        cc.bean.id = theChoosedCards[1];
                                        godCards[1].transform.DOMove(t.GetChild(1).position, 0.5f);
                                        godCards[1].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                        godCards[1].transform.SetParent(t.GetChild(1));
                                        Image theImage = godCards[1].GetComponent<Image>();
                                        theImage.sprite = GetGameCardImage(theChoosedCards[1]);
                                    }
                                    cardGroup.transform.GetChild(0).gameObject.SetActive(false);
                                }
                            }

                            // Every client that is not acting ends in Wait.
                            state = GameState.Wait;
                            ShowToast("等待其他玩家执行!");
                            InvokeCompleteMessage(0);
                        }
                        break;
                    }
                default:
                    {
                        InvokeCompleteMessage(0);
                        break;
                    }
            }
        }

        /// <summary>
        /// 撤销建筑动作，返回建筑之前的状态
        /// </summary>
        private void cancelLastBuildAction()
        {
            // Undoes the local build on currentBuildDeskIndex, the tile clickDeskCallback last
            // built on. Desk child n holds the model for level n+1 and child 3 holds the cap, as
            // putBuildToDesk lays them out. The cached counts are not restored here.
            DeskControl deskControl = desk[currentBuildDeskIndex].GetComponent<DeskControl>();

            // The undo removes the cap if there is one, which leaves floor 3. Otherwise it removes
            // the model for the desk's current floor and lowers the floor by one.
            switch (deskControl.bean.iscap ? 0 : deskControl.bean.floor)
            {
                case 1:
                    Destroy(desk[currentBuildDeskIndex].transform.GetChild(0).GetChild(0).gameObject);
                    deskControl.bean.floor = 0;
                    break;
                case 2:
                    Destroy(desk[currentBuildDeskIndex].transform.GetChild(1).GetChild(0).gameObject);
                    deskControl.bean.floor = 1;
                    break;
                case 3:
                    Destroy(desk[currentBuildDeskIndex].transform.GetChild(2).GetChild(0).gameObject);
                    deskControl.bean.floor = 2;
                    break;
                default:
                    break;
            }

            if (deskControl.bean.iscap)
            {
                Destroy(desk[currentBuildDeskIndex].transform.GetChild(3).GetChild(0).gameObject);
                deskControl.bean.floor = 3;
                deskControl.bean.iscap = false;
            }

        }

        #region 在线游戏相关
        /// <summary>
        /// Builds a minimal PlayerBean (id, nickname, icon, seat and online flag) from each room
        /// member and redraws that player's panel. Skin, hero card and VIP flag are not set here.
        /// </summary>
        public void RefreshOnlineGamePlayers()
        {
            foreach (RoomMemberData roomMemberData in NetManager.Instance().userData.roomMemberDataList)
            {
                PlayerBean bean = new PlayerBean();
                bean.userid = roomMemberData.userid;
                bean.nickname = roomMemberData.nickName;
                bean.iconurl = roomMemberData.iconUrl;
                bean.seatnum = roomMemberData.seatNum;
                bean.isonline = !roomMemberData.offLine;
                RefreshplayerState(bean);
            }
        }

        /// <summary>
        /// isInGame is set only when the local user's bean is reached. Beans earlier in the list
        /// therefore go through the spectator branch of RefreshplayerState unless isInGame was
        /// already true. isGodCard stays true once any bean has a hero card.
        /// </summary>
        public void RefreshPlayers(List<PlayerBean> list_player)
        {
            foreach (PlayerBean theBean in list_player)
            {
                if (theBean.userid == NetManager.Instance().userData.userid)
                {
                    isInGame = true;
                    btn_giveUp.SetActive(true);
                }
                if (theBean.godcard > 0)
                {
                    isGodCard = true;
                }
                RefreshplayerState(theBean);
            }
        }

        /// <summary>
        /// Fills one player's panel and ties builder objects to that user. In the seated view the
        /// local user gets playerInfos[1] with builders 2 and 3, and the opponent gets
        /// playerInfos[0] with builders 0 and 1. In the spectator view the panel follows the seat:
        /// seat 0 with builders 0 and 1, seat 1 with builders 2 and 3.
        /// </summary>
        private void RefreshplayerState(PlayerBean bean)
        {
            if (isInGame)
            {
                if (bean.userid == NetManager.Instance().userData.userid)
                {
                    GameObject theGO = playerInfos[1];
                    Text text = theGO.transform.GetChild(2).GetComponent<Text>();
                    text.text = bean.nickname;
                    GameObject headIcon = theGO.transform.GetChild(0).gameObject;
                    AsyncImageDownload theIcon = headIcon.GetComponent<AsyncImageDownload>();
                    theIcon.SetAsyncImage(bean.iconurl, headIcon.GetComponent<Image>());

                    // The local player's skin goes to img_secondPlayerSkin, matching the second
                    // slot used for the local side elsewhere.
                    GameObject skinIcon = img_secondPlayerSkin;
                    AsyncImageDownload theSkinIcon = skinIcon.GetComponent<AsyncImageDownload>();
                    if (bean.skinurl != null)
                    {
                        theSkinIcon.SetAsyncImage(bean.skinurl[0], skinIcon.GetComponent<Image>());
                    }
                    theGO.transform.GetChild(6).gameObject.SetActive(true);
                    // In online play meSeat is set here. Until then it is -1 and Update's timeout
                    // branch changes nothing.
                    meSeat = bean.seatnum;
                    for (int i = 2; i < 4; i++)
                    {
                        players[i].GetComponent<PlayerControl>().bean.userid = bean.userid;
                        players[i].GetComponent<PlayerControl>().bean.nickname = bean.nickname;
                        players[i].GetComponent<PlayerControl>().isMe = true;
                    }
                    secondPlayerUseId = bean.userid;
                    if (bean.skinurl != null)
                    {
                        secondPlayerSkinUrl = bean.skinurl[0];
                    }

                    // VIP badge: the first or second child of child 12 on this panel. The opponent
                    // panel uses child 10 instead.
                    if (bean.isvip)
                    {
                        theGO.transform.GetChild(12).GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        theGO.transform.GetChild(12).GetChild(1).gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Without a skin list, the previous firstPlayerSkinUrl is kept and is still
                    // loaded a few lines below.
                    if (bean.skinurl != null)
                        firstPlayerSkinUrl = bean.skinurl[0];
                    firstPlayerUseId = bean.userid;
                    otherUserid = bean.userid;
                    GameObject theGO = playerInfos[0];
                    Text text = theGO.transform.GetChild(2).GetComponent<Text>();
                    text.text = bean.nickname;
                    GameObject headIcon = theGO.transform.GetChild(0).gameObject;
                    AsyncImageDownload theIcon = headIcon.GetComponent<AsyncImageDownload>();
                    theIcon.SetAsyncImage(bean.iconurl, headIcon.GetComponent<Image>());

                    GameObject skinIcon = img_firstPlayerSkin;
                    AsyncImageDownload theSkinIcon = skinIcon.GetComponent<AsyncImageDownload>();
                    theSkinIcon.SetAsyncImage(firstPlayerSkinUrl, skinIcon.GetComponent<Image>());

                    theGO.transform.GetChild(6).gameObject.SetActive(false);
                    for (int i = 0; i < 2; i++)
                    {
                        players[i].GetComponent<PlayerControl>().bean.userid = bean.userid;
                        players[i].GetComponent<PlayerControl>().bean.nickname = bean.nickname;
                    }

                    if (bean.isvip)
                    {
                        theGO.transform.GetChild(10).GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        theGO.transform.GetChild(10).GetChild(1).gameObject.SetActive(true);
                    }
                }
                // With hero cards in play, card object 0 shows myGodCardId and moves to the local
                // panel's card slot, playerInfos[1] child 5. Card object 1 shows otherGodCardId in
                // playerInfos[0] child 5.
                if (isGodCard)
                {
                    cardGroup.SetActive(true);
                    Transform myCard = playerInfos[0].transform.GetChild(5);
                    Transform otherCard = playerInfos[1].transform.GetChild(5);

                    foreach (GameObject theGo in godCards)
                    {
                        CardControl cardControl = theGo.GetComponent<CardControl>();
                        if (cardControl.index == 0)
                        {
                            cardControl.bean.id = myGodCardId;
                            
                            godCards[0].transform.DOMove(otherCard.position, 0.5f);
                            godCards[0].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                            godCards[0].transform.SetParent(otherCard);
                            Image theImage = godCards[0].GetComponent<Image>();
                            theImage.sprite = GetGameCardImage(myGodCardId);
                        }
                        if (cardControl.index == 1)
                        {
                            cardControl.bean.id = otherGodCardId;
                            godCards[1].transform.DOMove(myCard.position,0.5f);
                            godCards[1].transform.localScale= new Vector3(1.25f, 1.2711865f, 1f);
                            godCards[1].transform.SetParent(myCard);
                            Image theImage = godCards[1].GetComponent<Image>();
                            theImage.sprite = GetGameCardImage(otherGodCardId);
                        }
                        cardGroup.SetActive(false);
                    }
                }
                //观战设禁用开始语音功能
                if (firstPlayerUseId == 0)
                {
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);
                }
            }
            else
            {
                // Spectator layout: bean.seatnum indexes playerInfos directly, so it must be 0 or
                // 1.
                GameObject theGO = playerInfos[bean.seatnum];
                Text text = theGO.transform.GetChild(2).GetComponent<Text>();
                text.text = bean.nickname;
                GameObject headIcon = theGO.transform.GetChild(0).gameObject;
                AsyncImageDownload theIcon = headIcon.GetComponent<AsyncImageDownload>();
                theIcon.SetAsyncImage(bean.iconurl, headIcon.GetComponent<Image>());

                if (bean.seatnum == 0)
                {
                    firstPlayerUseId = bean.userid;
                    GameObject skinIcon = img_firstPlayerSkin;
                    AsyncImageDownload theSkinIcon = skinIcon.GetComponent<AsyncImageDownload>();
                    if (bean.skinurl != null)
                    {
                        firstPlayerSkinUrl = bean.skinurl[0];
                        theSkinIcon.SetAsyncImage(bean.skinurl[0], skinIcon.GetComponent<Image>());
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        players[i].GetComponent<PlayerControl>().bean.userid = bean.userid;
                    }
                    if (bean.isvip)
                    {
                        theGO.transform.GetChild(10).GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        theGO.transform.GetChild(10).GetChild(1).gameObject.SetActive(true);
                    }
                }
                if (bean.seatnum == 1)
                {
                    secondPlayerUseId = bean.userid;
                    GameObject skinIcon = img_secondPlayerSkin;
                    AsyncImageDownload theSkinIcon = skinIcon.GetComponent<AsyncImageDownload>();
                    if (bean.skinurl != null)
                    {
                        secondPlayerSkinUrl = bean.skinurl[0];
                        theSkinIcon.SetAsyncImage(bean.skinurl[0], skinIcon.GetComponent<Image>());
                    }
                    for (int i = 2; i < 4; i++)
                    {
                        players[i].GetComponent<PlayerControl>().bean.userid = bean.userid;
                    }
                    if (bean.isvip)
                    {
                        theGO.transform.GetChild(12).GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        theGO.transform.GetChild(12).GetChild(1).gameObject.SetActive(true);
                    }
                }

                // Spectator card layout: seat 0's card goes on card object 0 in playerInfos[0]
                // child 5, and seat 1's on card object 1 in playerInfos[1] child 5. The card group
                // closes after the seat 1 bean.
                if (isGodCard)
                {
                    cardGroup.SetActive(true);
                    Transform myCard = playerInfos[0].transform.GetChild(5);
                    Transform otherCard = playerInfos[1].transform.GetChild(5);
                    if (bean.seatnum == 0)
                    {
                        foreach (GameObject theGo in godCards)
                        {
                            CardControl cardControl = theGo.GetComponent<CardControl>();
                            if (cardControl.index == 0)
                            {
                                cardControl.bean.id = bean.godcard;
                                godCards[0].transform.DOMove(myCard.position, 0.5f);
                                godCards[0].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                godCards[0].transform.SetParent(myCard);
                                Image theImage = godCards[0].GetComponent<Image>();
                                theImage.sprite = GetGameCardImage(bean.godcard);
                            }
                        }
                    }
                    if (bean.seatnum == 1)
                    {
                        foreach (GameObject theGo in godCards)
                        {
                            CardControl cardControl = theGo.GetComponent<CardControl>();
                            if (cardControl.index == 1)
                            {
                                cardControl.bean.id = bean.godcard;
                                godCards[1].transform.DOMove(otherCard.position, 0.5f);
                                godCards[1].transform.localScale = new Vector3(1.25f, 1.2711865f, 1f);
                                godCards[1].transform.SetParent(otherCard);
                                Image theImage = godCards[1].GetComponent<Image>();
                                theImage.sprite = GetGameCardImage(bean.godcard);
                            }

                        }
                        cardGroup.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the start-of-game desk beans. deskData must have no more entries than the desk
        /// list.
        /// </summary>
        public void initOnlineGameDesks(List<DeskBean> deskData)
        {
            // deskData is in desk order: each desk takes its own bean's values.
            for (int i = 0; i < deskData.Count; i++)
            {
                initOnlineGameDesksState(deskData[i], desk[i]);
            }
        }

        /// <summary>
        /// Copies level, owner and cap flag into the desk's bean without creating floor models.
        /// Each call recreates the four per-level model lists empty and clears all highlights.
        /// </summary>
        private void initOnlineGameDesksState(DeskBean bean, GameObject theGo)
        {
            DeskControl deskControl = theGo.GetComponent<DeskControl>();
            deskControl.bean.floor = bean.floor;
            deskControl.bean.userid = bean.userid;
            deskControl.bean.iscap = bean.iscap;
            firstFloors = new List<GameObject>();
            secondFloors = new List<GameObject>();
            thirdFloors = new List<GameObject>();
            housetops = new List<GameObject>();
            cancelAllDeskHighLight();
        }


        /// <summary>
        /// 初始化移除建造师时的桌子高亮选择状态
        /// </summary>
        /// <param name="indexData">索引数据</param>
        private void handleDeskHighLightForFirstRound(List<int> indexData)
        {
            // Highlights every listed tile and makes it tappable, with no check of occupancy or
            // height. It serves start tiles and opposing-builder picks, whose tiles are occupied.
            foreach (int theInt in indexData)
            {
                GameObject thedesk = desk[theInt];
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();
                deskControl.GetComponent<Renderer>().material = highLightMaterial;
                deskControl.canPut = true;
            }
        }

        /// <summary>
        /// Highlights the allowed tiles of the builder at roleIndex. That builder's tile index, as
        /// a string, selects its list from the map. If the key is absent, the previous
        /// playerPossibleIndex is reused.
        /// </summary>
        private void handleHighLightDesk(Dictionary<string, List<int>> indexDic)
        {
            string indexKey = players[roleIndex].GetComponent<PlayerControl>().playerChooseIndex.ToString();

            if (indexDic.ContainsKey(indexKey))
            {
                playerPossibleIndex = indexDic[indexKey];
            }
            foreach (int theInt in playerPossibleIndex)
            {
                GameObject thedesk = desk[theInt];
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();
                // Occupied tiles are skipped, and the material depends on state. In any other
                // state the tile becomes tappable with its material unchanged.
                if (!deskControl.hasRole)
                {
                    if (state == GameState.Move || state == GameState.PlayerTurn || state == GameState.MoveOther)
                    {
                        deskControl.GetComponent<Renderer>().material = moveRoleHighLightMaterial;
                    }
                    if (state == GameState.Build)
                    {
                        deskControl.GetComponent<Renderer>().material = highLightMaterial;
                    }
                    deskControl.canPut = true;
                }
            }
        }

        /// <summary>
        /// Highlights the tiles listed under key "-1" (entry tiles or cap tiles) with no occupancy
        /// check. Without that key, the previous playerPossibleIndex is used.
        /// </summary>
        private void handleHighLightDeskForBuildCap(Dictionary<string, List<int>> indexDic)
        {
            string indexKey = "-1";
            if (indexDic.ContainsKey(indexKey))
            {
                playerPossibleIndex = indexDic[indexKey];
            }
            foreach (int theInt in playerPossibleIndex)
            {
                GameObject thedesk = desk[theInt];
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();
                deskControl.GetComponent<Renderer>().material = highLightMaterial;
                deskControl.canPut = true;
            }
        }

        /// <summary>
        /// Rebuilds every desk from the synced beans. The bean object itself is replaced, floor
        /// models are created up to its level, a cap is added if flagged, and an idle builder of
        /// the owning user is placed on it.
        /// </summary>
        private void SynOnlineDesks(List<DeskBean> trays)
        {
            for (int i = 0; i < desk.Count; i++)
            {

                GameObject theGo = desk[i];
                DeskControl theControl = theGo.GetComponent<DeskControl>();
                // Assumes each desk's deskIndex equals its position in the desk list.
                Transform deskTransform = (desk[theControl.deskIndex]).transform;
                theControl.bean = trays[desk.IndexOf(theGo)];

                // Levels are stacked from the bottom up; floor 2 creates both the first- and
                // second-floor models.
                switch (theControl.bean.floor)
                {
                    case 1:
                        {
                            buildMoveToDesk(theControl, 1);
                            break;
                        }
                    case 2:
                        {
                            buildMoveToDesk(theControl, 1);
                            buildMoveToDesk(theControl, 2);
                            break;
                        }
                    case 3:
                        {
                            buildMoveToDesk(theControl, 1);
                            buildMoveToDesk(theControl, 2);
                            buildMoveToDesk(theControl, 3);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                if (theControl.bean.iscap)
                {
                    GameObject floor = Instantiate(Prefab_housetops);
                    floor.transform.SetParent(deskTransform.GetChild(3).transform, false);
                    floor.transform.localScale = Vector3.zero;
                    floor.transform.DOScale(new Vector3(0.6f, 5f, 0.6f), 0);
                    // The cap holder, desk child 3, is moved to sit on the current top level, at
                    // local y -4.8, -4, -2 and 0.4 for levels 0 to 3. buildCap uses the same
                    // table.
                    switch (theControl.bean.floor)
                    {
                        case 0:
                            deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -4.8f, 0f);
                            floor.transform.position = deskTransform.GetChild(3).transform.position;
                            break;
                        case 1:
                            deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -4f, 0f);
                            floor.transform.position = deskTransform.GetChild(3).transform.position;
                            break;
                        case 2:
                            deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -2f, 0f);
                            floor.transform.position = deskTransform.GetChild(3).transform.position;
                            break;
                        case 3:
                            deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, 0.4f, 0f);
                            floor.transform.position = deskTransform.GetChild(3).transform.position;
                            break;
                        default:
                            break;
                    }
                }

                // A user id above 0 marks an occupied tile. The first idle builder of that user is
                // placed and the loop stops, so a user's two tiles, in desk order, receive two
                // different builders.
                if (theControl.bean.userid > 0)
                {
                    foreach (GameObject theGO in players)
                    {
                        PlayerControl playerControl = theGO.GetComponent<PlayerControl>();
                        if (playerControl.bean.userid == theControl.bean.userid && playerControl.state == PlayerState.Idle)
                        {
                            // Heights above the desk are 0, 0.8, 1.6 and 2.3 for levels 0 to 3.
                            // The builder's state is set to the matching level so the movement
                            // rules see its height.
                            switch (theControl.bean.floor)
                            {
                                case 0:
                                    {
                                        playerControl.transform.position = deskTransform.position;
                                        playerControl.playerChooseIndex = theControl.deskIndex;
                                        playerControl.state = PlayerState.onDesk;
                                        theControl.hasRole = true;
                                        break;
                                    }
                                case 1:
                                    {

                                        playerControl.transform.position = new Vector3(deskTransform.position.x, deskTransform.position.y + 0.8f, deskTransform.position.z);
                                        playerControl.playerChooseIndex = theControl.deskIndex;
                                        playerControl.state = PlayerState.onFirstFloor;
                                        theControl.hasRole = true;
                                        break;
                                    }
                                case 2:
                                    {
                                        playerControl.transform.position = new Vector3(deskTransform.position.x, deskTransform.position.y + 1.6f, deskTransform.position.z);
                                        playerControl.playerChooseIndex = theControl.deskIndex;
                                        playerControl.state = PlayerState.onSecondFloor;
                                        theControl.hasRole = true;
                                        break;
                                    }
                                case 3:
                                    {
                                        playerControl.transform.position = new Vector3(deskTransform.position.x, deskTransform.position.y + 2.3f, deskTransform.position.z);
                                        playerControl.playerChooseIndex = theControl.deskIndex;
                                        playerControl.state = PlayerState.onThirdFloor;
                                        theControl.hasRole = true;
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                            break;
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Creates one level model on a desk without a visible grow animation. The model starts at
        /// zero scale, and a zero-length DOScale sets its size: 0.9, 0.8, 0.7 or 0.6 in x and z for
        /// levels 1 to 4.
        /// </summary>
        private void buildMoveToDesk(DeskControl theDesk, int floorLevel)
        {
            Transform deskTransform = (desk[theDesk.deskIndex]).transform;
            switch (floorLevel)
            {
                case 1:
                    {
                        GameObject floor = Instantiate(Prefab_firstFloors);
                        // Floor models carry a BuildingControl linked to the desk, so tapping a
                        // model counts as tapping its desk. Caps get no such link.
                        BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                        buildingCtrl.deskControl = theDesk;
                        buildingCtrl.clickCallback = clickDeskCallback;
                        floor.transform.SetParent(deskTransform.GetChild(0).transform, false);
                        floor.transform.position = deskTransform.GetChild(0).transform.position;
                        floor.transform.localScale = Vector3.zero;
                        floor.transform.DOScale(new Vector3(0.9f, 5f, 0.9f), 0);
                        break;
                    }
                case 2:
                    {
                        GameObject floor = Instantiate(Prefab_secondFloors);
                        BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                        buildingCtrl.deskControl = theDesk;
                        buildingCtrl.clickCallback = clickDeskCallback;
                        floor.transform.SetParent(deskTransform.GetChild(1).transform, false);
                        floor.transform.position = deskTransform.GetChild(1).transform.position;
                        floor.transform.localScale = Vector3.zero;
                        floor.transform.DOScale(new Vector3(0.8f, 5f, 0.8f), 0);
                        break;
                    }
                case 3:
                    {

                        GameObject floor = Instantiate(Prefab_thirdFloors);
                        BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                        buildingCtrl.deskControl = theDesk;
                        buildingCtrl.clickCallback = clickDeskCallback;
                        floor.transform.SetParent(deskTransform.GetChild(2).transform, false);
                        floor.transform.position = deskTransform.GetChild(2).transform.position;
                        floor.transform.localScale = Vector3.zero;
                        floor.transform.DOScale(new Vector3(0.7f, 5f, 0.7f), 0);
                        break;
                    }
                case 4:
                    {
                        GameObject floor = Instantiate(Prefab_housetops);
                        floor.transform.SetParent(deskTransform.GetChild(3).transform, false);
                        floor.transform.position = deskTransform.GetChild(3).transform.position;
                        floor.transform.localScale = Vector3.zero;
                        floor.transform.DOScale(new Vector3(0.6f, 5f, 0.6f), 0);
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        #region 点击效果
        /// <summary>
        /// 处理玩家角色选中后动作
        /// </summary>
        /// <param name="thePlayer">玩家动作控制器</param>
        private void clickRoleCallback(PlayerControl thePlayer)
        {
            // Builder tap handler. It ignores History mode and the card and cap phases, marks the
            // tapped builder and plays that builder's sound. It then either prepares that
            // builder's targets or, in the forced-move and selection states, acts on an opposing
            // builder.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            if (state == GameState.BuildCap || state == GameState.RoughingCard || state == GameState.ChooseCard)
            {
                return;
            }
            // Only one selection marker (child 1) is visible at a time.
            foreach (GameObject player in players)
            {
                player.transform.GetChild(1).gameObject.SetActive(false);
            }
            thePlayer.transform.GetChild(1).gameObject.SetActive(true);

            // Builders 0 to 3 each have their own sound; builder 4 and any other index use
            // sounds[3].
            switch (thePlayer.playerIndex)
            {
                case 0:
                    audioPlayer.playSound(audioPlayer.sounds[6]);
                    break;
                case 1:
                    audioPlayer.playSound(audioPlayer.sounds[8]);
                    break;
                case 2:
                    audioPlayer.playSound(audioPlayer.sounds[7]);
                    break;
                case 3:
                    audioPlayer.playSound(audioPlayer.sounds[9]);
                    break;
                default:
                    audioPlayer.playSound(audioPlayer.sounds[3]);
                    break;
            }
            // In normal turn states, old highlights are cleared first, and the skill button is
            // hidden once a builder is picked.
            if (state != GameState.Wait && state != GameState.MoveOther && state != GameState.ChooseOtherRole)
            {
                cancelAllDeskHighLight();
                btn_useSkill.SetActive(false);
                if (thePlayer.isMe)
                {
                    if (roundNum == 1)
                    {
                        // Single-player placement: round 1 leaves canMove as it was.
                        // clickDeskCallback sets canMove false on each builder it places, so
                        // tapping an already placed builder shows the choose-another toast.
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            countChooseRolePosition(thePlayer);
                            if (thePlayer.canMove)
                            {
                                roleIndex = thePlayer.playerIndex;
                                handleAllDeskHighLight();
                                state = GameState.Move;
                            }
                            else
                            {
                                ShowToast("请选择另一名建造师");
                            }
                        }
                        else
                        {
                            // Online placement highlights the server's start tiles. Nothing
                            // happens until PRE_SETUP has filled playerPossibleIndex.
                            if (playerPossibleIndex != null && playerPossibleIndex.Count != 0)
                            {
                                roleIndex = thePlayer.playerIndex;
                                handleDeskHighLightForFirstRound(playerPossibleIndex);
                                state = GameState.Move;
                            }

                        }
                    }
                    else
                    {
                        // Single-player moves: countChooseRolePosition decides canMove from
                        // neighbour heights, and handleDeskHighLightMoveRole shows the tiles
                        // reachable from this builder's level.
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            countChooseRolePosition(thePlayer);
                            if (thePlayer.canMove)
                            {
                                roleIndex = thePlayer.playerIndex;
                                handleDeskHighLightMoveRole(thePlayer.playerChooseIndex);
                                state = GameState.Move;
                            }
                            else
                            {
                                ShowToast("请选择另一名建造师");
                            }
                        }
                        else
                        {
                            // Online moves and builds use the server map keyed by the builder's
                            // tile. A builder with no key, or with an empty list, cannot be
                            // chosen.
                            string indexKey = thePlayer.playerChooseIndex.ToString();

                            if (possibleMoveIndex != null && possibleMoveIndex.ContainsKey(indexKey))
                            {
                                playerPossibleIndex = possibleMoveIndex[indexKey];
                                if (playerPossibleIndex.Count != 0)
                                {
                                    if (state == GameState.Move)
                                    {
                                        roleIndex = thePlayer.playerIndex;
                                        handleHighLightDesk(possibleMoveIndex);
                                    }
                                    // In Build the tapped builder's list is highlighted as given,
                                    // so the local player may switch which builder builds within
                                    // the server's map.
                                    if (state == GameState.Build)
                                    {
                                        roleIndex = thePlayer.playerIndex;
                                        cancelAllDeskHighLight();
                                        handleDeskHighLightForFirstRound(playerPossibleIndex);
                                    }
                                }
                                else
                                {
                                    ShowToast("此建造师不可移动");
                                }
                            }
                            else
                            {
                                ShowToast("请选择另一名建造师");
                            }
                        }
                    }
                }
                else
                {
                    ShowToast("请选择自己的建造师");
                }
            }
            else if (state == GameState.MoveOther)
            {
                // Forced move: only opposing builders still marked canMove and keyed in the server
                // map can be picked. clickDeskCallback clears canMove after each move, so each
                // builder moves at most once.
                if (thePlayer.isMe)
                {
                    ShowToast("请选择对方的建造师");
                }
                else
                {
                    if (thePlayer.canMove)
                    {
                        string indexKey = thePlayer.playerChooseIndex.ToString();
                        if (possibleMoveIndex != null && possibleMoveIndex.ContainsKey(indexKey))
                        {
                            playerPossibleIndex = possibleMoveIndex[indexKey];
                            if (playerPossibleIndex.Count != 0)
                            {
                                roleIndex = thePlayer.playerIndex;
                                handleHighLightDesk(possibleMoveIndex);
                            }
                        }
                        else
                        {
                            ShowToast("请选择另一名建造师");
                        }
                    }
                    else
                    {
                        ShowToast("请选择另一名建造师");
                    }
                }
            }
            else if (state == GameState.ChooseOtherRole)
            {
                if (thePlayer.isMe)
                {
                    ShowToast("请选择对方的建造师");
                }
                else
                {
                    // Selection: the tapped opposing builder's tile must appear in the server's
                    // list.
                    if (playerPossibleIndex != null && playerPossibleIndex.Contains(thePlayer.playerChooseIndex))
                    {

                        cancelAllDeskHighLight();
                        ExtraDataBean extraDataBean = new ExtraDataBean();
                        extraDataBean.usedgodcard = currentGodCardId;
                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        dictionary.Add("positionindex", thePlayer.playerChooseIndex);
                        dictionary.Add("userid", NetManager.Instance().userData.userid);
                        dictionary.Add("extra", extraDataBean);
                        // With card 55 the builder is removed: the message is sent, then the
                        // builder is hidden and its tile freed locally at once. Any other card
                        // sends a plain selection.
                        if (currentGodCardId == 55)
                        {
                            sendMessage(ReceiveMessageType.MessageType_REMOVE_BUILDER, dictionary);
                            thePlayer.transform.gameObject.SetActive(false);
                            desk[thePlayer.playerChooseIndex].GetComponent<DeskControl>().bean.userid = -1;
                            desk[thePlayer.playerChooseIndex].GetComponent<DeskControl>().hasRole = false;
                        }
                        else
                        {
                            sendMessage(ReceiveMessageType.MessageType_SELECT_BUILDER, dictionary);
                        }
                        InvokeCompleteMessage(0);
                    }
                    else
                    {
                        ShowToast("请选择另一名建造师");
                    }
                }
            }
            else
            {
                ShowToast("还没轮到你");
            }
        }

        /// <summary>
        /// 设定规则高亮材质
        /// </summary>
        /// <param name="deskIndex">角色操作地图格子的索引</param>
        private void handleDeskHighLight(int deskIndex)
        {
            // Single-player helper that highlights every free, uncapped neighbour of a tile, with
            // no height rule. putRoleToDesk calls it after each single-player move so the
            // following build finds tappable neighbours.
            GameObject thedesk = desk[deskIndex];
            DeskControl deskControl = thedesk.GetComponent<DeskControl>();

            foreach (int theInt in deskControl.neighborResult)
            {
                GameObject theDesk = desk[theInt];
                DeskControl theDeskControl = theDesk.GetComponent<DeskControl>();
                if (!theDeskControl.hasRole && !theDeskControl.bean.iscap)
                {
                    theDeskControl.GetComponent<Renderer>().material = highLightMaterial;
                    theDesk.GetComponent<DeskControl>().canPut = true;
                }
            }
        }

        private void handleDeskHighLightMoveRole(int deskIndex)
        {
            // Highlights free, uncapped neighbours reachable from the level of the builder at
            // roleIndex. From the ground, or not yet placed, it allows levels 0 and 1; from level
            // 1, any level but 3; from level 2, any level. A builder on level 3 gets none.
            GameObject thedesk = desk[deskIndex];
            DeskControl deskControl = thedesk.GetComponent<DeskControl>();
            PlayerControl roleControl = players[roleIndex].GetComponent<PlayerControl>();
            foreach (int theInt in deskControl.neighborResult)
            {
                GameObject theDesk = desk[theInt];
                DeskControl theDeskControl = theDesk.GetComponent<DeskControl>();
                if (!theDeskControl.hasRole && !theDeskControl.bean.iscap)
                {
                    // Example: a ground builder next to tiles at levels 0, 1 and 2 gets only the
                    // first two highlighted.
                    if (((roleControl.state == PlayerState.Idle || roleControl.state == PlayerState.onDesk) && theDeskControl.bean.floor != 2 && theDeskControl.bean.floor != 3))
                    {
                        theDeskControl.GetComponent<Renderer>().material = moveRoleHighLightMaterial;
                        theDeskControl.GetComponent<DeskControl>().canPut = true;
                    }
                    else if (roleControl.state == PlayerState.onFirstFloor && theDeskControl.bean.floor != 3)
                    {

                        theDeskControl.GetComponent<Renderer>().material = moveRoleHighLightMaterial;
                        theDeskControl.GetComponent<DeskControl>().canPut = true;
                    }
                    else if (roleControl.state == PlayerState.onSecondFloor)
                    {
                        theDeskControl.GetComponent<Renderer>().material = moveRoleHighLightMaterial;
                        theDeskControl.GetComponent<DeskControl>().canPut = true;
                    }
                }
            }
        }

        /// <summary>
        /// 移动角色时，判断可移动的地块
        /// </summary>
        /// <param name="thePlayer">玩家角色控制器</param>
        private void countChooseRolePosition(PlayerControl thePlayer)
        {
            // Fills the four move lists the single-player AI reads and sets canMove. Round 1 lists
            // every free ground tile as a start tile and leaves canMove unchanged.
            AIMoveToDesk = new List<int>();
            AIMoveFirstFloor = new List<int>();
            AIMoveSecondFloor = new List<int>();
            AIMoveThirdFloor = new List<int>();
            if (roundNum == 1)
            {
                foreach (GameObject theGO in desk)
                {
                    DeskControl theDeskControl = theGO.GetComponent<DeskControl>();
                    if (theDeskControl.bean.floor == 0 && !theDeskControl.hasRole)
                    {
                        AIMoveToDesk.Add(theDeskControl.deskIndex);
                    }
                }
            }
            else
            {
                AIMoveToDesk = new List<int>();
                DeskControl deskControl = desk[thePlayer.playerChooseIndex].GetComponent<DeskControl>();

                // In later rounds, free neighbours are sorted by level using the same climb limits
                // as handleDeskHighLightMoveRole.
                for (int i = 0; i < deskControl.neighborResult.Count; i++)
                {
                    DeskControl theDeskControl = desk[deskControl.neighborResult[i]].GetComponent<DeskControl>();
                    PlayerControl playerControl = thePlayer.GetComponent<PlayerControl>();
                    if (playerControl.state == PlayerState.Idle || playerControl.state == PlayerState.onDesk)
                    {
                        if (theDeskControl.bean.floor == 0 && !theDeskControl.hasRole)
                        {
                            AIMoveToDesk.Add(theDeskControl.deskIndex);
                        }
                        else if (theDeskControl.bean.floor == 1 && !theDeskControl.hasRole)
                        {
                            AIMoveFirstFloor.Add(theDeskControl.deskIndex);
                        }
                    }
                    else if (playerControl.state == PlayerState.onFirstFloor)
                    {
                        if (theDeskControl.bean.floor == 0 && !theDeskControl.hasRole)
                        {
                            AIMoveToDesk.Add(theDeskControl.deskIndex);
                        }
                        else if (theDeskControl.bean.floor == 1 && !theDeskControl.hasRole)
                        {

                            AIMoveFirstFloor.Add(theDeskControl.deskIndex);
                        }
                        else if (theDeskControl.bean.floor == 2 && !theDeskControl.hasRole)
                        {
                            AIMoveSecondFloor.Add(theDeskControl.deskIndex);
                        }
                    }
                    else if (playerControl.state == PlayerState.onSecondFloor)
                    {
                        if (theDeskControl.bean.floor == 0 && !theDeskControl.hasRole)
                        {
                            AIMoveToDesk.Add(theDeskControl.deskIndex);
                        }
                        else if (theDeskControl.bean.floor == 1 && !theDeskControl.hasRole)
                        {
                            AIMoveFirstFloor.Add(theDeskControl.deskIndex);
                        }
                        else if (theDeskControl.bean.floor == 2 && !theDeskControl.hasRole)
                        {
                            AIMoveSecondFloor.Add(theDeskControl.deskIndex);
                        }
                        else if (!theDeskControl.bean.iscap && !theDeskControl.hasRole && theDeskControl.bean.floor == 3)
                        {
                            AIMoveThirdFloor.Add(theDeskControl.deskIndex);
                        }
                    }
                }

                //假如行动不能，此玩家行动结束
                if (AIMoveToDesk.Count + AIMoveFirstFloor.Count + AIMoveSecondFloor.Count + AIMoveThirdFloor.Count == 0)
                {
                    // Example: a builder on level 1 whose neighbours are all occupied or at level
                    // 3 gets four empty lists, so canMove becomes false.
                    thePlayer.canMove = false;
                }
                else
                {
                    thePlayer.canMove = true;
                }
            }
        }

        /// <summary>
        /// 处理游戏桌选中后的动作
        /// </summary>
        /// <param name="theDesk">游戏桌控制器</param>
        private void clickDeskCallback(DeskControl theDesk)
        {
            // Desk tap handler. It acts only on tiles that a highlight flagged canPut, and clears
            // that flag at the end.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            // All desk colliders go off at once, so further taps are ignored while this one is
            // handled. Update turns them back on next frame if it is still the local player's
            // turn.
            handleDeskCanNotPut();
            if (theDesk.canPut)
            {
                if (state == GameState.Move)
                {
                    // Round 1 is placement: the builder goes onto the tile, and the turn ends only
                    // once both local builders have left the Idle state.
                    if (roundNum == 1)
                    {

                        putRoleToDesk(players[roleIndex], theDesk, () =>
                        {
                            // In single-player mode, builders 0 and 1 are the human pair. Once
                            // both are placed, canMove is restored for later rounds and nextTurn
                            // hands over to the AI.
                            if (GameSettingControl.Instance().mode == GameMode.Single)
                            {
                                if (turnSeat == meSeat)
                                {
                                    PlayerControl playerControl_first = players[0].GetComponent<PlayerControl>();
                                    PlayerControl playerControl_second = players[1].GetComponent<PlayerControl>();
                                    if (playerControl_first.state != PlayerState.Idle)
                                    {
                                        playerControl_first.canMove = false;
                                    }
                                    if (playerControl_second.state != PlayerState.Idle)
                                    {
                                        playerControl_second.canMove = false;
                                    }

                                    if (playerControl_first.state != PlayerState.Idle && playerControl_second.state != PlayerState.Idle)
                                    {
                                        state = GameState.Wait;
                                        nextTurn();
                                        cancelAllDeskHighLight();
                                        playerControl_first.canMove = true;
                                        playerControl_second.canMove = true;
                                        ShowToast("等待AI执行第一轮");
                                    }
                                    else
                                    {
                                        state = GameState.PlayerTurn;
                                        ShowToast("请移动另一位建造师");
                                    }
                                }
                            }
                            else
                            {
                                if (turnSeat == meSeat)
                                {
                                    // Online, the local pair is every builder marked isMe, so at
                                    // least two must exist. Once both are placed, one SETUP
                                    // message reports the two tiles.
                                    List<PlayerControl> playerControlsList = new List<PlayerControl>();
                                    foreach (GameObject thePlayer in players)
                                    {
                                        PlayerControl theControl = thePlayer.GetComponent<PlayerControl>();
                                        if (theControl.isMe)
                                        {
                                            playerControlsList.Add(theControl);
                                        }
                                    }

                                    PlayerControl playerControl_first = playerControlsList[0];
                                    PlayerControl playerControl_second = playerControlsList[1];

                                    if (playerControl_first.state != PlayerState.Idle)
                                    {
                                        playerControl_first.canMove = false;
                                    }
                                    if (playerControl_second.state != PlayerState.Idle)
                                    {
                                        playerControl_second.canMove = false;
                                    }


                                    if (playerControl_first.state != PlayerState.Idle && playerControl_second.state != PlayerState.Idle)
                                    {
                                        state = GameState.Wait;
                                        cancelAllDeskHighLight();

                                        playerControl_first.canMove = true;
                                        playerControl_second.canMove = true;
                                        ShowToast("等待其他玩家操作");
                                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                                        dictionary.Add("positionindex", playerControl_first.playerChooseIndex);
                                        dictionary.Add("positionindex1", playerControl_second.playerChooseIndex);
                                        dictionary.Add("userid", NetManager.Instance().userData.userid);

                                        sendMessage(ReceiveMessageType.MessageType_SETUP, dictionary);
                                    }
                                    else
                                    {
                                        state = GameState.PlayerTurn;
                                        ShowToast("请移动另一位建造师");
                                    }
                                }
                            }

                        });
                    }
                    else
                    {//轮到玩家操作

                        // Later rounds move the builder at roleIndex. playerFromIndex keeps the
                        // tile it leaves, both for the MOVE message and for the rollback in
                        // ACTION_REFUSE.
                        playerFromIndex = players[roleIndex].GetComponent<PlayerControl>().playerChooseIndex;
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            // JudgePutRole re-checks height and occupancy. After the move all
                            // builder colliders go off, so only the build tap remains.
                            if (JudgePutRole(players[roleIndex], theDesk))
                            {
                                putRoleToDesk(players[roleIndex], theDesk, () =>
                                {
                                    state = GameState.Build;
                                    foreach (GameObject thePlayer in players)
                                    {
                                        PlayerControl pc = thePlayer.GetComponent<PlayerControl>();
                                        pc.GetComponent<BoxCollider>().enabled = false;
                                    }
                                });
                            }
                            else
                            {
                                ShowToast("不可移动至此位置");
                            }
                        }
                        else
                        {
                            // Online moves are not checked locally; a server refusal is undone in
                            // ACTION_REFUSE. The MOVE message is sent only after the move
                            // animation ends.
                            audioPlayer.playSound(audioPlayer.sounds[10]);
                            putRoleToDesk(players[roleIndex], theDesk, () =>
                            {
                                // After a skill use, the move carries the card id in extra and the
                                // skill flag is cleared, so the next action is plain.
                                if (isUseAbility)
                                {
                                    ExtraDataBean extraDataBean = new ExtraDataBean();
                                    extraDataBean.usedgodcard = currentGodCardId;
                                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                                    dictionary.Add("fromindex", playerFromIndex);
                                    dictionary.Add("positionindex", theDesk.deskIndex);
                                    dictionary.Add("userid", NetManager.Instance().userData.userid);
                                    dictionary.Add("extra", extraDataBean);
                                    sendMessage(ReceiveMessageType.MessageType_MOVE, dictionary);
                                    isUseAbility = false;
                                    state = GameState.Wait;
                                }
                                else
                                {
                                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                                    dictionary.Add("fromindex", playerFromIndex);
                                    dictionary.Add("positionindex", theDesk.deskIndex);
                                    dictionary.Add("userid", NetManager.Instance().userData.userid);
                                    sendMessage(ReceiveMessageType.MessageType_MOVE, dictionary);
                                }
                                InvokeCompleteMessage(0);
                                state = GameState.Wait;
                            });
                        }
                        cancelAllDeskHighLight();
                    }

                }
                else if (state == GameState.Build)
                {
                    // Single-player build: a refused build means a supply limit was passed, and
                    // that ends the game.
                    if (GameSettingControl.Instance().mode == GameMode.Single)
                    {
                        if (JudgePutBuild(players[roleIndex], theDesk))
                        {
                            putBuildToDesk(theDesk, () =>
                            {
                                nextTurn();
                            });
                        }
                        else
                        {
                            ShowToast("所建的建筑数已达上限");
                            if (turnSeat == meSeat)
                            {
                                // Setting turnSeat to meSeat + 1 makes showGameResult report the
                                // computer as winner; meSeat 0 gives turnSeat 1.
                                turnSeat = meSeat + 1;
                            }
                            showGameResult(null);
                        }

                    }
                    else
                    {//轮到玩家操作
                        // Online build: currentBuildDeskIndex is kept for cancelLastBuildAction in
                        // case the server refuses.
                        currentBuildDeskIndex = theDesk.deskIndex;
                        playerFromIndex = players[roleIndex].GetComponent<PlayerControl>().playerChooseIndex;
                        putBuildToDesk(theDesk, () =>
                        {

                            if (isUseAbility)
                            {
                                ExtraDataBean extraDataBean = new ExtraDataBean();
                                extraDataBean.usedgodcard = currentGodCardId;
                                extraDataBean.selectedindex = playerFromIndex;
                                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                                dictionary.Add("positionindex", theDesk.deskIndex);
                                dictionary.Add("userid", NetManager.Instance().userData.userid);
                                dictionary.Add("extra", extraDataBean);
                                sendMessage(ReceiveMessageType.MessageType_BUILD, dictionary);
                                isUseAbility = false;
                                state = GameState.Wait;
                            }
                            else
                            {
                                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                                dictionary.Add("positionindex", theDesk.deskIndex);
                                dictionary.Add("userid", NetManager.Instance().userData.userid);
                                sendMessage(ReceiveMessageType.MessageType_BUILD, dictionary);
                                state = GameState.Wait;
                            }
                            // The cached counts drop by one for the level just placed, read after
                            // the build. A tile that became level 1 or 2 spends a piece of that
                            // level, one that became level 3 without a cap spends a third-floor
                            // piece, and a cap spends a cap. Building on a level-2 tile gives
                            // floor 3 with no cap, so floor3count drops.
                            switch (theDesk.bean.floor)
                            {
                                case 1:
                                    floor1count--;
                                    break;
                                case 2:
                                    floor2count--;
                                    break;
                                default:
                                    break;
                            }
                            if (theDesk.bean.floor == 3 && !theDesk.bean.iscap)
                            {
                                floor3count--;
                            }
                            if (theDesk.bean.iscap)
                            {
                                capcount--;
                            }
                            InvokeCompleteMessage(0);
                        });
                        cancelAllDeskHighLight();
                    }

                }
                else if (state == GameState.BuildCap)
                {
                    // Cap placement; the rules depend on the card being used.
                    currentBuildDeskIndex = theDesk.deskIndex;

                    // Card 54 needs at least two caps. The first tap is stored and that tile
                    // greyed out. The second tap builds both caps locally, lowers capcount by 2
                    // and sends BUILD_CAP.
                    if (currentGodCardId == 54)
                    {
                        if (capcount < 2)
                        {
                            ShowToast("屋顶数量不足！");
                            InvokeCompleteMessage(0);
                            return;
                        }
                        if (deskIndexsForBuildCap.Count < 2)
                        {
                            deskIndexsForBuildCap.Add(currentBuildDeskIndex);
                        }
                        if (deskIndexsForBuildCap.Count == 1)
                        {
                            desk[deskIndexsForBuildCap[0]].GetComponent<DeskControl>().canPut = false;
                            desk[deskIndexsForBuildCap[0]].GetComponent<Renderer>().material = defaultMaterial;
                        }
                        if (deskIndexsForBuildCap.Count == 2)
                        {
                            btn_useSkill.SetActive(false);
                            btn_endRound.SetActive(false);
                            buildCap(deskIndexsForBuildCap);
                            capcount -= deskIndexsForBuildCap.Count;
                            Dictionary<string, object> dictionary = new Dictionary<string, object>();
                            ExtraDataBean extraDataBean = new ExtraDataBean();
                            extraDataBean.usedgodcard = currentGodCardId;
                            dictionary.Add("positionindexs", deskIndexsForBuildCap);
                            dictionary.Add("userid", NetManager.Instance().userData.userid);
                            dictionary.Add("extra", extraDataBean);
                            sendMessage(ReceiveMessageType.MessageType_BUILD_CAP, dictionary);
                            cancelAllDeskHighLight();
                            InvokeCompleteMessage(0);
                        }
                        else
                        {
                            InvokeCompleteMessage(0);
                            return;
                        }
                    }
                    else if (currentGodCardId == 50)
                    {
                        // Card 50: each tap only stores the tile and greys it out.
                        // clickEndRoundButton places and sends the caps after checking the total
                        // against capcount.
                        deskIndexsForBuildCap.Add(currentBuildDeskIndex);
                        theDesk.canPut = false;
                        theDesk.GetComponent<Renderer>().material = defaultMaterial;
                    }
                    else
                    {
                        // Any other card returns without handling the tap, so the canPut reset at
                        // the end of this method is skipped.
                        return;
                    }
                }
                else if (state == GameState.MoveOther)
                {
                    // Forced move: the opposing builder at roleIndex moves to the tapped tile, and
                    // the move is recorded in otherBeanList.
                    Transform deskTransform = (desk[theDesk.deskIndex]).transform;
                    GameObject thePlayer = players[roleIndex];
                    PlayerControl thePlayerControl = thePlayer.GetComponent<PlayerControl>();
                    playerFromIndex = thePlayerControl.playerChooseIndex;

                    theDesk.canPut = false;
                    theDesk.GetComponent<Renderer>().material = defaultMaterial;
                    moveOtherBean theBean = new moveOtherBean();
                    theBean.fromindex = playerFromIndex;
                    theBean.positionindex = theDesk.deskIndex;
                    otherBeanList.Add(theBean);
                    putRoleToDesk(thePlayer, theDesk, () =>
                    {
                        thePlayerControl.canMove = false;

                    });

                    // Once as many moves are recorded as the server map has keys, they are all
                    // sent as MOVE_OTHER. The player can also send fewer through the end-round
                    // button.
                    if (possibleMoveIndex.Count == otherBeanList.Count)
                    {
                        ExtraDataBean extraDataBean = new ExtraDataBean();
                        extraDataBean.usedgodcard = currentGodCardId;
                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        btn_endRound.SetActive(false);
                        dictionary.Add("moveinfos", otherBeanList);
                        dictionary.Add("userid", NetManager.Instance().userData.userid);
                        dictionary.Add("extra", extraDataBean);
                        sendMessage(ReceiveMessageType.MessageType_MOVE_OTHER, dictionary);
                        InvokeCompleteMessage(0);
                    }
                }
            }
            // Clears the tapped tile's flag on every path that reaches this line.
            theDesk.canPut = false;
        }

        private void clickCardCallback(CardControl theCard)
        {
            // Card tap handler. During any pick phase it closes both info popups and types the
            // tapped card's description into cardGroup child 1 over 0.8 seconds.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            if (state == GameState.RoughingCard || state == GameState.ChooseCard || state == GameState.checkCardInfo)
            {
                audioPlayer.playSound(audioPlayer.sounds[4]);
                playerInfos[0].transform.GetChild(7).gameObject.SetActive(false);
                playerInfos[1].transform.GetChild(9).gameObject.SetActive(false);
                Text text = cardGroup.transform.GetChild(1).GetChild(0).GetComponent<Text>();

                // Descriptions are keyed by card id 46 to 55; any other id clears the text.
                switch (theCard.bean.id)
                {
                    case 46:
                        text.DOText("七窍\t 【在你的回合开始时】移动前额外获得一次建造机会。", 0.8f);
                        break;
                    case 47:
                        text.DOText("魅惑\t 【在你的回合结束时】如果可能的话，指定一名敌方建造师下一回合必须在你的临近区域内结束他的回合。", 0.8f);
                        break;
                    case 48:
                        text.DOText("土遁\t 【在你的回合开始时】你的建造师想移动几步都可以。", 0.8f);
                        break;
                    case 49:
                        text.DOText("飞行\t 【在你的回合开始时】你的建造师可以一次往上爬两层的高度。", 0.8f);
                        break;
                    case 50:
                        text.DOText("镇压\t 【在你的回合结束时】让你的两位建造师在任意高度建造任意数量的楼顶。", 0.8f);
                        break;
                    case 51:
                        text.DOText("恶犬\t 【在你的回合开始时】放弃你的一个正常回合，将额外的那位建造师放在任意一个未被占领的地面上，接着执行建造行动。", 0.8f);
                        break;
                    case 52:
                        text.DOText("抽筋\t 【在你的回合结束时】移除你没移动的那位建造师临近区域内的对手建造师脚下的楼层。", 0.8f);
                        break;
                    case 53:
                        text.DOText("喝退\t 【在你的回合开始时】强迫你邻近区域内任意数量的对手建造师移动到未被占领的图板角落。", 0.8f);
                        break;
                    case 54:
                        text.DOText("封印\t 【在你的回合结束时】在未被占领的任意位置上盖最多2个楼顶。", 0.8f);
                        break;
                    case 55:
                        text.DOText("陷害\t 【在你的回合结束时】当你的建造师刚好比临近区域内的对方建造师低两个楼层时，你可以把其中一位对方建造师移出游戏。", 0.8f);
                        break;
                    default:
                        text.text = string.Empty;
                        break;
                }

            }
            // Only the player picking in their own pick phase arms a confirm button.
            // choosedCardIndex becomes the card's index for indexes 0 to 9 and stays unchanged for
            // any other.
            if ((state == GameState.RoughingCard && turnSeat == meSeat) || (state == GameState.ChooseCard && turnSeat == meSeat))
            {
                switch (theCard.index)
                {
                    case 0:
                        showConfirmButton(0);
                        choosedCardIndex = 0;
                        break;
                    case 1:
                        showConfirmButton(1);
                        choosedCardIndex = 1;
                        break;
                    case 2:
                        showConfirmButton(2);
                        choosedCardIndex = 2;
                        break;
                    case 3:
                        showConfirmButton(3);
                        choosedCardIndex = 3;
                        break;
                    case 4:
                        showConfirmButton(4);
                        choosedCardIndex = 4;
                        break;
                    case 5:
                        showConfirmButton(5);
                        choosedCardIndex = 5;
                        break;
                    case 6:
                        showConfirmButton(6);
                        choosedCardIndex = 6;
                        break;
                    case 7:
                        showConfirmButton(7);
                        choosedCardIndex = 7;
                        break;
                    case 8:
                        showConfirmButton(8);
                        choosedCardIndex = 8;
                        break;
                    case 9:
                        showConfirmButton(9);
                        choosedCardIndex = 9;
                        break;

                }
                audioPlayer.playSound(audioPlayer.sounds[4]);
            }
        }

        private void longTapCard(CardControl theCard)
        {
            // A long press outside the pick phases shows the info popup for a card matching the
            // local or the opposing hero card id.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (state != GameState.RoughingCard && state != GameState.ChooseCard)
            {
                if (theCard.bean.id == myGodCardId && myGodCardId > -1)
                {
                    showMyCardInfo(myGodCardId);
                }
                if (theCard.bean.id == otherGodCardId && otherGodCardId > -1)
                {
                    showOtherCardInfo(otherGodCardId);
                }
            }
        }

        private void touchCardOutside(CardControl theCard)
        {
            // Hides whichever popup belongs to the card touched outside, using the same id match
            // as longTapCard.
            if (theCard.bean.id == myGodCardId && myGodCardId > -1)
            {
                hideMyCardInfo();
            }
            if (theCard.bean.id == otherGodCardId && otherGodCardId > -1)
            {
                hideOtherCardInfo();
            }
        }

        /// <summary>
        /// Confirm handler for the card picks; it acts on the card at choosedCardIndex.
        /// </summary>
        public void clickConfirmButton()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[1]);
            if (state == GameState.RoughingCard)
            {
                // Two-card pick: the first confirm moves the card into slot 0 under cardGroup
                // child 2. The second moves it into slot 1 and sends both ids as SETUP_GOD. Any
                // further confirm does nothing.
                Transform transform = cardGroup.transform.GetChild(2);
                switch (theChoosedCards.Count)
                {
                    case 0:
                        godCards[choosedCardIndex].transform.DOMove(transform.transform.GetChild(0).position, 0.5f);
                        godCards[choosedCardIndex].transform.localScale= new Vector3(1.25f, 1.2711865f, 1f);
                        godCards[choosedCardIndex].transform.SetParent(transform.transform.GetChild(0), false);
                        theChoosedCards.Add(godCards[choosedCardIndex].transform.GetComponent<CardControl>().bean.id);
                        godCards[choosedCardIndex].transform.GetChild(1).GetComponent<Button>().interactable = false;
                        godCards[choosedCardIndex].transform.GetChild(1).gameObject.SetActive(false);
                        break;
                    case 1:
                        godCards[choosedCardIndex].transform.DOMove(transform.transform.GetChild(1).position, 0.5f);
                        godCards[choosedCardIndex].transform.localScale= new Vector3(1.25f, 1.2711865f, 1f);
                        godCards[choosedCardIndex].transform.SetParent(transform.transform.GetChild(1), false);
                        theChoosedCards.Add(godCards[choosedCardIndex].transform.GetComponent<CardControl>().bean.id);
                        cardGroup.transform.GetChild(0).gameObject.SetActive(false);
                        godCards[choosedCardIndex].transform.GetChild(1).gameObject.SetActive(false);

                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        dictionary.Add("selectedgodcards", theChoosedCards);
                        dictionary.Add("userid", NetManager.Instance().userData.userid);
                        sendMessage(ReceiveMessageType.MessageType_SETUP_GOD, dictionary);
                        // turnSeat -1 no longer equals meSeat, so Update stops treating this as
                        // the local player's turn.
                        turnSeat = -1;
                        cardGroup.transform.GetChild(1).gameObject.SetActive(false);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // One-card pick: the confirmed card moves to the local panel slot, playerInfos[1]
                // child 5, and the remaining card to the opponent slot, playerInfos[0] child 5.
                Transform transform = playerInfos[1].transform.GetChild(5);
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                godCards[choosedCardIndex].transform.DOMove(transform.position, 0.5f);
                godCards[choosedCardIndex].transform.GetChild(1).gameObject.SetActive(false);
                godCards[choosedCardIndex].transform.SetParent(transform);

                int theNum = godCards[choosedCardIndex].GetComponent<CardControl>().bean.id;

                // Example: with theChoosedCards [47, 52] and the card showing 52 confirmed, entry
                // 1 is removed and 47 remains for the opponent.
                if (theNum == theChoosedCards[0])
                {
                    theChoosedCards.RemoveAt(0);
                }
                else
                {
                    theChoosedCards.RemoveAt(1);
                }

                Transform transform1 = playerInfos[0].transform.GetChild(5);
                GameObject theFinallyGO = null;

                foreach (GameObject theGo in godCards)
                {
                    CardControl cardControl = theGo.GetComponent<CardControl>();
                    if (cardControl.bean.id == theChoosedCards[0])
                    {
                        theFinallyGO = theGo;
                        break;
                    }
                }
                theFinallyGO.transform.DOMove(transform1.position, 0.5f);
                theFinallyGO.transform.GetChild(1).gameObject.SetActive(false);
                theFinallyGO.transform.SetParent(transform1);
                cardGroup.SetActive(false);
                transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                theFinallyGO.transform.GetChild(1).gameObject.SetActive(false);
                // SELECT_GOD names the kept card, the leftover card and the opponent as its
                // receiver, which is what the SELECT_GOD branch reads.
                dictionary.Add("godcard", godCards[choosedCardIndex].transform.GetComponent<CardControl>().bean.id);
                dictionary.Add("userid", NetManager.Instance().userData.userid);
                dictionary.Add("finallygodcard", theChoosedCards[0]);
                dictionary.Add("finallyuserid", otherUserid);
                sendMessage(ReceiveMessageType.MessageType_SELECT_GOD, dictionary);
                myGodCardId = godCards[choosedCardIndex].transform.GetComponent<CardControl>().bean.id;
                otherGodCardId = theChoosedCards[0];
            }
        }

        /// <summary>
        /// Shows only the tapped card's confirm button, child 1, and hides the rest.
        /// </summary>
        private void showConfirmButton(int cardIndex)
        {
            for (int i = 0; i < godCards.Count; i++)
            {
                godCards[i].transform.GetChild(1).gameObject.SetActive(false);
            }
            godCards[cardIndex].transform.GetChild(1).gameObject.SetActive(true);
        }

        /// <summary>
        /// Puts one card back into the pool at cardGroup child 0 at once, at pool scale (130, 200,
        /// 1), and clears every confirmed pick.
        /// </summary>
        private void recoverCardPosition(int cardIndex)
        {
            GameObject cc=godCards[cardIndex];
            cc.transform.GetChild(1).gameObject.SetActive(false);
            Transform t = cardGroup.transform.GetChild(0);
            cc.transform.DOMove(t.position, 0);
            cc.transform.localScale = new Vector3(130, 200, 1);
            cc.transform.SetParent(t.transform);
            theChoosedCards.Clear();
        }

        public void clickUseSkillButton()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            // Marks the skill as in use, so the next MOVE or BUILD from clickDeskCallback carries
            // the card id.
            isUseAbility = true;
            state = GameState.UseAbility;
            audioPlayer.playSound(audioPlayer.sounds[13]);
            cancelAllDeskHighLight();
            btn_useSkill.SetActive(false);

            // For cards 46, 48, 49, 51 and 53, the stored godAction is replayed locally through
            // ReceiveBMessage. Other cards tell the server with USE_GOD_CARD, and every card
            // except 47, 52 and 55 also gets the end-round button.
            if (currentGodCardId == 46 || currentGodCardId == 48 || currentGodCardId == 49 || currentGodCardId == 53 || currentGodCardId == 51)
            {
                ReceiveBMessage(godAction);
            }
            else
            {
                if (currentGodCardId == 47 || currentGodCardId == 52 || currentGodCardId == 55)
                {
                    btn_endRound.SetActive(false);
                }
                else
                {
                    btn_endRound.SetActive(true);
                }
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                ExtraDataBean extraDataBean = new ExtraDataBean();
                extraDataBean.usedgodcard = currentGodCardId;
                dictionary.Add("isusegodcard", true);
                dictionary.Add("userid", NetManager.Instance().userData.userid);
                sendMessage(ReceiveMessageType.MessageType_USE_GOD_CARD, dictionary);
            }

        }
        /// <summary>
        /// 结束回合按钮
        /// </summary>
        public void clickEndRoundButton()
        {
            // End-round handler: it either commits what the skill collected or declines the skill.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[1]);
            btn_endRound.SetActive(false);
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            ExtraDataBean extraDataBean = new ExtraDataBean();
            extraDataBean.usedgodcard = currentGodCardId;
            if (currentGodCardId == 50 || currentGodCardId == 54)
            {
                // Cards 50 and 54 commit their stored cap tiles when there is at least one and no
                // more than capcount. With capcount 1 and two tiles stored, the skill is declined
                // and the shortage toast appears.
                if (deskIndexsForBuildCap != null && deskIndexsForBuildCap.Count > 0 && deskIndexsForBuildCap.Count <= capcount)
                {
                    buildCap(deskIndexsForBuildCap);
                    capcount -= deskIndexsForBuildCap.Count;
                    dictionary.Add("positionindexs", deskIndexsForBuildCap);
                    dictionary.Add("userid", NetManager.Instance().userData.userid);
                    dictionary.Add("extra", extraDataBean);
                    sendMessage(ReceiveMessageType.MessageType_BUILD_CAP, dictionary);
                    cancelAllDeskHighLight();
                }
                else
                {
                    dictionary.Add("isusegodcard", false);
                    dictionary.Add("userid", NetManager.Instance().userData.userid);
                    sendMessage(ReceiveMessageType.MessageType_USE_GOD_CARD, dictionary);
                    btn_useSkill.SetActive(false);
                    cancelAllDeskHighLight();
                    if (deskIndexsForBuildCap != null && deskIndexsForBuildCap.Count > 0 && deskIndexsForBuildCap.Count > capcount)
                    {
                        ShowToast("屋顶数量不足！");
                    }
                }
            }
            else if (currentGodCardId == 53)
            {
                // Card 53 sends whatever forced moves were recorded, possibly none.
                dictionary.Add("moveinfos", otherBeanList);
                dictionary.Add("userid", NetManager.Instance().userData.userid);
                dictionary.Add("extra", extraDataBean);
                sendMessage(ReceiveMessageType.MessageType_MOVE_OTHER, dictionary);
            }
            else
            {
                // Every other card declines the skill.
                dictionary.Add("isusegodcard", false);
                dictionary.Add("userid", NetManager.Instance().userData.userid);
                sendMessage(ReceiveMessageType.MessageType_USE_GOD_CARD, dictionary);
                btn_useSkill.SetActive(false);
            }
        }

        /// <summary>
        /// 通过索引建立屋顶
        /// </summary>
        /// <param name="buildCapIndexs"></param>
        private void buildCap(List<int> buildCapIndexs)
        {
            // Adds a cap on each listed tile and flags it capped. The holder is lifted to the
            // tile's current level with the same offsets SynOnlineDesks uses. Callers adjust
            // capcount themselves.
            foreach (int index in buildCapIndexs)
            {
                DeskControl theDesk = desk[index].GetComponent<DeskControl>();
                Transform deskTransform = (desk[index]).transform;
                GameObject floor = Instantiate(Prefab_housetops);
                floor.transform.SetParent(deskTransform.GetChild(3).transform, false);
                floor.transform.localScale = Vector3.zero;
                floor.transform.DOScale(new Vector3(0.6f, 5f, 0.6f), 0);
                switch (theDesk.bean.floor)
                {
                    case 0:
                        deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -4.8f, 0f);
                        floor.transform.position = deskTransform.GetChild(3).transform.position;
                        break;
                    case 1:
                        deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -4f, 0f);
                        floor.transform.position = deskTransform.GetChild(3).transform.position;
                        break;
                    case 2:
                        deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, -2f, 0f);
                        floor.transform.position = deskTransform.GetChild(3).transform.position;
                        break;
                    case 3:
                        deskTransform.GetChild(3).transform.localPosition = new Vector3(0f, 0.4f, 0f);
                        floor.transform.position = deskTransform.GetChild(3).transform.position;
                        break;
                    default:
                        break;
                }
                theDesk.bean.iscap = true;
            }
        }

        /// <summary>
        /// 通过索引移除建筑
        /// </summary>
        /// <param name="removeBuildIndexs"></param>
        private void removeBuildWithDeskIndex(List<int> removeBuildIndexs)
        {
            // Lowers each listed tile by one level by destroying its top floor model.
            foreach (int index in removeBuildIndexs)
            {
                DeskControl theDesk = desk[index].GetComponent<DeskControl>();
                int deskIndex = theDesk.deskIndex;

                switch (theDesk.bean.floor)
                {
                    // For levels 1 and 2, the builder on the tile is put back on the same tile so
                    // it drops to the new height. putRoleToDesk frees the tile before its checks,
                    // so the occupied tile is accepted.
                    case 1:
                        Destroy(desk[theDesk.deskIndex].transform.GetChild(0).GetChild(0).gameObject);
                        theDesk.bean.floor = 0;
                        PlayerControl thePlayer = null;

                        foreach (GameObject pc in players)
                        {
                            PlayerControl player = pc.GetComponent<PlayerControl>();
                            if (deskIndex == player.playerChooseIndex)
                            {
                                thePlayer = player;
                            }
                        }
                        // If no builder stands on a level-1 or level-2 tile, the method returns
                        // and the rest of the list is not processed.
                        if (thePlayer == null)
                        {
                            Debug.Log("thePlayer1 is null.");
                            InvokeCompleteMessage(0);
                            return;
                        }
                        putRoleToDesk(players[thePlayer.playerIndex], theDesk, () =>
                        {

                        });

                        break;
                    case 2:
                        Destroy(desk[theDesk.deskIndex].transform.GetChild(1).GetChild(0).gameObject);
                        theDesk.bean.floor = 1;
                        PlayerControl thePlayer1 = null;
                        foreach (GameObject pc in players)
                        {
                            PlayerControl player = pc.GetComponent<PlayerControl>();
                            if (deskIndex == player.playerChooseIndex)
                            {
                                thePlayer1 = player;
                            }
                        }
                        if (thePlayer1 == null)
                        {
                            Debug.Log("thePlayers is null.");
                            InvokeCompleteMessage(0);
                            return;
                        }
                        putRoleToDesk(players[thePlayer1.playerIndex], theDesk, () =>
                        {

                        });
                        break;
                    // A level-3 tile is lowered without moving anyone.
                    case 3:
                        Destroy(desk[theDesk.deskIndex].transform.GetChild(2).GetChild(0).gameObject);
                        theDesk.bean.floor = 2;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region 游戏指令动作

        /// <summary>
        /// Wraps an action in the room envelope: the numeric code, the body as its own JSON string,
        /// fromserver false and the last accepted timestamp. ReceiveBMessage parses msg.body the
        /// same way when the message comes back.
        /// </summary>
        private void sendMessage(ReceiveMessageType code, object body)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("code", (int)code);
            dictionary.Add("body", JsonMapper.ToJson(body));
            dictionary.Add("fromserver", false);
            dictionary.Add("timestamp", timestamp);
            NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dictionary));
        }

        /// <summary>
        /// Fills the local player's info popup, playerInfos[1] child 9. Child 0 takes the hero name
        /// and child 1 the skill text; an unknown id clears only the skill text.
        /// </summary>
        private void showMyCardInfo(int CardId)
        {
            playerInfos[1].transform.GetChild(9).gameObject.SetActive(true);
            Text text1 = playerInfos[1].transform.GetChild(9).GetChild(1).GetComponent<Text>();
            Text text = playerInfos[1].transform.GetChild(9).GetChild(0).GetComponent<Text>();
            switch (CardId)
            {
                case 46:
                    text.text = "比干";
                    text1.text = " 七窍\t【在你的回合开始时】移动前额外获得一次建造机会。";
                    break;
                case 47:
                    text.text = "妲己";
                    text1.text = " 魅惑\t【在你的回合结束时】如果可能的话，指定一名敌方建造师下一回合必须在你的临近区域内结束他的回合。";
                    break;
                case 48:
                    text.text = "土行孙";
                    text1.text = " 土遁\t【在你的回合开始时】你的建造师想移动几步都可以。";
                    break;
                case 49:
                    text.text = "雷震子";
                    text1.text = " 飞行\t【在你的回合开始时】你的建造师可以一次往上爬两层的高度。";
                    break;
                case 50:
                    text.text = "李靖";
                    text1.text = " 镇压\t【在你的回合结束时】让你的两位建造师在任意高度建造任意数量的楼顶。";
                    break;
                case 51:
                    text.text = "杨戬";
                    text1.text = " 恶犬\t【在你的回合开始时】放弃你的一个正常回合，将额外的那位建造师放在任意一个未被占领的地面上，接着执行建造行动。";
                    break;
                case 52:
                    text.text = "哪吒";
                    text1.text = " 抽筋\t【在你的回合结束时】移除你没移动的那位建造师临近区域内的对手建造师脚下的楼层。";
                    break;
                case 53:
                    text.text = "纣王";
                    text1.text = " 喝退\t【在你的回合开始时】强迫你邻近区域内任意数量的对手建造师移动到未被占领的图板角落。";
                    break;
                case 54:
                    text.text = "姜子牙";
                    text1.text = " 封印\t【在你的回合结束时】在未被占领的任意位置上盖最多2个楼顶。";
                    break;
                case 55:
                    text.text = "申公豹";
                    text1.text = " 陷害\t【在你的回合结束时】当你的建造师刚好比临近区域内的对方建造师低两个楼层时，你可以把其中一位对方建造师移出游戏。";
                    break;
                default:
                    text1.text = string.Empty;
                    break;
            }
        }

        private void hideMyCardInfo()
        {
            playerInfos[1].transform.GetChild(9).gameObject.SetActive(false);
        }

        /// <summary>
        /// Same as showMyCardInfo, for the opponent's popup at playerInfos[0] child 7.
        /// </summary>
        private void showOtherCardInfo(int cardId)
        {
            playerInfos[0].transform.GetChild(7).gameObject.SetActive(true);
            Text text1 = playerInfos[0].transform.GetChild(7).GetChild(1).GetComponent<Text>();
            Text text = playerInfos[0].transform.GetChild(7).GetChild(0).GetComponent<Text>();
            switch (cardId)
            {
                case 46:
                    text.text = "比干";
                    text1.text = " 七窍\t【在你的回合开始时】移动前额外获得一次建造机会。";
                    break;
                case 47:
                    text.text = "妲己";
                    text1.text = " 魅惑\t【在你的回合结束时】如果可能的话，指定一名敌方建造师下一回合必须在你的临近区域内结束他的回合。";
                    break;
                case 48:
                    text.text = "土行孙";
                    text1.text = " 土遁\t【在你的回合开始时】你的建造师想移动几步都可以。";
                    break;
                case 49:
                    text.text = "雷震子";
                    text1.text = " 飞行\t【在你的回合开始时】你的建造师可以一次往上爬两层的高度。";
                    break;
                case 50:
                    text.text = "李靖";
                    text1.text = " 镇压\t【在你的回合结束时】让你的两位建造师在任意高度建造任意数量的楼顶。";
                    break;
                case 51:
                    text.text = "杨戬";
                    text1.text = " 恶犬\t【在你的回合开始时】放弃你的一个正常回合，将额外的那位建造师放在任意一个未被占领的地面上，接着执行建造行动。";
                    break;
                case 52:
                    text.text = "哪吒";
                    text1.text = " 抽筋\t【在你的回合结束时】移除你没移动的那位建造师临近区域内的对手建造师脚下的楼层。";
                    break;
                case 53:
                    text.text = "纣王";
                    text1.text = " 喝退\t【在你的回合开始时】强迫你邻近区域内任意数量的对手建造师移动到未被占领的图板角落。";
                    break;
                case 54:
                    text.text = "姜子牙";
                    text1.text = " 封印\t【在你的回合结束时】在未被占领的任意位置上盖最多2个楼顶。";
                    break;
                case 55:
                    text.text = "申公豹";
                    text1.text = " 陷害\t【在你的回合结束时】当你的建造师刚好比临近区域内的对方建造师低两个楼层时，你可以把其中一位对方建造师移出游戏。";
                    break;
                default:
                    text1.text = string.Empty;
                    break;
            }
        }
        private void hideOtherCardInfo()
        {
            playerInfos[0].transform.GetChild(7).gameObject.SetActive(false);
        }

        #endregion

        #region 单机相关
        /// <summary>
        /// 单机状态下开始新的回合
        /// </summary>
        private void StartSingleGame()
        {
            // Single-player start: players first, then desks, which resets turnSeat to 0 (the
            // human's seat) and roundNum to 1. Old models are destroyed before the first turn.
            state = GameState.Setup;
            dateStart = DateTime.Now;
            InitSingleGamePlayers();
            InitSingleGameDeskData();
            InitGameBuildData();
            startPlayerTurn();
        }
        /// <summary>
        /// 单机状态下，玩家和AI初始化
        /// </summary>
        void InitSingleGamePlayers()
        {
            // The human is seat 0 with builders 0 and 1. Every builder from index 2 up belongs to
            // the computer at seat 1.
            meSeat = 0;
            for (int i = 0; i < players.Count; i++)
            {
                GameObject theGameObject = players[i];
                PlayerControl theControl = theGameObject.GetComponent<PlayerControl>();
                if (i < 2)//设定本机
                {
                    theControl.bean.seatnum = meSeat;
                    theControl.bean.userid = NetManager.Instance().userData.userid;
                    theControl.isMe = true;
                    Text myName = panel_playersInfo.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                    myName.text = "" + NetManager.Instance().userData.nickname;
                }
                else//设定AI
                {
                    theControl.bean.seatnum = 1;
                    Text AiName = panel_playersInfo.transform.GetChild(1).GetChild(0).GetComponent<Text>();
                    AiName.text = "机器人1号";
                }
            }
        }

        /// <summary>
        /// 单机状态下游戏桌数据初始化
        /// </summary>
        void InitSingleGameDeskData()
        {
            // Resets the per-level model lists that JudgePutBuild counts, and clears level, cap
            // and occupancy on every desk.
            firstFloors = new List<GameObject>();
            secondFloors = new List<GameObject>();
            thirdFloors = new List<GameObject>();
            housetops = new List<GameObject>();
            turnSeat = 0;
            roleIndex = -1;
            roundNum = 1;

            foreach (GameObject oneDesk in desk)
            {
                DeskControl deskControl = oneDesk.GetComponent<DeskControl>();
                deskControl.hasRole = false;
                deskControl.bean.floor = 0;
                deskControl.bean.iscap = false;
            }
            cancelAllDeskHighLight();
        }

        /// <summary>
        /// 重置建筑物
        /// </summary>
        private void InitGameBuildData()
        {
            // Destroys every model under every holder child of every desk. Unity completes these
            // destructions at the end of the frame.
            for (int i = 0; i < desk.Count; i++)
            {
                Transform deskParent = desk[i].transform;
                for (int j = 0; j < deskParent.childCount; j++)//桌子
                {
                    Transform floorParent = deskParent.GetChild(j);
                    for (int k = 0; k < floorParent.childCount; k++)//楼层
                    {
                        Destroy(floorParent.GetChild(k).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// 单机版 根据当前玩家状态，让玩家或者AI进行下次相应操作。
        /// </summary>
        void startPlayerTurn()
        {
            // On a human turn, builder colliders come on and the state is PlayerTurn. On a
            // computer turn, colliders go off and AIOperation runs at once.
            if (turnSeat == meSeat)
            {
                if (roundNum == 1)
                {
                    ShowToast("请移动自己的建造师");
                }
                else
                {
                    ShowToast("轮你了");
                }
                state = GameState.PlayerTurn;
                handleRoleCanPut();
            }
            else
            {
                state = GameState.Wait;
                handleRoleCanNotPut();
                AIOperation();
            }
        }

        /// <summary>
        /// 统计第一轮ai可移动的位置
        /// </summary>
        private void countAIRandomPosition()
        {
            // Collects every free tile, whatever its level, and draws a random position in that
            // list. The integer Random.Range excludes its upper bound, so the draw is a valid
            // index whenever the list is not empty.
            AIMoveToDesk = new List<int>();
            foreach (GameObject thedesk in desk)
            {
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();
                if (!deskControl.hasRole)
                {
                    AIMoveToDesk.Add(deskControl.deskIndex);
                }
            }
            random_poisition = UnityEngine.Random.Range(0, AIMoveToDesk.Count);
        }

        /// <summary>
        /// 单机模式下ai进行的操作
        /// </summary>
        private void AIOperation()
        {
            // The computer's turn in single-player mode.
            if (roundNum == 1)
            {
                // Round 1: all free tiles are highlighted so JudgePutRole's canPut check passes.
                // Builder 3 goes to a random free tile, and after it lands, builder 2 goes to
                // another random tile drawn once the first is marked occupied.
                handleAllDeskHighLight();
                countAIRandomPosition();

                if (JudgePutRole(players[3], desk[AIMoveToDesk[random_poisition]].GetComponent<DeskControl>()))
                {
                    putRoleToDesk(players[3], desk[AIMoveToDesk[random_poisition]].GetComponent<DeskControl>(), () =>
                    {
                        countAIRandomPosition();
                        putRoleToDesk(players[2], desk[AIMoveToDesk[random_poisition]].GetComponent<DeskControl>(), () =>
                        {
                            // The AI's placement ends round 1 for both sides.
                            roundNum++;
                            nextTurn();
                        });
                    });
                }
            }
            else
            {//ai第二轮决策，AI轮替
             //AI随机选择一个玩家（玩家1，玩家0交替）
                random_player = UnityEngine.Random.Range(2, 4);//[2,4）
                // Later rounds: Random.Range(2, 4) picks builder 2 or 3. If that builder cannot
                // move the other is tried, and if neither can move the human wins.
                countChooseRolePosition(players[random_player].GetComponent<PlayerControl>());
                if (!players[random_player].GetComponent<PlayerControl>().canMove)//如果该玩家不可移动，则切换到另一个玩家
                {
                    if (random_player == 2)
                    {
                        random_player = 3;
                    }
                    else
                    {
                        random_player = 2;
                    }
                }
                countChooseRolePosition(players[random_player].GetComponent<PlayerControl>());
                //如果两个玩家都不可移动，则游戏结束，因为出现此情况，一定有一个玩家赢得游戏。
                if (!players[2].GetComponent<PlayerControl>().canMove && !players[3].GetComponent<PlayerControl>().canMove)
                {
                    turnSeat = meSeat;
                    showGameResult(null);
                    return;
                }
                else
                {
                    //选定该玩家之后进行高亮处理，高亮处理包含了周围状态的查询和统计。
                    DeskControl deskControl = desk[players[random_player].GetComponent<PlayerControl>().playerChooseIndex].GetComponent<DeskControl>();
                    // Highlighting the chosen builder's neighbours makes them tappable, which the
                    // JudgePutRole checks below require.
                    handleDeskHighLight(deskControl.deskIndex);
                    AIBuildFloorPosition = new List<int>();
                    //取第0层可移动的索引中的第0个元素，因为索引是随机进到集合中的，也就随机了。
                    //之后将目的地索引所对应的地图块转换成DeskControl[其中包含了地图块是否可移动的信息]
                    if (players[random_player].GetComponent<PlayerControl>().state == PlayerState.Idle || players[random_player].GetComponent<PlayerControl>().state == PlayerState.onDesk)
                    {
                        // From the ground the AI climbs to a level-1 neighbour if there is one,
                        // and otherwise steps to a ground neighbour. Entry 0 is the first matching
                        // neighbour in neighborResult order.
                        if (AIMoveFirstFloor.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    //AI随机选择移动之后，进行一层的建造。根据移动后周围的格子状态，选择可移动的的格子建造一层楼房
                                    DeskControl aiDeskControl = desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>();
                                    // After landing, the build site is the first free, uncapped
                                    // neighbour. putRoleToDesk has just highlighted the new tile's
                                    // neighbours, so JudgePutBuild's canPut check can pass.
                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        // These supply limits match JudgePutBuild's, so both
                                        // checks agree on when pieces run out.
                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);//多添加，符合建造条件才进行建造
                                    }
                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        // A refused build ends the game in the human's favour.
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }

                                });
                            }
                        }
                        else
                        {   //如果可移动的一层目的地索引为空，说明此地面为周围可移动的最高空间了。随机进行移动。
                            if (JudgePutRole(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>(), () =>
                                {
                                    //AI随机选择移动之后，进行一层的建造。根据移动后的状态，选择本层可移动的的地块建造一层楼房
                                    DeskControl aiDeskControl = desk[AIMoveToDesk[0]].GetComponent<DeskControl>();
                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }
                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();


                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }

                    }
                    else if (players[random_player].GetComponent<PlayerControl>().state == PlayerState.onFirstFloor)
                    {
                        //如果二层可移动的地块
                        if (AIMoveSecondFloor.Count != 0)
                        {
                            // From level 1 the AI prefers level 2, then level 1, then the ground.
                            if (JudgePutRole(players[random_player], desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    //进行建造过程和上同。
                                    DeskControl aiDeskControl = desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>();

                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }

                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }
                        //假如当前玩家的角色2楼无可移动位置，选定当前玩家剩余的一楼的可移动位置
                        else if (AIMoveFirstFloor.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    DeskControl aiDeskControl = desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>();
                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }
                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }
                        //如果当前玩家的角色二楼剩余一楼都不可移动，则随机移动
                        else if (AIMoveToDesk.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>(), () =>
                                {
                                    DeskControl aiDeskControl = desk[AIMoveToDesk[0]].GetComponent<DeskControl>();


                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }

                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();


                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }


                    }
                    else if (players[random_player].GetComponent<PlayerControl>().state == PlayerState.onSecondFloor)
                    {
                        // From level 2 a level-3 neighbour is taken first, which ends the game;
                        // otherwise it prefers level 2, then 1, then the ground.
                        if (AIMoveThirdFloor.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveThirdFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveThirdFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    showGameResult(null);
                                });
                            }
                        }
                        else if (AIMoveSecondFloor.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    DeskControl aiDeskControl = desk[AIMoveSecondFloor[0]].GetComponent<DeskControl>();

                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }

                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }
                        else if (AIMoveFirstFloor.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>(), () =>
                                {
                                    DeskControl aiDeskControl = desk[AIMoveFirstFloor[0]].GetComponent<DeskControl>();

                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }

                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }
                        else if (AIMoveToDesk.Count != 0)
                        {
                            if (JudgePutRole(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>()))
                            {
                                putRoleToDesk(players[random_player], desk[AIMoveToDesk[0]].GetComponent<DeskControl>(), () =>
                                {
                                    DeskControl aiDeskControl = desk[AIMoveToDesk[0]].GetComponent<DeskControl>();

                                    for (int i = 0; i < aiDeskControl.neighborResult.Count; i++)
                                    {
                                        DeskControl theDeskControl = desk[aiDeskControl.neighborResult[i]].GetComponent<DeskControl>();

                                        if (!theDeskControl.hasRole && !theDeskControl.bean.iscap && firstFloors.Count <= 22 && secondFloors.Count <= 18 && thirdFloors.Count <= 14 && housetops.Count <= 14)
                                            AIBuildFloorPosition.Add(theDeskControl.deskIndex);
                                    }

                                    DeskControl buildDeskControl = desk[AIBuildFloorPosition[0]].GetComponent<DeskControl>();

                                    if (JudgePutBuild(players[random_player], buildDeskControl))
                                    {
                                        putBuildToDesk(buildDeskControl, () =>
                                        {

                                            nextTurn();

                                        });
                                    }
                                    else
                                    {
                                        ShowToast("所建的建筑数已达上限");
                                        turnSeat = meSeat;
                                        showGameResult(null);
                                    }
                                });
                            }
                        }
                        else//任何移动都不可
                        {
                            // With no move available from level 2, the human wins.
                            turnSeat = meSeat;
                            showGameResult(null);
                        }
                    }
                }
                // Runs right after the moves are started and before their callbacks, so the
                // highlights those callbacks set later are not affected.
                cancelAllDeskHighLight();
                // Each computer turn counts as one round.
                roundNum++;
            }
        }

        /// <summary>
        /// 更新轮次
        /// </summary>
        void nextTurn()
        {
            // Advances to the next seat and wraps at playerNum; with 2 players, seat 1 becomes 0.
            // The next turn starts half a second later through a name-based Invoke.
            turnSeat++;
            if (turnSeat == GameSettingControl.Instance().playerNum)
            {
                turnSeat = 0;
            }
            Invoke("startPlayerTurn", 0.5f);
            cancelAllDeskHighLight();
        }

        /// <summary>
        /// 处理桌子可以放置
        /// </summary>
        private void handleDeskCanPut()
        {
            // Enables every desk collider so desks receive taps. Update calls this method or
            // handleDeskCanNotPut every frame.
            foreach (GameObject theGo in desk)
            {
                DeskControl deskControl = theGo.GetComponent<DeskControl>();
                deskControl.GetComponent<BoxCollider>().enabled = true;
            }
        }

        /// <summary>
        /// 处理桌子不可以放置
        /// </summary>
        private void handleDeskCanNotPut()
        {
            foreach (GameObject theGo in desk)
            {
                DeskControl deskControl = theGo.GetComponent<DeskControl>();
                deskControl.GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// 处理角色不可以放置
        /// </summary>
        private void handleRoleCanNotPut()
        {
            // Turning builder colliders off blocks builder taps during the computer's turn and
            // after a single-player move.
            foreach (GameObject thePlayer in players)
            {
                PlayerControl pc = thePlayer.GetComponent<PlayerControl>();
                pc.GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// 处理角色可以放置
        /// </summary>
        private void handleRoleCanPut()
        {
            foreach (GameObject thePlayer in players)
            {
                PlayerControl pc = thePlayer.GetComponent<PlayerControl>();
                pc.GetComponent<BoxCollider>().enabled = true;
            }
        }
        /// <summary>
        /// 设定全地图可移动角色材质
        /// </summary>
        private void handleAllDeskHighLight()
        {
            // Marks every free tile as a move target; used for single-player placement.
            foreach (GameObject thedesk in desk)
            {
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();

                if (!deskControl.hasRole)
                {
                    deskControl.GetComponent<Renderer>().material = moveRoleHighLightMaterial;
                    deskControl.canPut = true;
                }
            }
        }

        /// <summary>
        /// 取消所有桌子高亮
        /// </summary>
        private void cancelAllDeskHighLight()
        {
            // Resets every desk to the default material and makes it untappable. Most actions end
            // with this call, so old highlights do not stay tappable.
            foreach (GameObject thedesk in desk)
            {
                DeskControl deskControl = thedesk.GetComponent<DeskControl>();
                deskControl.GetComponent<Renderer>().material = defaultMaterial;
                deskControl.canPut = false;
            }
        }

        /// <summary>
        /// 放置角色至指定位置
        /// </summary>
        /// <param name="thePlayer"></param>
        /// <param name="theDeskControl"></param>
        /// <param name="finishCallBack"></param>
        private void putRoleToDesk(GameObject thePlayer, DeskControl theDeskControl, Action finishCallBack)
        {
            // Moves a builder to a tile over 0.6 seconds. When the move finishes, the tile is
            // marked occupied by that builder's user and the builder's level state is set. The old
            // tile is freed and playerChooseIndex is updated at once, before the animation.
            PlayerControl playerControl = thePlayer.GetComponent<PlayerControl>();
            DeskControl deskControl = theDeskControl.GetComponent<DeskControl>();
            Transform deskTransform = (desk[deskControl.deskIndex]).transform;

            if (playerControl.playerChooseIndex >= 0)
            {
                desk[playerControl.playerChooseIndex].GetComponent<DeskControl>().hasRole = false;
                desk[playerControl.playerChooseIndex].GetComponent<DeskControl>().bean.userid = -1;
                // errorIndex remembers the vacated tile for the placement rollback in
                // ACTION_REFUSE.
                errorIndex = playerControl.playerChooseIndex;
            }

            // Builders 0 and 2 use the boyState parameter, and 1, 3 and 4 use girlState. The
            // parameter is set to 1 and reset to 0 after 0.4 seconds.
            if (playerControl.playerIndex == 0 || playerControl.playerIndex == 2)
            {
                playerControl.animator.SetInteger("boyState", 1);
                DOTween.Sequence().AppendInterval(0.4f).onComplete = () =>
                {
                    playerControl.animator.SetInteger("boyState", 0);
                };
            }
            if (playerControl.playerIndex == 1 || playerControl.playerIndex == 3 || playerControl.playerIndex == 4)
            {
                playerControl.animator.SetInteger("girlState", 1);
                DOTween.Sequence().AppendInterval(0.4f).onComplete = () =>
                {
                    playerControl.animator.SetInteger("girlState", 0);
                };
            }
            playerControl.playerChooseIndex = deskControl.deskIndex;
            // Target heights over the desk are 0.1, 1, 1.8 and 2.5 for levels 0 to 3. If the tile
            // is already occupied, no branch matches, nothing moves and finishCallBack is not
            // called.
            if (deskControl.bean.floor == 0 && !deskControl.hasRole)
            {
                playerControl.transform.DOMove(new Vector3(deskTransform.position.x, deskTransform.position.y + 0.1f, deskTransform.position.z), 0.6f).onComplete = () =>
                {
                    audioPlayer.playSound(audioPlayer.sounds[10]);
                    // Tile and builder bookkeeping happens only when a callback is passed. In
                    // single-player mode the new tile's neighbours are also highlighted for the
                    // build.
                    if (finishCallBack != null)
                    {
                        deskControl.hasRole = true;
                        playerControl.state = PlayerState.onDesk;
                        deskControl.bean.userid = playerControl.bean.userid;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            handleDeskHighLight(playerControl.playerChooseIndex);
                        }
                        finishCallBack();
                    }
                };
            }
            else if (deskControl.bean.floor == 1 && !deskControl.hasRole)
            {
                playerControl.transform.DOMove(new Vector3(deskTransform.position.x, deskTransform.position.y + 1f, deskTransform.position.z), 0.6f).onComplete = () =>
                {
                    audioPlayer.playSound(audioPlayer.sounds[10]);
                    if (finishCallBack != null)
                    {
                        deskControl.hasRole = true;
                        playerControl.state = PlayerState.onFirstFloor;
                        deskControl.bean.userid = playerControl.bean.userid;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            handleDeskHighLight(playerControl.playerChooseIndex);
                        }
                        finishCallBack();
                    }
                };
            }
            else if (deskControl.bean.floor == 2 && !deskControl.hasRole)
            {
                playerControl.transform.DOMove(new Vector3(deskTransform.position.x, deskTransform.position.y + 1.8f, deskTransform.position.z), 0.6f).onComplete = () =>
                {
                    audioPlayer.playSound(audioPlayer.sounds[10]);
                    if (finishCallBack != null)
                    {
                        deskControl.hasRole = true;
                        playerControl.state = PlayerState.onSecondFloor;
                        deskControl.bean.userid = playerControl.bean.userid;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            handleDeskHighLight(playerControl.playerChooseIndex);
                        }
                        finishCallBack();
                    }
                };
            }
            else if (deskControl.bean.floor == 3 && !deskControl.hasRole)
            {
                // Reaching level 3 ends a single-player game at once, and turnSeat decides the
                // winner.
                playerControl.transform.DOMove(new Vector3(deskTransform.position.x, deskTransform.position.y + 2.5f, deskTransform.position.z), 0.6f).onComplete = () =>
                {
                    if (finishCallBack != null)
                    {
                        deskControl.hasRole = true;
                        playerControl.state = PlayerState.onThirdFloor;
                        deskControl.bean.userid = playerControl.bean.userid;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            showGameResult(null);
                        }

                        finishCallBack();
                    }
                };
            }
        }

        /// <summary>
        /// Single-player move check: the tile must be tappable, free, uncapped and within the climb
        /// limit, so a builder on level 1 may go to 2 but not to 3. Adjacency is left to the
        /// highlight that set canPut.
        /// </summary>
        private bool JudgePutRole(GameObject thePlayer, DeskControl theDeskControl)
        {
            PlayerControl playerControl = thePlayer.GetComponent<PlayerControl>();
            DeskControl deskControl = theDeskControl.GetComponent<DeskControl>();
            if (deskControl.canPut)
            {
                if (playerControl != null)
                {
                    if (deskControl.hasRole)
                    {
                        return false;
                    }
                    if (deskControl.bean.iscap)
                    {
                        return false;
                    }
                    if ((playerControl.state == PlayerState.Idle || playerControl.state == PlayerState.onDesk) && deskControl.bean.floor == 2)
                    {
                        return false;
                    }
                    if ((playerControl.state == PlayerState.Idle || playerControl.state == PlayerState.onDesk) && deskControl.bean.floor == 3)
                    {
                        return false;
                    }
                    if (playerControl.state == PlayerState.onFirstFloor && deskControl.bean.floor == 3)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 创建通过某层建筑
        /// </summary>
        /// <param name="theDeskControl"></param>
        /// <param name="finishCallBack"></param>
        private void putBuildToDesk(DeskControl theDeskControl, Action finishCallBack)
        {
            // Adds the next level on a tile over 0.5 seconds, choosing the model by the current
            // level: level 0 gives a first floor under child 0, up to level 3, which gives a cap
            // under child 3. The bean's level or cap flag changes only when the animation ends, so
            // it reads the old value until then.
            DeskControl deskControl = theDeskControl.GetComponent<DeskControl>();
            Transform deskTransform = (desk[deskControl.deskIndex]).transform;
            if (deskControl.bean.floor == 0)//建一层
            {
                GameObject floor = Instantiate(Prefab_firstFloors);
                BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                buildingCtrl.deskControl = deskControl;
                buildingCtrl.clickCallback = clickDeskCallback;
                floor.transform.SetParent(deskTransform.GetChild(0).transform, false);
                floor.transform.position = deskTransform.transform.GetChild(0).position;
                floor.transform.localScale = Vector3.zero;
                audioPlayer.playSound(audioPlayer.sounds[17]);
                floor.transform.DOScale(new Vector3(0.9f, 5f, 0.9f), 0.5f).onComplete = () =>
                {
                    // As in putRoleToDesk, the state update happens only when a callback is given.
                    // In single-player mode the model is also recorded for the supply limits.
                    if (finishCallBack != null)
                    {
                        deskControl.bean.floor = 1;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            firstFloors.Add(floor);
                        }
                        finishCallBack();
                    }
                };
            }
            else if (deskControl.bean.floor == 1)//建二层
            {

                GameObject floor = Instantiate(Prefab_secondFloors);
                BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                buildingCtrl.deskControl = deskControl;
                buildingCtrl.clickCallback = clickDeskCallback;
                floor.transform.SetParent(deskTransform.GetChild(1).transform, false);
                floor.transform.position = deskTransform.transform.GetChild(1).position;
                floor.transform.localScale = Vector3.zero;

                audioPlayer.playSound(audioPlayer.sounds[18]);
                floor.transform.DOScale(new Vector3(0.8f, 5f, 0.8f), 0.5f).onComplete = () =>
                {
                    if (finishCallBack != null)
                    {
                        deskControl.bean.floor = 2;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            secondFloors.Add(floor);
                        }
                        finishCallBack();
                    }
                };
            }
            else if (deskControl.bean.floor == 2)//建三层
            {

                GameObject floor = Instantiate(Prefab_thirdFloors);
                BuildingControl buildingCtrl = floor.GetComponent<BuildingControl>();
                buildingCtrl.deskControl = deskControl;
                buildingCtrl.clickCallback = clickDeskCallback;
                floor.transform.SetParent(deskTransform.GetChild(2).transform, false);
                floor.transform.position = deskTransform.transform.GetChild(2).position;
                floor.transform.localScale = Vector3.zero;

                audioPlayer.playSound(audioPlayer.sounds[19]);
                floor.transform.DOScale(new Vector3(0.7f, 5f, 0.7f), 0.5f).onComplete = () =>
                {
                    if (finishCallBack != null)
                    {
                        deskControl.bean.floor = 3;
                        cancelAllDeskHighLight();
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            thirdFloors.Add(floor);
                        }
                        finishCallBack();

                    }
                };
            }
            else if (deskControl.bean.floor == 3)//建顶
            {
                GameObject floor = Instantiate(Prefab_housetops);
                floor.transform.SetParent(deskTransform.GetChild(3).transform, false);
                floor.transform.position = deskTransform.transform.GetChild(3).position;
                floor.transform.localScale = Vector3.zero;
                audioPlayer.playSound(audioPlayer.sounds[11]);
                floor.transform.DOScale(new Vector3(0.6f, 5f, 0.6f), 0.5f).onComplete = () =>
                  {
                      if (finishCallBack != null)
                      {
                          // Capping sets iscap and leaves the level at 3.
                          deskControl.bean.iscap = true;
                          cancelAllDeskHighLight();
                          if (GameSettingControl.Instance().mode == GameMode.Single)
                          {
                              housetops.Add(floor);
                          }
                          finishCallBack();
                      }
                  };
            }
        }
        /// <summary>
        /// 判断是否符合建筑状态
        /// </summary>
        /// <param name="thePlayer"></param>
        /// <param name="theDeskControl"></param>
        /// <returns></returns>
        private bool JudgePutBuild(GameObject thePlayer, DeskControl theDeskControl)
        {
            // Single-player build check: the tile must be tappable, free, uncapped and within
            // supply. The limits compare with >, so 22 first floors still allow a 23rd.
            PlayerControl playerControl = thePlayer.GetComponent<PlayerControl>();
            DeskControl deskControl = theDeskControl.GetComponent<DeskControl>();
            if (deskControl.canPut)
            {
                if (playerControl != null)
                {
                    if (deskControl.hasRole)
                    {
                        return false;
                    }
                    if (deskControl.bean.iscap)
                    {
                        return false;
                    }
                    if (firstFloors.Count > 22 || secondFloors.Count > 18 || thirdFloors.Count > 14 || housetops.Count > 14)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region 游戏结束显示结果状态
        /// <summary>
        /// 显示游戏结果
        /// （数据说明，完全可以根据服务器返回值，类似的方法进行显示游戏结果）
        /// </summary>
        private void showGameResult(GameOverData resultBean)
        {
            // Shows the end-of-game panel and closes the gameplay UI. State Over keeps Update from
            // re-enabling desk taps.
            gameHint.SetActive(false);
            btn_giveUp.SetActive(false);
            cardGroup.SetActive(false);

            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                cardGroup.SetActive(false);
            }
            state = GameState.Over;
            cancelAllDeskHighLight();

            panel_gameOver.SetActive(true);

            Text MyStanding = myStanding.GetComponent<Text>();
            Text MyExperience = myExperience.GetComponent<Text>();
            Text MyGolds = myGolds.GetComponent<Text>();
            Text gamecostTime = gamecoastTime.GetComponent<Text>();
            string timeString = null;
            // Single-player result: the time since StartSingleGame, with zero parts left out, so 1
            // minute 5 seconds gives "1分钟5秒". The human wins when turnSeat equals meSeat.
            if (GameSettingControl.Instance().mode == GameMode.Single)
            {
                TimeSpan ts = DateTime.Now- dateStart;
                if (ts.Hours > 0)
                {
                    timeString += ts.Hours + "小时";
                }
                if (ts.Minutes > 0)
                {
                    timeString += ts.Minutes + "分钟";
                }
                if (ts.Seconds > 0)
                {
                    timeString += ts.Seconds + "秒";
                }
                if (turnSeat == meSeat)
                { //玩家赢了
                    panel_gameOver.transform.GetChild(1).GetComponent<Text>().text = "你赢了";
                }
                else
                {//玩家输了
                    panel_gameOver.transform.GetChild(1).GetComponent<Text>().text = "电脑赢了";
                }

                MyExperience.text = "经验+0";
                MyGolds.text = "金币+0";
                MyStanding.text = "战力+0";
                gamecostTime.text = timeString;
            }
            else if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.AI||GameSettingControl.Instance().mode==GameMode.History)
            {

                // Networked and History results come from GameOverData. gamecosttime, in seconds,
                // is split into hours, minutes and seconds: 3725 gives 1 hour, the remaining 125
                // gives 2 minutes, leaving 5 seconds.
                int iseconds = resultBean.gamecosttime;
                int idays = iseconds / 3600;
                if (idays > 0)
                {
                    timeString += idays + "小时";
                    // The remainder is taken only when that part is not zero; with no hours, the
                    // count is already below 3600.
                    iseconds = iseconds % 3600;
                }
                idays = iseconds / 60;
                if (idays > 0)
                {
                    timeString += idays + "分钟";
                    iseconds = iseconds % 60;
                }
                idays = iseconds;
                if (idays > 0)
                {
                    timeString += idays + "秒";
                }
                // The text reads as the game-time prefix, the time, the round count from countor,
                // and the rounds suffix.
                gamecoastTime.GetComponent<Text>().text = "本局游戏历时" + timeString + resultBean.countor.ToString() + "轮次";
                Text theFName = firstPlayerNickName.GetComponent<Text>();
                Text theSName = secondPlayerNickName.GetComponent<Text>();

                foreach (GameResultPlayerBean grp in resultBean.playerlist)
                {
                    // The local user's row supplies experience, gold and standing change; zero or
                    // positive standings get a "+".
                    if (grp.userid == NetManager.Instance().userData.userid)
                    {
                        MyExperience.text = grp.exp.ToString();
                        MyGolds.text = grp.gold.ToString();
                        if (grp.standings >= 0)
                            MyStanding.text = "+" + grp.standings.ToString();
                        else
                            MyStanding.text = grp.standings.ToString();
                    }
                    // Places 0 and 1 fill the two result portraits. The skin URL is chosen by
                    // comparing the user id to firstPlayerUseId, and any other id gets the second
                    // URL.
                    if (grp.sortnum == 0)
                    {
                        theFName.text = grp.nickname;
                        GameObject theFHeadIcon = firstPlayerSkin.gameObject;
                        AsyncImageDownload theIcon = theFHeadIcon.GetComponent<AsyncImageDownload>();
                        if (grp.userid == firstPlayerUseId)
                        {
                            theIcon.SetAsyncImage(firstPlayerSkinUrl, theFHeadIcon.GetComponent<Image>());
                        }
                        else
                        {
                            theIcon.SetAsyncImage(secondPlayerSkinUrl, theFHeadIcon.GetComponent<Image>());
                        }
                    }
                    if (grp.sortnum == 1)
                    {
                        theSName.text = grp.nickname;
                        GameObject theSHeadIcon = secondPlayerSkin.gameObject;
                        AsyncImageDownload theIcon = theSHeadIcon.GetComponent<AsyncImageDownload>();
                        if (grp.userid == firstPlayerUseId)
                        {
                            theIcon.SetAsyncImage(firstPlayerSkinUrl, theSHeadIcon.GetComponent<Image>());
                        }
                        else
                        {
                            theIcon.SetAsyncImage(secondPlayerSkinUrl, theSHeadIcon.GetComponent<Image>());
                        }
                    }
                }
            }
        }
        #endregion

        #region 游戏结束按键事件
        public void exitGame()
        {
            timeCount = 0f;
            // Restores the system sleep setting that Awake turned off. Networked modes leave the
            // room; other modes load the Hall scene in portrait.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.AI)
            {
                NetManager.Instance().RequestLeaveRoom();
                CommonFunc.FinishGame();
            }
            else
            {
                SysInfo.SetScreenOrientation(ScreenOrientation.Portrait);
                SceneManager.LoadScene("Hall");
            }

        }

        /// <summary>
        /// 新开一轮游戏
        /// </summary>
        public void Btn_click_continueGame()
        {
            // Rematch: single-player mode resets and starts again, while networked modes leave.
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (GameSettingControl.Instance().mode != GameMode.History)
            {
                ResetData();
                ResetScene();
                if (GameSettingControl.Instance().mode == GameMode.Single)
                {
                    StartSingleGame();
                }
                else if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.AI)
                {
                    exitGame();
                    audioPlayer.playSound(audioPlayer.sounds[2]);
                }
            }
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        public void Btn_click_exitGame()
        {
            // Leaving from here does nothing in History mode.
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (GameSettingControl.Instance().mode != GameMode.History)
            {
                exitGame();
            }
        }

        /// <summary>
        /// 开始/停止说话
        /// </summary>
        public void btn_begSpeak_click()
        {
            // Microphone toggle, only in Online mode and only for a seated player. The value
            // SwitchMic returns chooses the sprite.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (GameSettingControl.Instance().mode != GameMode.Online)
            {
                return;
            }
            if (!isInGame)
            {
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
        /// 开启/屏蔽语音
        /// </summary>
        public void btn_listen_click()
        {
            // Speaker toggle, available in every mode but History.
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[3]);
            
            if (GVoiceController.Instance().SwitchSpeaker())
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOn;
            }
            else
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOff;
            }
            
        }

        public void Btn_shareGameResult()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (GameSettingControl.Instance().mode != GameMode.History)
            {
                // Looks up the GlobalListener object by name on every call.
                GlobalListener globalListener = GameObject.Find("GlobalListener").GetComponent<GlobalListener>();
                globalListener.ShareSDK_ShareScore();
            }
        }

        public void click_firstPlayer()
        {
            audioPlayer.playSound(audioPlayer.sounds[3]);
            // Opens the gift dialog for the first seat only in Online mode and only when that
            // seat's user id is not zero. The panel slides to x -350 in 0.2 seconds.
            if (firstPlayerUseId != 0)
            {
                if (GameSettingControl.Instance().mode != GameMode.Online)
                {
                    return;
                }
                CommonFunc.ShowGiftDlg("Root/UILayer/Canvas", firstPlayerUseId);
                Transform theGO = view_sendGift.transform.GetChild(0);

                Vector3 localV = theGO.transform.localPosition;
                Vector3 finallyV = new Vector3(-350, localV.y);
                theGO.DOLocalMove(finallyV, 0.2f);
            }
        }
        public void click_secondPlayer()
        {
            audioPlayer.playSound(audioPlayer.sounds[3]);
            if (GameSettingControl.Instance().mode != GameMode.Online)
            {
                return;
            }
            // Same for the second seat, sliding to x 350, without the user id check.
            CommonFunc.ShowGiftDlg("Root/UILayer/Canvas", secondPlayerUseId);
            Transform theGO = view_sendGift.transform.GetChild(0);

            Vector3 localV = theGO.transform.localPosition;
            Vector3 finallyV = new Vector3(350, localV.y);
            theGO.DOLocalMove(finallyV, 0.2f);
        }

        private Vector3 GetAimPisitionFromUserId(int userId)
        {
            // Returns a panel position once both seat ids are set: the first seat's id gives
            // playerInfos[0], and every other id gives playerInfos[1]. Before that it returns
            // Vector3.zero, which callers treat as no position.
            if (firstPlayerUseId > -1 && secondPlayerUseId > -1)
            {
                if (firstPlayerUseId == userId)
                {
                    return playerInfos[0].transform.position;
                }
                else
                {
                    return playerInfos[1].transform.position;
                }
            }
            return Vector3.zero;
        }

        public void PlaySendGift(ReceiveGiftData receiveGiftData)
        {
            // The send animation plays only while the gift dialog is open and the target has a
            // position.
            if (view_sendGift.activeInHierarchy)
            {
                GiftDlg giftDlg = view_sendGift.GetComponent<GiftDlg>();
                if (giftDlg != null)
                {
                    Vector3 aimPisition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
                    if (aimPisition != Vector3.zero)
                    {
                        giftDlg.StartSantoriniSendGiftAnim(aimPisition, receiveGiftData.giftid);
                    }
                }
            }
        }

        public void PlaySantoriniGiftAnim(ReceiveGiftData receiveGiftData)
        {
            // Plays a received gift from the sender's panel to the target's, or from watcherPoint
            // when only the target has a position.
            Vector3 startPosition = GetAimPisitionFromUserId(receiveGiftData.userid);
            Vector3 aimPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
            if (startPosition != Vector3.zero && aimPosition != Vector3.zero)
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(startPosition, aimPosition, receiveGiftData.giftid);
            }
            if (startPosition == Vector3.zero && aimPosition != Vector3.zero)
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(watcherPoint.transform.position, aimPosition, receiveGiftData.giftid);
            }
        }

        /// <summary>
        /// 打开聊天界面
        /// </summary>
        public void OnClick_Chat()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            string inGamePath = CommonFunc.GetChatParentPathInScene();

            CommonFunc.ShowChatDlg(inGamePath);
        }

        public void OnClick_giveUp()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            // Surrendering sends only a USER_GIVE_UP message carrying the local user id.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("userid", NetManager.Instance().userData.userid);
            sendMessage(ReceiveMessageType.MessageType_USER_GIVE_UP, dictionary);
        }

        public void Btn_ZSJL_Click()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            // Both ad buttons call the same helper, passing a flag and the icon object they belong
            // to.
            CommonFunc.PlayAdsInGame(true, btn_win);
        }

        public void Btn_ZLBH_Click()
        {
            if (GameSettingControl.Instance().mode == GameMode.History)
            {
                return;
            }
            CommonFunc.PlayAdsInGame(false, btn_lose);
        }

        /// <summary>
        /// Formats a list for logging; [3, 7] gives "3 7 " with a trailing space.
        /// </summary>
        private string numListToString(List<int> list)
        {
            string s = string.Empty;
            foreach (int br in list)
            {
                s += br + " ";
            }
            return s;
        }

        /// <summary>
        /// Formats the move map one key per line; key "12" with [3, 7] gives "12:3 7 " followed by
        /// a newline.
        /// </summary>
        private string mapToString(Dictionary<string, List<int>> dic)
        {
            string s = string.Empty;
            foreach (KeyValuePair<string, List<int>> kv in dic)
            {
                s += kv.Key + ":" + numListToString(kv.Value) + "\n";
            }
            return s;
        }
        #endregion

    }
}
