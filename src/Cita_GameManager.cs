/*
 * Holds the client-side data model and constant tables of a turn-based card game built around
 * roles, coins, hand cards and built cards. The data classes are plain public fields.
 * Cita_BodyData lists the string keys of a message body, and its trailing comments tie some keys
 * to these classes, while Cita_MsgCode numbers the message steps. Cita_PlayerData.ResetHeroInfo
 * joins the tables: it maps a Cita_HeroRole value to Cita_Skill ids and checks built cards against
 * Cita_UniqueCardID. Cita_Tools adds a deep copy based on serialization, which works only on types
 * marked [System.Serializable], and a GUID-seeded random number.
 */
using System.Collections.Generic;
using UnityEngine;


/**
 * 表桌信息数据
 * */
[System.Serializable]
public class Cita_TableData
{
	public List<int> freeCards = new List<int>();					//免费建造的卡牌
	public List<int> abandonCards = new List<int>();				//废弃的卡牌
	public List<int> heroRoles = new List<int>();					//桌面上卡牌列表
	public List<int> selectedHeroRoles = new List<int>();			//已经被玩家选择了的卡牌
	public List<int> hideHeroRoles = new List<int>();				//背面朝上的卡牌
	public List<int> showHeroRoles = new List<int>();				//正面朝上的卡牌
	/// <summary>
	/// -1 marks no target. It lies outside the role values 0 to 8 in Cita_HeroRole, so it can't be
	/// mistaken for None.
	/// </summary>
	public int killheroId = -1;										//被杀的hero role
	public int stealheroId = -1;									//被偷的hero role

	/**
	 * 初始化table数据
	 * */
	public void InitTableData()
	{
		// Only the per-round role lists and targets are reset; freeCards and abandonCards keep
		// their contents across calls.
		heroRoles.Clear();
		selectedHeroRoles.Clear();
		hideHeroRoles.Clear();
		showHeroRoles.Clear();
		killheroId = -1;
		stealheroId = -1;
	}

	public Cita_TableData()
	{
	}
}

public class Cita_CardData
{
	public int ID;
	public int type;			//种类
	public int cost;			//价格
	public int num;				//库存数量

	public Cita_CardData()
	{
	}
}
/**
 * 玩家数据对象 
 * */
[System.Serializable]
public class Cita_PlayerData
{
	public string nickName;								//名字
	public int userid;									//Id
	public string iconUrl;								//头像
	public List<string> skinUrlList;					//自定义头像列表
	public int seatNum;									//序号
	public bool isvip;									//是否vip
	public int coin;									//当前游戏币
	public int score;									//总分数
	public int heroid;									//当前角色heroid
	public List<int> cards = new List<int>();           //手上的牌
	public List<int> buildCards = new List<int>();      //已建造的牌
	/// <summary>
	/// Keys are the decimal text of a Cita_Skill id, so Hero_Tax_King (4) is stored as "4".
	/// skillKeys keeps the same ids as ints, in insertion order.
	/// </summary>
	public Dictionary<string,bool> skill = new Dictionary<string, bool>();	//角色固有技能 <默认key，是否已经使用>
	public Dictionary<string,bool> cardSkill = new Dictionary<string, bool>();	//卡牌技能 <钢匠铺100，试验室101>
	public List<int> skillKeys = new List<int>();				//技能key列表
	public bool isHeroAppear;                            //英雄现身
	/// <summary>
	/// ResetHeroInfo puts this back to 1 and raises it to 3 only for Architect.
	/// </summary>
	public int buildNum = 1;                             //当前回合可建造数量
	public int pickNum = 1;                              //当前回合可选择卡牌数量


	/// <summary>
	/// Rebuilds all role-dependent state for a new role. Example: heroid 4 (King) ends with skill
	/// {"4": false, "5": true}, skillKeys [4, 5], and buildNum and pickNum at 1. A value with no
	/// case, such as None (0), leaves both skill collections empty. buildCards must already be
	/// current, because the card skills are derived from it at the end.
	/// </summary>
	public void ResetHeroInfo(int heroid ,bool isHeroAppear)
	{
		this.heroid = heroid;
		this.isHeroAppear = isHeroAppear;
		// Clearing first is required: Dictionary.Add throws on a key that already exists, so a
		// second call on the same player would fail without it.
		skill.Clear();
		skillKeys.Clear();
		cardSkill.Clear();
		buildNum = 1;
		pickNum = 1;

		switch(heroid)
		{
		case Cita_HeroRole.Killer:
			skill.Add(Cita_Skill.Hero_Kill.ToString(),false);
			skillKeys.Add(Cita_Skill.Hero_Kill);
			break;
		case Cita_HeroRole.Thief:
			skill.Add(Cita_Skill.Hero_Steal.ToString(),false);
			skillKeys.Add(Cita_Skill.Hero_Steal);
			break;
		case Cita_HeroRole.Magician:
			skill.Add(Cita_Skill.Hero_ResetCards.ToString(),false);
			skill.Add(Cita_Skill.Hero_ExchangeCards.ToString(),false);
			skillKeys.Add(Cita_Skill.Hero_ResetCards);
			skillKeys.Add(Cita_Skill.Hero_ExchangeCards);
			break;
		case Cita_HeroRole.King:
			skill.Add(Cita_Skill.Hero_Tax_King.ToString(),false);
			// Crown, Guard, Trade and BuildCards3 are added with true, which the skill field's
			// key/flag comment reads as already used. The other skills are added with false.
			skill.Add(Cita_Skill.Hero_Crown.ToString(),true);
			skillKeys.Add(Cita_Skill.Hero_Tax_King);
			skillKeys.Add(Cita_Skill.Hero_Crown);
			break;
		case Cita_HeroRole.Monk:
			skill.Add(Cita_Skill.Hero_Tax_Monk.ToString(),false);
			skill.Add(Cita_Skill.Hero_Guard.ToString(),true);
			skillKeys.Add(Cita_Skill.Hero_Tax_Monk);
			skillKeys.Add(Cita_Skill.Hero_Guard);
			break;
		case Cita_HeroRole.Businessman:
			skill.Add(Cita_Skill.Hero_Tax_Businessman.ToString(),false);
			skill.Add(Cita_Skill.Hero_Trade.ToString(),true);
			skillKeys.Add(Cita_Skill.Hero_Tax_Businessman);
			skillKeys.Add(Cita_Skill.Hero_Trade);
			break;
		case Cita_HeroRole.Architect:
			skill.Add(Cita_Skill.Hero_GainCards2.ToString(),false);
			skill.Add(Cita_Skill.Hero_BuildCards3.ToString(),true);
			skillKeys.Add(Cita_Skill.Hero_GainCards2);
			skillKeys.Add(Cita_Skill.Hero_BuildCards3);
			// Architect is the only role that changes buildNum; pickNum stays 1 for every role.
			buildNum = 3;
			break;
		case Cita_HeroRole.General:
			skill.Add(Cita_Skill.Hero_Tax_General.ToString(),false);
			skill.Add(Cita_Skill.Hero_DestroyCard1.ToString(),false);
			skillKeys.Add(Cita_Skill.Hero_Tax_General);
			skillKeys.Add(Cita_Skill.Hero_DestroyCard1);
			break;
		}
		//初始化已造钢匠铺和实验室的技能
		if(buildCards.Contains(Cita_UniqueCardID.TieJiangPu))
		{
			// Card skills come from buildings, not the role, so they are derived again on each
			// reset. A built card 22 adds the key "100", and a built card 25 adds the key "101".
			cardSkill.Add(Cita_Skill.Card_TieJiangPu.ToString(),false);
		}
		if(buildCards.Contains(Cita_UniqueCardID.ShiYanShi))
		{
			cardSkill.Add(Cita_Skill.Card_ShiYanShi.ToString(),false);
		}

	}
}

public class Cita_RoomMemberData
{
	public string nickName;																	//名字
	public string title = string.Empty;														//玩家title；在线限定title
	public int userid;																		//Id
	public string iconUrl;																	//头像
	public List<string> skinUrlList;														//自定义头像列表
	public int seatNum;																		//序号
	public int level;																		//级别
	public bool readyStatus;																//准备状态
	public bool offLine;																	//是否断线
	public bool speakStatus;	 															//正在说话中
	public bool isvip;	 																	//是否vip
	public Cita_UserGameData userGameData;													//该玩家在该游戏中的数据
	public int voiceMemberID = -1;
}
public class Cita_UserGameData   //游戏关联数据
{
	public int gameid;										//游戏id
	public int userid;										//玩家id
	public string gamename;									//游戏名称
	public string gameiconurl;								//游戏图标url
	public int score;										//竞技积分
	public int exp;											//经验值
	public int level;										//等级
	public int totalbout;									//总轮次
	public int winbout;										//总胜轮次
	public int losebout;									//总败轮次
	public int escapebout;									//总逃跑局数
	public int standings;									//名次
	public bool unlocked;									//是否解锁
}

/**
 * 技能数据
 * */
public class Cita_SkillData
{
  /// <summary>
  /// Each id defaults to -1 and each list starts empty, so a request only has to fill the fields
  /// its skill uses.
  /// </summary>
  public int skillid = -1;                       //技能id
  public int targetUserid = -1;                  //目标玩家id
  public int targetHeroid = -1;					 //目标角色id
  public List<int> cards = new List<int>();      //用到的手牌(用于换牌)
  public int destroyCardid = -1;                 //摧毁的建筑id
  public List<int> abandonCards = new List<int>();//将被抛弃的

  public Cita_SkillData()
  {
  }
  /// <summary>
  /// Sets only skillid. For example, new Cita_SkillData(Cita_Skill.Hero_Kill) gives skillid 0, with
  /// every other id still -1.
  /// </summary>
  public Cita_SkillData(int skillid)
  {
    this.skillid = skillid;
  }
}

/**
 * 技能用生成的临时数据
 * */
public class Cita_SkillResult
{
  public int coin = 0;
  public List<int> cards = new List<int>();

  public Cita_SkillResult()
  {
  }
}

/**
 * 结算得分信息 
 * */
public class Cita_GameOverPlayerResult
{
	public class ScoreSet
	{
		public int buildScore;         //累计建筑价值得分（9分封顶）
		public int fiveTypeScore;      //五色全收集
		public int firstFinishScore;   //首建成9幢结束比赛的时刻，时刻拥有这些建筑的玩家获得这个分数
		public int otherFinishScore;   //最后一轮结束的时间不是以上情况的玩家，获得这些得分
		public int specialScore;       //特殊建筑得分
		public int totalScore;         //该玩家得分总计
		public int lastHeroid;	       //结束时的角色id
	}

	public ScoreSet scoreSet = new ScoreSet();
	public int playerId;      
	public string avatarUrl;
	public string nickname;
	public int iswin;			//0、未结算(表示已退出) 1、普通玩家 2、胜利玩家       
	public int sortnum;           //排位（1.2.3.4）
	public int addGold;			//增加积分
	public int addStanding;		//增加名次信息 
	public int addExp;			//增加经验值
}
/**在线游戏断线重连数据**/
public class Cita_GameRecoverData
{
	public int currentPlayerId;			//当前玩家id
	public int currentHeroId;			//当前角色
	public int currentCrownPlayerID;			//当前皇冠玩家ID
	/// <summary>
	/// tableData, playerDataList and forPickCardList have no initializers and stay null until set.
	/// </summary>
	public Cita_TableData tableData;	//桌面数据
	public List<Cita_PlayerData> playerDataList;	//玩家信息
	public int timeLeft;				//倒数时间
	public int nowMsgCode;				//服务端此时通知客户端的要做的事
	public bool isMovie;				//是否处于动画过程中
	public List<int> forPickCardList;	//挑选牌库
	public int roundNum;			//回合数
}

/// <summary>
/// Role skills use 0 to 13 and card skills start at 100, so the two ranges stay distinct, including
/// as string keys in Cita_PlayerData's skill and cardSkill.
/// </summary>
public class Cita_Skill
{
	//角色技能
	public const int Hero_Kill = 0;				//杀人
	public const int Hero_Steal = 1;			//偷
	public const int Hero_ResetCards = 2;		//重置手上的牌
	public const int Hero_ExchangeCards = 3;	//交换手上的牌
	public const int Hero_Tax_King = 4;			//国王收税(KindaObject),皇室
	public const int Hero_Crown = 5;			//皇冠技能
	public const int Hero_Tax_Monk = 6;			//僧侣收税(Tansik),宗教
	public const int Hero_Guard = 7;            // 带有8号角色，不能对你的城市使用能力
	public const int Hero_Tax_Businessman = 8;	//商人收税(Bicara),商业
	public const int Hero_Trade = 9;			//交易
	public const int Hero_GainCards2 = 10;		//建筑师一回合额外抽2张卡
	public const int Hero_BuildCards3 = 11;		//第三轮建造三张卡
	public const int Hero_Tax_General = 12;		//将军技能
	public const int Hero_DestroyCard1 = 13;	//将军技能
	//卡牌技能
	public const int Card_TieJiangPu = 100;		//钢匠铺卡牌技能
	public const int Card_ShiYanShi = 101;		//试验室卡牌技能
}
/// <summary>
/// Each constant has a same-named Cita_Skill role-skill id; the two card skills have no text here.
/// </summary>
public class Cita_Skill_Describe
{
	//角色技能
	public const string Hero_Kill = "宣告一个角色，该角色被刺杀。\n该角色的回合直接跳过。";
	public const string Hero_Steal = "宣告一个角色，该角色被扒窃。\n当被扒窃的角色卡翻开时，立刻拿取该玩家的所有金币。";
	public const string Hero_ResetCards = "丢弃任意数量手牌并重新抽取等数量的手牌。";
	public const string Hero_ExchangeCards = "与一位玩家交换手牌。";
	public const string Hero_Tax_King = "你城市中每个皇家(黄色边框)建筑，获得1枚金币。";
	public const string Hero_Crown = "获得皇冠。下一轮第一个选择角色。";
	public const string Hero_Tax_Monk = "你城市中每个宗教(蓝色边框)建筑，获得1枚金币。";
	public const string Hero_Guard = "8号角色不能对你的城市使用能力。";
	public const string Hero_Tax_Businessman = "你城市中每个商业(绿色边框)建筑，获得1枚金币。";
	public const string Hero_Trade = "额外获得1枚金币。";
	public const string Hero_GainCards2 = "额外获得2张卡牌。";
	public const string Hero_BuildCards3 = "你可以建造3个建筑。";
	public const string Hero_Tax_General = "你城市中每个军事(红色边框)建筑，获得1枚金币。";
	public const string Hero_DestroyCard1 = "摧毁一个建筑，支付其费用减1数量的金币。";
}

/**
 * 角色定义
 * */
public class Cita_HeroRole
{
	//角色列表
	public const int None = 0;
	/// <summary>
	/// ResetHeroInfo switches on the values 1 to 8. None (0) matches no case, so a player reset
	/// with it gets no skills.
	/// </summary>
	public const int Killer = 1;
	public const int Thief = 2;
	public const int Magician = 3;
	public const int King = 4;
	public const int Monk = 5;
	public const int Businessman = 6;
	public const int Architect = 7;
	public const int General = 8;
}
/// <summary>
/// Ids 18 to 30 are named one by one here; ResetHeroInfo looks for 22 and 25 among a player's built
/// cards.
/// </summary>
public class Cita_UniqueCardID
{
	public const int MengGuiJie = 18;			//梦归街
	public const int BaoLei = 19;				//堡垒
	public const int DiaoXiang = 20;			//雕像（垃圾场，拆迁队）
	public const int XuYuanJing = 21;			//许愿井
	public const int TieJiangPu = 22;			//铁匠铺
	public const int GongChang = 23;			//工厂
	public const int CaiBaoKu = 24;				//采宝库
	public const int ShiYanShi = 25;			//实验室

	public const int DiTuShi = 26;				//地图室
	public const int CaiShiChang = 27;			//采石场
	public const int MoFaXueYuan = 28;			//魔法学院
	public const int LongMen = 29;				//龙门
	public const int TuShuGuan = 30;			//图书馆

}

/**
 * 卡牌类型
 * */
public class Cita_CardType
{
	public const int Religion = 0;  //宗教
	public const int Military = 1;	//军事
	public const int Royalty = 2;	//皇家
	public const int Business = 3;	//商业
	public const int Special = 4;	//特殊
}
/**
 * code消息 
 * */
public class Cita_MsgCode
{
	/// <summary>
	/// Turn steps use the consecutive codes 301 to 311. Game over, sync start, full sync and data
	/// error use 125, 320, 100 and 500.
	/// </summary>
	public const int CODE_INIT_PLAYERS_DATA                     = 301;
	public const int CODE_INIT_NEW_ROUND                        = 302;
	public const int CODE_SELECT_HERO_ROLE_START                = 303;
	public const int CODE_SELECT_HERO_ROLE_COMPLETE             = 304;
	public const int CODE_PLAYER_ACTION_START                   = 305;
	public const int CODE_PLAYER_ACTION_COMPLETE                = 306;
	public const int CODE_PLAYER_ACTION_PICK_COIN               = 307;
	public const int CODE_PLAYER_ACTION_PICK_CARD_ASKFOR        = 308;
	public const int CODE_PLAYER_ACTION_PICK_CARD_COMPLETE      = 309;
	public const int CODE_PLAYER_ACTION_BUILD_CARD              = 310;
	public const int CODE_PLAYER_ACTION_USE_SKILL               = 311;
	public const int CODE_GAME_OVER                             = 125;
	public const int CODE_DATA_SYNC_START                       = 320;		//数据同步开始
	public const int CODE_DATA_SYNC                             = 100;      //同步所有数据
	public const int CODE_PLAYER_DATA_ERROR						= 500;		//玩家数据出现不一致
}
/**
 * bodydata字段 
 * */

public class Cita_BodyData
{
	/// <summary>
	/// Field names of a message body; the trailing comments give the value type expected, such as
	/// List&lt;int&gt; for cards.
	/// </summary>
	public const string code = "code";	
	public const string body = "body";
	public const string timeout = "timeout";
	public const string userid = "userid";						//玩家id
	public const string targetUserid = "targetUserid";			//目标玩家id           int
	public const string heroid = "heroid";						//角色id
	public const string targetHeroid = "targetHeroid";			//目标角色id
	public const string cardid = "cardid";						//卡牌id
	public const string skillid = "skillid";					//技能id
	public const string cards = "cards";						//牌列表 List<int>
	
	public const string skilldata = "skilldata";				//技能数据 Cita_SkillData
	public const string skillresult = "skillresult";			//技能结果 Cita_SkillResult
	public const string gameOver = "gameOver";					//结果数据 List<Cita_GameOverPlayerResult>
	public const string playerDatas = "playerDatas";			//玩家列表信息数据 List<Cita_PlayerData>
	public const string tableData = "tableData";				//桌面数据
	public const string heroRoles = "heroRoles";				//选择角色列表
	public const string hideHeroRoles = "hideHeroRoles";		//背面朝上 
	public const string showHeroRoles = "showHeroRoles";		//正面朝上
	public const string gameRecoverData = "gameRecoverData";	//游戏数据
	public const string fromserver = "fromserver";				//从服务器过来
	public const string goldnum = "goldnum";					//金币数

	public const string cardids = "cardids";					//卡牌ids
	public const string isLast = "isLast";						//是否最后一轮
	public const string dataError = "dataError";				//数据不一致				
}

public class Cita_PlayerActionType
{
	public const int ActionMain = 0;      //正常回合
	public const int ActionReset = 1;     //建筑师(需要张数的作为subcode)
	public const int ActionAbandonCard = 3;      //弃牌
}

public class Cita_PlayerScores
{
	public int playerId;
	public int score;
	public int score1;
	public int score2;
	public int score3;
}	

/**工具**/
class Cita_Tools
{
	/// <summary>
	/// Deep-copies by serializing the whole object graph into memory and reading it back, so the
	/// copy shares no lists or objects with the input. T and every object it reaches must be marked
	/// [System.Serializable], or Serialize throws. Cita_TableData and Cita_PlayerData are marked;
	/// Cita_CardData and Cita_GameRecoverData are not.
	/// </summary>
	public static T Clone<T>(T RealObject)
	{
		using (System.IO.Stream objectStream = new System.IO.MemoryStream())
		{
			System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Serialize(objectStream, RealObject);
			// Serialize leaves the position at the end, so without this rewind Deserialize would
			// find no data.
			objectStream.Seek(0, System.IO.SeekOrigin.Begin);
			return (T)formatter.Deserialize(objectStream);
		}
	}

	public static int Random (int min , int max)
	{
		// A fresh GUID gives each call its own seed, so calls made in the same instant don't share
		// the time-based default seed of System.Random.
		byte[] buffer = System.Guid.NewGuid().ToByteArray();
		int iSeed = System.BitConverter.ToInt32(buffer, 0);
		// Next excludes max, so Random(1, 9) returns 1 to 8. When min equals max it returns min,
		// and when min is above max it throws ArgumentOutOfRangeException.
		int result = new System.Random(iSeed).Next(min,max);
		return result;
	}
	
}
