/*
 * Runs the server side of a tile-laying park game for two to four seats. InitGameData builds the
 * shared piles, map stacks, score cards and gold-card stacks. StartGame sends them to clients,
 * then deals starting maps and first cards on a timed schedule. Every later move, whether parsed
 * from client JSON or produced by AutoAction for robots and timed-out players, goes through
 * PlayerAction. PlayerAction validates the move, updates piles and the acting player's hand, and
 * drives the turn through the shared fields playerActionType, needPutMap and coveredResources.
 * Once the actor is Idle with no map pending, it checks the end condition and passes the turn.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game master keeps one mutable game state. playerActionType says what the seat at nowSeat may
/// do next. needPutMap is set while a taken map still has to be placed. coveredResources holds the
/// rewards a card placement earned and not yet claimed, and it is null when none are left. Seat
/// numbers used by PlayerAction are positions in playerBeans, so that list's order must not change
/// during a game.
/// </summary>
public class BearsPark_Master : AlvaraBaseMaster
{
	//可以执行的操作
	PlayerActionType playerActionType;

	//是否需要放置地图块（触发当前处理）
	bool needPutMap;

	//可以选择的资源，如果需要触发地图块的话，需要先搁置
	List<int> coveredResources;

	//游戏数据
	public List<BearsPark_CardBean> wcCards = new List<BearsPark_CardBean>();
	/// <summary>
	/// Terrain piles are wcCards (type 1), playgrounds (2), foodStreets (3) and rivers (4). Every
	/// card in a pile is a copy of the same template at rotation 0. Cards are always drawn from the
	/// end of a pile.
	/// </summary>
	public List<BearsPark_CardBean> playgrounds = new List<BearsPark_CardBean>();
	public List<BearsPark_CardBean> foodStreets = new List<BearsPark_CardBean>();
	public List<BearsPark_CardBean> rivers = new List<BearsPark_CardBean>();
	/// <summary>
	/// House piles for types 5 to 8. Each holds one card per entry of the player-count score list
	/// that InitGameData builds, so house values differ only in score.
	/// </summary>
	public List<BearsPark_CardBean> houses_bjx = new List<BearsPark_CardBean>();
	public List<BearsPark_CardBean> houses_xm = new List<BearsPark_CardBean>();
	public List<BearsPark_CardBean> houses_gbx = new List<BearsPark_CardBean>();
	public List<BearsPark_CardBean> houses_wwx = new List<BearsPark_CardBean>();
	/// <summary>
	/// Fence cards are the only pile that is searched by card type instead of popped from the end,
	/// because each fence copied from the configuration keeps its own type, score and bearType.
	/// </summary>
	public List<BearsPark_CardBean> fences = new List<BearsPark_CardBean>();

	/// <summary>
	/// The shuffled normal maps, split into two draw stacks. When the count is odd, maps1 gets the
	/// smaller half. Maps are always taken from the end of a stack.
	/// </summary>
	public List<BearsPark_MapBean> maps1 = new List<BearsPark_MapBean>();
	public List<BearsPark_MapBean> maps2 = new List<BearsPark_MapBean>();

	/// <summary>
	/// The map-completion rewards, stored in ascending value. Because awards pop from the end, the
	/// first map completed earns the highest value.
	/// </summary>
	public List<BearsPark_ScoreCardBean> scoreCards = new List<BearsPark_ScoreCardBean>();

	/// <summary>
	/// Three gold-card stacks. Each inner list is popped from its end when
	/// JudgePlayerReceiveAGoldCard reports that its goal has been met.
	/// </summary>
	public List<List<BearsPark_GoldCardBean>> goldCardBeansList = new List<List<BearsPark_GoldCardBean>>();

	public DateTime startTimeSeconds;

	//所有玩家
	List<BearsPark_PlayerBean> playerBeans = new List<BearsPark_PlayerBean>();

    public BearsPark_Master()
    {
    }

    /// <summary>
    /// Copies only connection and profile fields onto existing players matched by playerId. Players
    /// not already in playerBeans are ignored, and scores, hands and seats are left as they are.
    /// </summary>
    public override void RefreshPlayers(List<AlvaraBasePlayerBean> players)
    {
		for (int i = 0; i < players.Count; i++)
		{
			AlvaraBasePlayerBean player = players[i];
			foreach (BearsPark_PlayerBean playerBean in playerBeans)
			{
				if (playerBean.playerId == player.playerId)
				{
                    playerBean.offLine = player.offLine;
                    playerBean.isVip = player.isVip;
                    playerBean.iconUrl = player.iconUrl;
					playerBean.nickname = player.nickname;
					playerBean.skinUrlList = player.skinUrlList;
				}
			}
		}
    }

    public override void InitPlayers(List<AlvaraBasePlayerBean> players)
    {
		// Builds a fresh list instead of editing the old one, so any state from a previous game
		// held on the old player objects is dropped. The input order becomes the seat order used
		// everywhere else.
		List<BearsPark_PlayerBean> playerBeans_new = new List<BearsPark_PlayerBean>();
		for (int i = 0; i < players.Count; i++)
		{
			AlvaraBasePlayerBean player = players[i];
			playerBeans_new.Add(new BearsPark_PlayerBean { 
                isrobot = player.isrobot,
                playerId = player.playerId,
                seatNum = player.seatNum,
                isVip = player.isVip,
                skinUrlList = player.skinUrlList,
                iconUrl = player.iconUrl,
                nickname = player.nickname
            });
		}
		this.playerBeans = playerBeans_new;
    }

    /// <summary>
    /// Fixed identifier that this master reports to the hosting framework.
    /// </summary>
    public override string GetMasterName()
    {
		return "barenparkmaster";
    }

    /// <summary>
    /// Reports only identity, robot and offline flags. Profile data and scores are not part of this
    /// summary.
    /// </summary>
    public override List<AlvaraBasePlayerBean> GetPlayersInfo()
    {
		List<AlvaraBasePlayerBean> playersInfo = new List<AlvaraBasePlayerBean>();
		foreach (BearsPark_PlayerBean playerBean in playerBeans)
		{
			playersInfo.Add(new AlvaraBasePlayerBean{
				playerId = playerBean.playerId,
                isrobot = playerBean.isrobot,
                offLine = playerBean.offLine
            });
		}
		return playersInfo;
    }

	/// <summary>
	/// Supplies ranking data: score first, and in score1 the total number of pieces across all
	/// placed cards. For example, finished cards with 3, 4 and 1 pieces give score1 = 8.
	/// </summary>
	public override List<AlvaraJaveOrderPlayerBean> GetPlayersCompareData()
	{
		List<AlvaraJaveOrderPlayerBean> playerCompareDatas = new List<AlvaraJaveOrderPlayerBean>();
		foreach (var playerBean in this.playerBeans)
		{
			int maxWallLength = 0;
			foreach (var card in playerBean.finishedCards)
			{
				maxWallLength += card.pices.Count;
			}
			playerCompareDatas.Add(new AlvaraJaveOrderPlayerBean { playerId = playerBean.playerId, score = playerBean.score, score1 = maxWallLength });
		}
		return playerCompareDatas;
	}

    public override void ReceivePlayerActionMessage(string jsonString)
    {
		// The action is applied before the echo is sent. In mode 2 the raw JSON is re-sent with
		// datarecord set, so the log holds the exact text that was received.
		BearsPark_ActionBean actionBean = LitJson.JsonMapper.ToObject<BearsPark_ActionBean>(jsonString);

		PlayerAction(actionBean);

        if (mode == 2)
        {
            //写入日志
            BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean { code = (int)BearsParkMessageCode.PlayerAction
                , fromserver = true, body = jsonString, datarecord = true };
            SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
        }
    }

    public override void ReceiveRequestRecoverMessage(int playerId)
    {
		// Stays -1 if the requester is not seated. The snapshot is still sent in that case.
		int seatNum = -1;
		for (int i = 0; i < playerBeans.Count; i++)
		{
			BearsPark_PlayerBean playerBean = playerBeans[i];
			if (playerBean.playerId == playerId)
			{
				// The seat is the list index, which matches how PlayerAction and the turn order
				// address players.
				seatNum = i;
				break;
			}
		}
		// Snapshot of the whole live state so a reconnecting client can rebuild the board. The
		// lists are referenced, not copied, and are serialized right away, so they reflect state
		// at the moment of sending. isTimeOut tells the client whether auto-play has taken over
		// the current turn.
		BearsPark_RecoverBean recoverBean = new BearsPark_RecoverBean
		{
			playerId = playerId,
			seatNum = seatNum,
			currentPlayerId = playerBeans[nowSeat].playerId,
			currentSeatNum = nowSeat,
			actionType=(int)playerActionType,
			leftTime = leftTime,
			isTimeOut = playerActionState == (int)PlayerActionState.TimeOut,
			needPutMap = needPutMap,
			coveredResources = coveredResources,
			gameBean = new BearsPark_GameBean
			{
				wcCards = wcCards,
				playgrounds = playgrounds,
				foodStreets = foodStreets,
				rivers = rivers,
				houses_bjx = houses_bjx,
				houses_xm = houses_xm,
				houses_gbx = houses_gbx,
				houses_wwx=houses_wwx,
				fences = fences,
				maps1 = maps1,
				maps2 = maps2,
				scoreCards = scoreCards,
				goldCardBeansList = goldCardBeansList
			},
			playerBeans = playerBeans
		};
		// The snapshot is nested as a JSON string inside the message body, so clients decode it
		// twice. The same pattern is used for every message this class sends.
		BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.Recover,
            fromserver = true,
            body = LitJson.JsonMapper.ToJson(recoverBean)
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
    }

    public override string GetGameOverBodyJsonString(List<AlvaraJavaGameOverPlayerBean> playerAddsBean, AlvaraBaseGameOverBean gameOverBean)
    {
		List<BearsPark_GameOverPlayerBean> gameOverPlayers = new List<BearsPark_GameOverPlayerBean>();
		// A null list means no rewards came from the server. Rankings are then computed locally
		// from scores.
		if (playerAddsBean == null)
		{
			foreach (BearsPark_PlayerBean playerBean in playerBeans)
			{
				gameOverPlayers.Add(new BearsPark_GameOverPlayerBean
				{
					playerId = playerBean.playerId,
					seatNum = playerBeans.IndexOf(playerBean),
					nickname = playerBean.nickname,
					iconUrl = playerBean.iconUrl,
					isVip = playerBean.isVip,
					score = playerBean.score,
					skinUrlList = playerBean.skinUrlList
				});
			}
			// Sorts in descending order: a higher score ranks first. On a tie, the player with
			// more placed card pieces ranks first. For example, 20 points with 15 pieces beats 20
			// points with 12. seatNum was filled from IndexOf, so it indexes playerBeans directly.
			gameOverPlayers.Sort((BearsPark_GameOverPlayerBean x, BearsPark_GameOverPlayerBean y) =>
			 {
				 if (x.score < y.score) return 1;
				 else if (x.score > y.score) return -1;
				 else
				 {
					 int playerWallLength=0;
					 foreach (var card in playerBeans[x.seatNum].finishedCards)
					 {
						 playerWallLength+= card.pices.Count;
					 }
					 int playerWallLength1 = 0;
					 foreach (var card in playerBeans[y.seatNum].finishedCards)
					 {
                         playerWallLength1 += card.pices.Count;
                     }
					 if (playerWallLength < playerWallLength1) return 1;
					 else if (playerWallLength > playerWallLength1) return -1;
					 else return 0;
				 }
			 });
			// sortnum becomes the 0-based rank after sorting. Equal players keep whichever order
			// the sort produced.
			for (int i = 0; i < gameOverPlayers.Count; i++)
				gameOverPlayers[i].sortnum = i;
		}
		else
		{
			// When server rewards are supplied, their sortnum decides the order. Local data only
			// fills in display fields and the score.
			foreach (AlvaraJavaGameOverPlayerBean playerAddBean in playerAddsBean)
			{
				BearsPark_GameOverPlayerBean gameOverPlayerBean = new BearsPark_GameOverPlayerBean {  
					playerId=playerAddBean.userid,
					addExp=playerAddBean.exp,
					addGold=playerAddBean.gold,
					addStanding=playerAddBean.standings,
					isEscape=playerAddBean.isescape,
					sortnum=playerAddBean.sortnum
				};
				// Players in the reward list with no seated match keep empty profile fields and
				// score 0.
				foreach (BearsPark_PlayerBean playerBean in playerBeans)
				{
					if (playerBean.playerId == gameOverPlayerBean.playerId)
					{
                        gameOverPlayerBean.nickname = playerBean.nickname;
                        gameOverPlayerBean.iconUrl = playerBean.iconUrl;
						gameOverPlayerBean.isVip = playerBean.isVip;
						gameOverPlayerBean.skinUrlList = playerBean.skinUrlList;
						gameOverPlayerBean.score = playerBean.score;
                        break;
					}
				}
				gameOverPlayers.Add(gameOverPlayerBean);
			}
			// Ascending sortnum, so rank 0 is listed first.
			gameOverPlayers.Sort((BearsPark_GameOverPlayerBean x, BearsPark_GameOverPlayerBean y) =>
			{
                if (x.sortnum > y.sortnum) return 1;
				else if (x.sortnum==y.sortnum) return 0;
                else return -1;
            });
		}
		BearsPark_GameOverBean gameOverBean_new = new BearsPark_GameOverBean
		{
			useStep=gameOverBean.useStep,
			players=gameOverPlayers
		};
		return LitJson.JsonMapper.ToJson(gameOverBean_new);
    }

    /// <summary>
    /// Must run after InitPlayers, because pile sizes and score values depend on playerBeans.Count.
    /// Every card is a fresh copy of a template in BearsPark_GameDatas, so later rotation and
    /// placement never change the configuration data.
    /// </summary>
    public override void InitGameData()
	{
		// Ten restroom cards and ten playground cards whatever the player count. Each is reset to
		// rotation 0 so the piece coordinates start from the template orientation.
		for (int i = 0; i < 10; i++)
		{
			BearsPark_CardBean cardBean_new = new BearsPark_CardBean();
			BearsPark_CardBean cardBean = BearsPark_GameDatas.cards[0];
			cardBean_new.type = cardBean.type;
			foreach (BearsPark_CardPiceBean cardPiceBean in cardBean.pices)
			{
				cardBean_new.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
			BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new,0);
			this.wcCards.Add(cardBean_new);

		}//end for


		//playground
		for (int i = 0; i < 10; i++)
		{
			BearsPark_CardBean cardBean_new = new BearsPark_CardBean();
			BearsPark_CardBean cardBean = BearsPark_GameDatas.cards[1];
			cardBean_new.type = cardBean.type;
			foreach (var cardPiceBean in cardBean.pices)
			{
				cardBean_new.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new, 0);
            this.playgrounds.Add(cardBean_new);
		}


		//fence
		foreach (BearsPark_CardBean card_fence in BearsPark_GameDatas.cards_fence)
		{
			// Fences keep their own type, so each fence in cards_fence is a distinct card that
			// PlayerChooseACard finds by type.
			BearsPark_CardBean cardBean_new = new BearsPark_CardBean { type=card_fence.type,score=card_fence.score,bearType=card_fence.bearType };
			foreach (BearsPark_CardPiceBean piceBean in card_fence.pices)
			{
				cardBean_new.pices.Add(new BearsPark_CardPiceBean
				{ xy = piceBean.xy });
			}
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new,0);
            this.fences.Add(cardBean_new);
		}

		//maps
		int playerMaxNum = 16;
		// Only counts 2, 3 and 4 assign these lists. The house and score-card loops below read
		// them, so the setup assumes one of those counts.
		List<int> scores = null;
		List<int> scoreCardValueList = null;
		// Worked example for 3 players: 12 food streets and 12 rivers, houses scored 2 to 6 (five
		// of each of the four kinds), and score cards 3 to 14, handed out 14 first.
		switch (playerBeans.Count)
		{
			case 2:
				playerMaxNum = 8;
				scores = new List<int> { 2, 4, 6 };
				scoreCardValueList = new List<int> { 2,4,6,8,10,12,14,16 };
				break;
			case 3:
				playerMaxNum = 12;
				scores = new List<int> { 2, 3, 4, 5, 6 };
				scoreCardValueList = new List<int> { 3,4,5,6,7,8,9,10,11,12,13,14 };
				break;
			case 4:
				playerMaxNum = 16;
				scores = new List<int> { 1, 2, 3, 4, 5, 6, 7 };
				scoreCardValueList = new List<int> { 1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16 };
				break;
		}

		//food streets and rivers
		for (int i = 0; i < playerMaxNum; i++)
		{
			// One food street and one river per loop pass, so both piles always start at the same
			// size.
			BearsPark_CardBean cardBean_new = new BearsPark_CardBean();
			BearsPark_CardBean cardBean = BearsPark_GameDatas.cards[2];
			cardBean_new.type = cardBean.type;
			foreach (var cardPiceBean in cardBean.pices)
				cardBean_new.pices.Add(new BearsPark_CardPiceBean { xy = cardPiceBean.xy });
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new, 0);
            this.foodStreets.Add(cardBean_new);


            BearsPark_CardBean cardBean_new1 = new BearsPark_CardBean();
			BearsPark_CardBean cardBean1 = BearsPark_GameDatas.cards[3];
			cardBean_new1.type = cardBean1.type;
			foreach (var cardPiceBean in cardBean1.pices)
			{
				cardBean_new1.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new1, 0);
            this.rivers.Add(cardBean_new1);
		}

		//houses
		for (int i = 0; i < scores.Count; i++)
		{
			// Each pass adds one house of each of the four kinds with the same score, so the four
			// house piles start as equal score ladders.
			BearsPark_CardBean cardBean_new = new BearsPark_CardBean();
			BearsPark_CardBean cardBean = BearsPark_GameDatas.cards[4];
			cardBean_new.type = cardBean.type;
			foreach (var cardPiceBean in cardBean.pices)
			{
				cardBean_new.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
			cardBean_new.bearType = cardBean.bearType;
            cardBean_new.score = scores[i];
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new, 0);
            this.houses_bjx.Add(cardBean_new);


            BearsPark_CardBean cardBean_new1 = new BearsPark_CardBean();
			BearsPark_CardBean cardBean1 = BearsPark_GameDatas.cards[5];
			cardBean_new1.type = cardBean1.type;
			foreach (var cardPiceBean in cardBean1.pices)
			{
				cardBean_new1.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
			cardBean_new1.bearType = cardBean1.bearType;
            cardBean_new1.score = scores[i];
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new1, 0);
            this.houses_xm.Add(cardBean_new1);

            BearsPark_CardBean cardBean_new2 = new BearsPark_CardBean();
			BearsPark_CardBean cardBean2 = BearsPark_GameDatas.cards[6];
			cardBean_new2.type = cardBean2.type;
			foreach (var cardPiceBean in cardBean2.pices)
			{
				cardBean_new2.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
			cardBean_new2.bearType = cardBean2.bearType;
            cardBean_new2.score = scores[i];
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new2, 0);
            this.houses_gbx.Add(cardBean_new2);


            BearsPark_CardBean cardBean_new3 = new BearsPark_CardBean();
			BearsPark_CardBean cardBean3 = BearsPark_GameDatas.cards[7];
			cardBean_new3.type = cardBean3.type;
			foreach (var cardPiceBean in cardBean3.pices)
			{
				cardBean_new3.pices.Add(new BearsPark_CardPiceBean
				{
					xy = cardPiceBean.xy
				});
			}
			cardBean_new3.bearType = cardBean3.bearType;
            cardBean_new3.score = scores[i];
            BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean_new3, 0);
            this.houses_wwx.Add(cardBean_new3);
		}

		//scorecards
		for (int i = 0; i < scoreCardValueList.Count; i++)
		{
			// Score cards are added in ascending order. The end of the list, which is awarded
			// first, therefore holds the largest value.
			BearsPark_ScoreCardBean cardBean = new BearsPark_ScoreCardBean {
				score=scoreCardValueList[i]
			};
            scoreCards.Add(cardBean);
		}

		//Maps
		List<BearsPark_MapBean> maps = new List<BearsPark_MapBean>();
		// Copies the normal map templates, pieces included, so that placing a map does not change
		// the configuration.
		foreach (var mapBean in BearsPark_GameDatas.normalMapList)
		{
			BearsPark_MapBean mapBean_new = new BearsPark_MapBean { type = mapBean.type, placeXy = mapBean.placeXy };
			foreach (var piceBean in mapBean.pices)
			{
				mapBean_new.pices.Add(new BearsPark_MapPiceBean
				{
					xy = piceBean.xy,
					actionType = piceBean.actionType
				});
			}
			maps.Add(mapBean_new);
		}
		//shuffle maps
		for (int i = 0; i < maps.Count; i++)
		{
			BearsPark_MapBean temp = maps[i];
			// Swaps each position with the one RandomInt returns. The third argument is the loop
			// index, passed along with the range.
			int rand = RandomInt(0,maps.Count,i);
			maps[i] = maps[rand];
			maps[rand] = temp;
		}
		for (int i = 0; i < maps.Count; i++)
		{
			// Integer halving: 7 maps give maps1 the first 3 and maps2 the other 4.
			if (i < (maps.Count / 2))
			{
				maps1.Add(maps[i]);
			}
			else
			{
				maps2.Add(maps[i]);
			}
		}

		//golds
		List<int> list = new List<int>{ 1,2,3,4,5,6,7,8,9,10};
		// Names the same list, not a copy. The shuffle reorders list itself.
		List<int> newGoldList = list;
		for (int i = 0; i < newGoldList.Count; i++)
		{
			int temp = newGoldList[i];
            int rand = RandomInt(0, newGoldList.Count,i);
            newGoldList[i] = newGoldList[rand];
            newGoldList[rand] = temp;
		}
		// The first three shuffled numbers choose three of the ten gold-card groups in
		// BearsPark_GameDatas.goldList, using number minus one as the index.
		for (int i = 0; i < 3; i++)
		{
            List<BearsPark_GoldCardBean> list_g = BearsPark_GameDatas.goldList[newGoldList[i] - 1];
            // Only the first three entries of a group are used, stored in reverse. The card at
            // index 0 ends up last, so it is the one awarded first.
            this.goldCardBeansList.Add(new List<BearsPark_GoldCardBean>
			{
				new BearsPark_GoldCardBean
				{
					type=list_g[2].type,
					score=list_g[2].score
				}
				,
                new BearsPark_GoldCardBean
                {
                    type=list_g[1].type,
                    score=list_g[1].score
                }
                ,
                new BearsPark_GoldCardBean
                {
                    type=list_g[0].type,
                    score=list_g[0].score
                }
			});
		}

	}

    public override void StartGame()
    {
		// The order matters: clients get the piles first, starting maps two seconds later, first
		// cards at four seconds, and the first turn cue at six. SendFirstCardsMsg takes cards from
		// the piles that were just sent.
		SendGameIntiDatas();

		Delay(2, () =>
		{
			SendStartMapsMsg();
		});
		Delay(4, () =>
		{
			SendFirstCardsMsg();
		});
		Delay(6, () =>
		{
			SendPlayerTurnMsg();
		});
    }

	/// <summary>
	/// 发送初始化游戏数据
	/// </summary>
	private void SendGameIntiDatas()
    {
		// Lists are referenced and serialized at once, so the message reflects the piles as they
		// are at this moment.
		BearsPark_GameBean gameBean = new BearsPark_GameBean
		{
			wcCards=wcCards,
			playgrounds=playgrounds,
			foodStreets=foodStreets,
			rivers=rivers,
			houses_bjx=houses_bjx,
			houses_xm=houses_xm,
			houses_gbx=houses_gbx,
			houses_wwx=houses_wwx,
			fences=fences,
			maps1=maps1,
			maps2=maps2,
			scoreCards=scoreCards,
			goldCardBeansList= goldCardBeansList
		};
        string bodyJsonString =LitJson.JsonMapper.ToJson( gameBean);

        // datarecord marks the message for the replay log, as the Chinese comment below says.
        BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.GameInitData,
            fromserver = true,
            body = bodyJsonString,
			//记录游戏数据用于回放
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
    }

	/// <summary>
	/// 发送开始所有玩家开始的地块给全部玩家
	/// </summary>
	private void SendStartMapsMsg()
	{
		// The start map types 1 to 4 are shuffled. Each player gets a different one.
		List<int> startTypes = new List<int>{1,2,3,4};
		//乱序
		for (int i = 0; i < startTypes.Count; i++)
		{
			int temp = startTypes[i];
			int rand = RandomInt(0, startTypes.Count, i);
            startTypes[i] = startTypes[rand];
            startTypes[rand] = temp;
		}
		//只要4个打
		for (int i = 0; i < (4 - playerBeans.Count); i++)
		{
			// Drops one type for each missing seat. With 3 players one type is removed, leaving
			// three.
			startTypes.RemoveAt(startTypes.Count - 1);
		}
		for (int i = 0; i < playerBeans.Count; i++)
		{
			BearsPark_PlayerBean playerBean = playerBeans[i];
			// placeXy is the origin. Each starting map is anchored at (0,0) and later maps are
			// placed relative to it.
			BearsPark_MapBean mapBean = new BearsPark_MapBean { type = startTypes[i],placeXy=new int[2] };

			//复制配置数据
			BearsPark_MapBean mapBean1 = BearsPark_GameDatas.StartMapList[startTypes[i] - 1];
			foreach (var mapPiceBean in mapBean1.pices)
			{
				mapBean.pices.Add(new BearsPark_MapPiceBean
				{
					xy = mapPiceBean.xy,
					actionType = mapPiceBean.actionType
				});
			}
			// Converts piece coordinates to board coordinates for the origin before the pieces
			// join allMapPices, the grid that later card placement is checked against.
			BearsPark_Tool.ChangeMapBeanForAddMap(mapBean,new int[2]);
            playerBean.finishedMaps.Add(mapBean);

            foreach (var mapPiceBean in mapBean.pices)
            {
                playerBean.allMapPices.Add(mapPiceBean);
            }
		}
		// Only the type list is sent. Clients rebuild each starting board from their own copy of
		// the start maps.
		BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
		{
			code = (int)BearsParkMessageCode.StartMaps,
			fromserver = true,
			body=LitJson.JsonMapper.ToJson(startTypes),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
	}


	/// <summary>
	/// 发送选择第一张牌的消息
	/// </summary>
	private void SendFirstCardsMsg()
	{
		List<int> firstCards = null;
		// The values are pile types. With 4 players two seats receive a playground (type 2).
		switch (playerBeans.Count)
		{
			case 2:
				firstCards = new List<int> { 1, 2 };
				break;
			case 3:
				firstCards = new List<int> { 1, 2, 3 };
                break;
			case 4:
				firstCards = new List<int> { 1, 2,2,3 };
                break;
		}
		// Rotates right once per startSeat step, so the first entry lines up with the starting
		// seat. For {1,2,2,3} with startSeat 1: remove 3, insert it at the front, giving
		// {3,1,2,2}. Remove drops the first equal value, but because the values are equal the
		// result is still a rotation.
		for (int i = 0; i < startSeat; i++)
		{
			int lastFirstCard = firstCards[firstCards.Count - 1];
			firstCards.Remove(lastFirstCard);
			firstCards.Insert(0, lastFirstCard);
		}
		for (int i = 0; i < firstCards.Count; i++)
		{
            // Calls PlayerChooseACard directly, not PlayerAction, so these handouts bypass seat
            // checks and do not touch the turn state.
            PlayerChooseACard(i, firstCards[i]);
		}
		BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.FirstCardAndStartIndex,
            fromserver = true,
            body = LitJson.JsonMapper.ToJson(firstCards),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
	}


	/// <summary>
	/// 发送让某个玩家操作的数据
	/// </summary>
	private void SendPlayerTurnMsg()
	{
        //可以放牌
        playerActionType = PlayerActionType.CanAction;

		// Sets CanAction before the cue so that a recovery snapshot or a timeout during the cue
		// sees the right phase. The body names the seat whose turn it is.
		BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.PlayerActionCue,
            fromserver = true,
			body = LitJson.JsonMapper.ToJson(new Dictionary<string,object> { { "code", 1 },{ "seatNum", nowSeat } }),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
		// Only mode 2 runs a turn timer. When it expires, AutoAction plays for the human.
		if (mode == 2)
		{
            //设置思考时间
            this.leftTime = this.actionTime;
            this.StartTimer();
        }


        //如果下个玩家是机器人的话触发行动
        BearsPark_PlayerBean playerBean = playerBeans[nowSeat];
        // Robots act after 2 seconds, or after 10 in mode 2. That is long enough for clients to
        // show the cue.
        if (playerBean.isrobot)
		{
			//2秒后操作
			int delay = 2;
			if (mode == 2)
			{
				delay = 10;
			}
			Delay(delay, () =>
			{
				AutoAction();
			});
		}
	}

    /// <summary>
    /// 超时//机器人执行操作
    /// </summary>
    public override void AutoAction()
    {
		// Called for robots and, through the timer, for humans who run out of time. It plays
		// whatever phase the seat is currently in.
		BearsPark_PlayerBean playerBean = playerBeans[nowSeat];

		// In mode 2 a human whose turn reaches auto-play three times in a row is kicked and the
		// counter restarts. Any real human action resets the counter in PlayerAction, so only
		// consecutive misses count.
		if (mode == 2)
		{
			//正式场不是机器人+无动作3次提出
			if (!playerBean.isrobot)
			{
				//无动作加1
				playerBean.noActionCount += 1;
				if(playerBean.noActionCount == 3)
                {
					//清理
					playerBean.noActionCount = 0;
					//提出
					KickPlayer(playerBean.playerId);
				}
			}
		}

		///玩家需要执行的操作
		switch (playerActionType)
		{
			//选取积木块
			case PlayerActionType.CanAction:
                // First choice: a card already in hand that the AI can place. It is sent before it
                // is applied, so clients receive it before any follow-up messages that
                // PlayerAction schedules.
                BearsPark_ActionBean bestCardPutAction = BearsPark_AI.ComputPutACard(playerBean);
                if (bestCardPutAction != null)
				{
                    BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
                    {
                        code = (int)BearsParkMessageCode.PlayerAction,
                        fromserver = true,
                        body = LitJson.JsonMapper.ToJson(bestCardPutAction),
                        datarecord = true
                    };
                    SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
					PlayerAction(bestCardPutAction);
                }
                else
				{
					// If no card in hand fits, a terrain card is taken instead. That pick, made in
					// the CanAction phase, ends the turn through PlayerAction. With all four
					// terrain piles empty the seat simply passes after 2 seconds.
					if(wcCards.Count + playgrounds.Count + foodStreets.Count + rivers.Count>0)
					{
                        //从场地积木内拿，优先选取场地外空置积木
                        AutoGetCard1();
					}
					else
					{
                        //此时此人已经抢无可抢了，停顿2秒开始下个玩家
                        Delay(2, () =>
						{
							ToNextSeat();
							SendPlayerTurnMsg();
						});
                    }
                }
                break;
			//选取资源
			case PlayerActionType.ChooseResource:
                // In the reward phase every pending reward is claimed automatically.
                AutoGetAllResource();
                break;
		}
		// A map taken during this move still has to be placed. After a 2-second pause the AI
		// places every map in hand.
		if (needPutMap)
		{
			//触发地图放置项
			//等两秒
			Delay(2, () =>
			{
				AutoPutMap();
			});
		}
    }

	/// <summary>
	/// 自动选择资源
	/// </summary>
	private void AutoGetAllResource()
	{
		// Works on a copy, because each delayed pick goes through PlayerAction, which removes
		// entries from coveredResources or sets it to null.
		if(coveredResources != null)
		{
            List<int> cs = new List<int>();
            foreach (var item in coveredResources)
            {
                cs.Add(item);
            }
            // The literals 1 to 4 are compared with the entries PlayerPutACard stored. Each entry
            // picks the matching helper, and picks are staggered by i seconds so that they reach
            // clients in order.
            for (int i = 0; i < cs.Count; i++)
            {
                int type = cs[i];
                switch (type)
                {
                    //场地积木块
                    case 1:
                        Delay(i, () =>
                        {
                            AutoGetCard1();
                        });
                        break;
                    //围墙
                    case 2:
                        Delay(i, () =>
                        {
                            AutoGetCard2();
                        });
                        break;
                    //任意围墙
                    case 3:
                        Delay(i, () =>
                        {
                            AutoGetCard3();
                        });
                        break;
                    //地块内容
                    case 4:
                        Delay(i, () =>
                        {
                            AutoGetCard4();
                        });
                        break;
                }
            }
		}
	}

	/// <summary>
	/// 自动选择资源1
	/// </summary>
	private void AutoGetCard1()
	{
		// Chooses at random among the non-empty terrain piles. Does nothing if all four are empty.
		List<int> ss = new List<int>();
		if (wcCards.Count > 0)
		{
			ss.Add(1);
		}
		if (playgrounds.Count > 0)
		{
			ss.Add(2);
		}
		if (foodStreets.Count > 0)
		{
			ss.Add(3);
		}
		if (rivers.Count > 0)
		{
			ss.Add(4);
		}
		if (ss.Count > 0)
		{
			// With ss = {1,3}, a RandomInt result of 1 picks food streets (type 3).
			int cardType = ss[RandomInt(0,ss.Count,0)];
			BearsPark_ActionBean actionBean = new BearsPark_ActionBean {
				isrobot = true,
				isRobort=true,
				playerId = playerBeans[nowSeat].playerId,
				seatNum = nowSeat,
				actionType = (int)DamnitAPlaceActionType.GetACard,
				cardType = cardType
			};
            // Applied before it is sent, the reverse of the AutoAction path.
            PlayerAction(actionBean);

            //返回给服务器
            BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
            {
                code = (int)BearsParkMessageCode.PlayerAction,
                fromserver = true,
                body = LitJson.JsonMapper.ToJson(actionBean),
                datarecord = true
            };
            SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
		}
	}

    /// <summary>
    /// 自动选择资源2
    /// </summary>
    private void AutoGetCard2()
    {
        // Prefers a random non-empty house pile and falls back to terrain. PlayerPutACard only
        // grants this reward when houses and terrain together can cover it.
        List<int> ss = new List<int>();
        if (houses_bjx.Count > 0)
        {
            ss.Add(5);
        }
        if (houses_xm.Count > 0)
        {
            ss.Add(6);
        }
        if (houses_gbx.Count > 0)
        {
            ss.Add(7);
        }
        if (houses_wwx.Count > 0)
        {
            ss.Add(8);
        }
        // Stays 0 only if both the house and the terrain lists end up empty.
        int cardType = 0;
        if (ss.Count > 0)
        {
            cardType = ss[RandomInt(0,ss.Count,0)];
        }
        else
        {
            ss = new List<int>();
            if (wcCards.Count > 0)
            {
                ss.Add(1);
            }
            if (playgrounds.Count > 0)
            {
                ss.Add(2);
            }
            if (foodStreets.Count > 0)
            {
                ss.Add(3);
            }
            if (rivers.Count > 0)
            {
                ss.Add(4);
            }
            cardType = ss[RandomInt(0,ss.Count,0)];
        }
        BearsPark_ActionBean actionBean = new BearsPark_ActionBean
        {
            isrobot = true,
            isRobort = true,
            playerId = playerBeans[nowSeat].playerId,
            seatNum = nowSeat,
            actionType = (int)DamnitAPlaceActionType.GetACard,
            cardType = cardType
        };
        PlayerAction(actionBean);

        //返回给服务器
        BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.PlayerAction,
            fromserver = true,
            body = LitJson.JsonMapper.ToJson(actionBean),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
    }

    /// <summary>
    /// 自动选择资源3
    /// </summary>
    private void AutoGetCard3()
    {
		// Prefers a random fence, taking the type of that card, because fences are looked up by
		// type. Falls back to houses, then to terrain. This matches the running totals
		// PlayerPutACard checks before granting the reward.
		int cardType = 0;
        if (fences.Count > 0)
        {
            cardType = fences[RandomInt(0,fences.Count,0)].type;
        }
        else
        {
            List<int> ss = new List<int>();
            if (houses_bjx.Count > 0)
            {
                ss.Add(5);
            }
            if (houses_xm.Count > 0)
            {
                ss.Add(6);
            }
            if (houses_gbx.Count > 0)
            {
                ss.Add(7);
            }
            if (houses_wwx.Count > 0)
            {
                ss.Add(8);
            }
            if (ss.Count > 0)
            {
                cardType = ss[RandomInt(0,ss.Count,0)];
            }
            else
            {
                ss = new List<int>();
                if (wcCards.Count > 0)
                {
                    ss.Add(1);
                }
                if (playgrounds.Count > 0)
                {
                    ss.Add(2);
                }
                if (foodStreets.Count > 0)
                {
                    ss.Add(3);
                }
                if (rivers.Count > 0)
                {
                    ss.Add(4);
                }
                cardType = ss[RandomInt(0,ss.Count,0)];
            }
        }
        BearsPark_ActionBean actionBean = new BearsPark_ActionBean
        {
            isrobot = true,
            isRobort = true,
            playerId = playerBeans[nowSeat].playerId,
            seatNum = nowSeat,
            actionType = (int)DamnitAPlaceActionType.GetACard,
            cardType = cardType
        };
        PlayerAction(actionBean);

        //返回给服务器
        BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.PlayerAction,
            fromserver = true,
            body = LitJson.JsonMapper.ToJson(actionBean),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
    }

    /// <summary>
    /// 自动选择资源4
    /// </summary>
    private void AutoGetCard4()
    {

        //优先地图1，数量少的地图放在地图1
        int mapIndex = 1;
		// Prefers maps1. Stack 2 is used only once stack 1 is empty.
		if (maps1.Count == 0)
		{
			mapIndex = 2;
		}

        BearsPark_ActionBean actionBean = new BearsPark_ActionBean
        {
            isrobot = true,
            isRobort = true,
            playerId = playerBeans[nowSeat].playerId,
			seatNum=nowSeat,
            actionType = (int)DamnitAPlaceActionType.GetAMap,
            mapIndex = mapIndex
        };
        PlayerAction(actionBean);

        //返回给服务器
        BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
        {
            code = (int)BearsParkMessageCode.PlayerAction,
            fromserver = true,
            body = LitJson.JsonMapper.ToJson(actionBean),
            datarecord = true
        };
        SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
    }

	/// <summary>
	/// 自动放置地图块
	/// </summary>
	private void AutoPutMap()
	{
		// Collects the types first, because each PlayerAction(PutAMap) removes the map from
		// playerBean.maps while the loop runs.
		BearsPark_PlayerBean playerBean = playerBeans[nowSeat];
		//拿到手里的地图块列表
		List<int> types = new List<int>();
		foreach (BearsPark_MapBean mapBean in playerBean.maps)
		{
			types.Add(mapBean.type);
		}
		for (int j = 0; j < types.Count; j++)
		{
			int mapType = types[j];
			// The AI chooses a position for the map type. The robot flags stop PlayerAction from
			// resetting the player's inactivity count.
			BearsPark_ActionBean actionBean = BearsPark_AI.ComputPutMap(playerBean, mapType);
            actionBean.isrobot = true;
            actionBean.isRobort = true;
            PlayerAction(actionBean);

            //返回给服务器
            BearsPark_MessageBean messageBean_new = new BearsPark_MessageBean
            {
                code = (int)BearsParkMessageCode.PlayerAction,
                fromserver = true,
                body = LitJson.JsonMapper.ToJson(actionBean),
                datarecord = true
            };
            SendMessage(LitJson.JsonMapper.ToJson(messageBean_new));
        }
	}

	/// <summary>
	/// 判断玩家是否已经获胜
	/// </summary>
	private void JudgePlayerWin()
	{
		// Only the seat that just moved is checked. It wins once it holds four finished maps and
		// every one reports isFull.
		BearsPark_PlayerBean playerBean = playerBeans[nowSeat];
		if (playerBean.finishedMaps.Count == 4)
		{
			//4个地块都满了
			bool isAllMapFull = true;
			foreach (BearsPark_MapBean mapBean in playerBean.finishedMaps)
			{
				if (mapBean.isFull == false)
				{
					isAllMapFull = false;
					break;
				}
			}
			// Records the seat that triggered the end. PlayerAction then gives the other seats
			// their remaining turns before the game ends.
			if (isAllMapFull)
			{
				this.gameOverSeat = nowSeat;
			}
		}
	}

	/// <summary>
	/// 检测是否任何玩家没有可以行动
	/// </summary>
	/// <returns></returns>
	private bool NoPlayerEnableAction()
	{
		// The game can continue if any player either has a placeable card in hand or could place
		// the top shape of a terrain pile. Index 0 stands for the whole pile, because every card
		// in a terrain pile is the same template at rotation 0.
		bool isHavaAction = false;
		foreach (BearsPark_PlayerBean playerBean in playerBeans)
		{
			//检查是否有直接取放得选择
			BearsPark_ActionBean actionBean = BearsPark_AI.ComputPutACard(playerBean);
			if (actionBean != null)
			{
				isHavaAction = true;
				break;
			}
			
			//检查四个积木块是否有可放置的朝向
			if (wcCards.Count > 0)
            {
                actionBean = BearsPark_AI.JudgeCardAllDirectionToPut(playerBean, wcCards[0]);
                if (actionBean != null)
                {
                    isHavaAction = true;
                    break;
                }
            }
            if (playgrounds.Count > 0)
            {
                actionBean = BearsPark_AI.JudgeCardAllDirectionToPut(playerBean, playgrounds[0]);
                if (actionBean != null)
                {
                    isHavaAction = true;
                    break;
                }
            }
            if (foodStreets.Count > 0)
            {
                actionBean = BearsPark_AI.JudgeCardAllDirectionToPut(playerBean, foodStreets[0]);
                if (actionBean != null)
                {
                    isHavaAction = true;
                    break;
                }
            }
            if (rivers.Count > 0)
            {
                actionBean = BearsPark_AI.JudgeCardAllDirectionToPut(playerBean, rivers[0]);
                if (actionBean != null)
                {
                    isHavaAction = true;
                    break;
                }
            }
		}
		// Returns true only when no player has any such move.
		return !isHavaAction;
	}

    public override void ResetNowPlayerAction()
    {
		playerActionState = (int)PlayerActionState.Wait;
    }

	/// <summary>
	/// 检查操作引用的牌堆、地图、手牌和坐标是否存在
	/// </summary>
	private bool IsActionApplicable(BearsPark_PlayerBean playerBean, BearsPark_ActionBean actionBean)
	{
		// Checks that the pile, stack, hand card or coordinates the action names exist before
		// PlayerAction changes anything. The pick and put helpers index lists without checking
		// them.
		int type = actionBean.cardType;
		switch (actionBean.actionType)
		{
			case (int)DamnitAPlaceActionType.GetAMap:
				// Any mapIndex other than 1 is treated as stack 2, the same rule PlayerChooseAMap
				// uses.
				return actionBean.mapIndex == 1 ? maps1.Count > 0 : maps2.Count > 0;
			case (int)DamnitAPlaceActionType.GetACard:
				switch (type)
				{
					case 1: return wcCards.Count > 0;
					case 2: return playgrounds.Count > 0;
					case 3: return foodStreets.Count > 0;
					case 4: return rivers.Count > 0;
					case 5: return houses_bjx.Count > 0;
					case 6: return houses_xm.Count > 0;
					case 7: return houses_gbx.Count > 0;
					case 8: return houses_wwx.Count > 0;
					// Types above 8 are fences and must match a specific fence still in the pile.
					default: return fences.Exists(f => f.type == type);
				}
			case (int)DamnitAPlaceActionType.PutAMap:
				// Only the coordinate shape is checked here. Whether the map type is in hand is
				// left to PlayerPutAMap, which does nothing if it is not.
				return actionBean.xy != null && actionBean.xy.Length >= 2;
			case (int)DamnitAPlaceActionType.PutACard:
				if (actionBean.xy == null || actionBean.xy.Length < 2)
				{
					return false;
				}
				switch (type)
				{
					case 1: return playerBean.cards_wc.Count > 0;
					case 2: return playerBean.cards_playerground.Count > 0;
					case 3: return playerBean.cards_foodStreet.Count > 0;
					case 4: return playerBean.cards_river.Count > 0;
					case 5: return playerBean.cards_bjx.Count > 0;
					case 6: return playerBean.cards_xm.Count > 0;
					case 7: return playerBean.cards_gbx.Count > 0;
					case 8: return playerBean.cards_wwx.Count > 0;
					default: return playerBean.cards_fence.Exists(f => f.type == type);
				}
		}
		// Other action types pass unchecked.
		return true;
	}

    /// <summary>
    /// 玩家选择地图块
    /// </summary>
    /// <param name="seatNum"></param>
    /// <param name="index"></param>
    private void PlayerChooseAMap(int seatNum, int index)
	{
		// Draws the last map of the chosen stack into the hand. The turn cannot end while
		// needPutMap is set.
		BearsPark_PlayerBean playerBean = playerBeans[seatNum];
		BearsPark_MapBean mapBean =null;
		if (index == 1)
		{
			mapBean = maps1[maps1.Count - 1];
			maps1.RemoveAt(maps1.Count - 1);
		}
		else
		{
			mapBean = maps2[maps2.Count - 1];
			maps2.RemoveAt(maps2.Count - 1);
		}
		playerBean.maps.Add(mapBean);
		//进入地图放置环节
		this.needPutMap = true;
	}


	/// <summary>
	/// 玩家放置地图
	/// </summary>
	/// <param name="seatNum"></param>
	/// <param name="type"></param>
	/// <param name="placeXy"></param>
	private void PlayerPutAMap(int seatNum, int type, int[] placeXy)
	{
		BearsPark_PlayerBean playerBean = playerBeans[seatNum];
		BearsPark_MapBean mapBeanTarget = null;
		// Moves the first held map of this type to finishedMaps. If none matches, nothing is
		// placed.
		for (int i = 0; i < playerBean.maps.Count; i++)
		{
			BearsPark_MapBean mapBean = playerBean.maps[i];
			if (mapBean.type == type)
			{
				mapBeanTarget = mapBean;
				playerBean.maps.RemoveAt(i);
				playerBean.finishedMaps.Add(mapBeanTarget);
				break;
			}
		}
		// The flag is cleared even when no map matched, so the turn can still move on.
		if(mapBeanTarget != null)
        {
			// Converts the map's pieces to board coordinates at placeXy and adds them to
			// allMapPices, so later card placements can cover them.
			BearsPark_Tool.ChangeMapBeanForAddMap(mapBeanTarget, placeXy);
            foreach (var mapPiceBean in mapBeanTarget.pices)
			{
				playerBean.allMapPices.Add(mapPiceBean);
			}
            mapBeanTarget.placeXy = placeXy;
        }
		
		//检查是否放置地图后，进入地图内容选择状态
		this.needPutMap = false;
	}

    /// <summary>
    /// 玩家拿积木
    /// </summary>
    /// <param name="seatNum"></param>
    /// <param name="type"></param>
    private void PlayerChooseACard(int seatNum, int type)
	{
		BearsPark_PlayerBean playerBean = playerBeans[seatNum];
		BearsPark_CardBean cardBean = null;
		// Types 1 to 8 pop the last card of the matching pile into the matching hand list. Any
		// other value is treated as a fence type.
		switch (type)
		{
			//場地川片
			case 1:
				cardBean = wcCards[wcCards.Count - 1];
				wcCards.RemoveAt(wcCards.Count - 1);
				playerBean.cards_wc.Add(cardBean);
				break;
			//遊樂場景片
			case 2:
				cardBean = playgrounds[playgrounds.Count - 1];
				playgrounds.RemoveAt(playgrounds.Count - 1);
                playerBean.cards_playerground.Add(cardBean);
                break;
			//美食街
			case 3:
				cardBean = foodStreets[foodStreets.Count - 1];
				foodStreets.RemoveAt(foodStreets.Count - 1);
                playerBean.cards_foodStreet.Add(cardBean);
                break;
			//琥珀溪
			case 4:
				cardBean = rivers[rivers.Count - 1];
				rivers.RemoveAt(rivers.Count - 1);
                playerBean.cards_river.Add(cardBean);
                break;
			//贝吉小
			case 5:
				cardBean = houses_bjx[houses_bjx.Count - 1];
				houses_bjx.RemoveAt(houses_bjx.Count - 1);
                playerBean.cards_bjx.Add(cardBean);
                break;
			//贝米熊
			case 6:
				cardBean = houses_xm[houses_xm.Count - 1];
				houses_xm.RemoveAt(houses_xm.Count - 1);
                playerBean.cards_xm.Add(cardBean);
                break;
			//贝贱熊
			case 7:
				cardBean = houses_gbx[houses_gbx.Count - 1];
				houses_gbx.RemoveAt(houses_gbx.Count - 1);
                playerBean.cards_gbx.Add(cardBean);
                break;
			//贝旺旺
			case 8:
				cardBean = houses_wwx[houses_wwx.Count - 1];
				houses_wwx.RemoveAt(houses_wwx.Count - 1);
                playerBean.cards_wwx.Add(cardBean);
                break;
			//围墙积木
			default:
				// The loop does not break, so if two fences share a type the last one found is
				// taken.
				foreach (BearsPark_CardBean fence in fences)
				{
					if (fence.type == type)
					{
						cardBean = fence;
					}
				}
				fences.Remove(cardBean);
                playerBean.cards_fence.Add(cardBean);
                break;
		}
	}

	/// <summary>
	/// 玩家放积木块
	/// </summary>
	/// <param name="seatNum"></param>
	/// <param name="type"></param>
	/// <param name="rotateIndex"></param>
	/// <param name="firstPiceXyOnMap"></param>
	private void PlayerPutACard(int seatNum, int type, int rotateIndex, int[] firstPiceXyOnMap)
	{
		// The card placed from hand is the one at index 0, or for fences the first card with a
		// matching type. All cards in one pile share a shape, so which copy is used does not
		// matter.
		BearsPark_PlayerBean playerBean = playerBeans[seatNum];

		BearsPark_CardBean cardBean = null;
		//拿上去
		switch (type)
		{
			//場地川片
			case 1:
				cardBean = playerBean.cards_wc[0];
				playerBean.cards_wc.Remove(cardBean);
				break;
			//遊樂場景片
			case 2:
				cardBean = playerBean.cards_playerground[0];
				playerBean.cards_playerground.Remove(cardBean);
                break;
			//美食街
			case 3:
				cardBean = playerBean.cards_foodStreet[0];
				playerBean.cards_foodStreet.Remove(cardBean);
                break;
			//琥珀溪
			case 4:
				cardBean = playerBean.cards_river[0];
				playerBean.cards_river.Remove(cardBean);
                break;
			//贝吉小
			case 5:
				cardBean = playerBean.cards_bjx[0];
				playerBean.cards_bjx.Remove(cardBean);
                break;
			//贝米熊
			case 6:
				cardBean = playerBean.cards_xm[0];
				playerBean.cards_xm.Remove(cardBean);
                break;
			//贝贱熊
			case 7:
				cardBean = playerBean.cards_gbx[0];
				playerBean.cards_gbx.Remove(cardBean);
                break;
			//贝旺旺
			case 8:
				cardBean = playerBean.cards_wwx[0];
				playerBean.cards_wwx.Remove(cardBean);
                break;
			//围墙积木
			default:
				foreach (BearsPark_CardBean fence in playerBean.cards_fence)
				{
					if (fence.type == type)
					{
						cardBean = fence;
						break;
					}
				}
				playerBean.cards_fence.Remove(cardBean);
                break;
		}
		//添加到已获得表中
		playerBean.finishedCards.Add(cardBean);
		// Only scored cards, such as houses and fences, add points when placed. Terrain cards
		// start with score 0.
		if (cardBean.score > 0)
		{
			//添加分数
			playerBean.score += cardBean.score;
		}
		//计算对应的旋转后数据
		BearsPark_Tool.ChangeCardBeanForRotateCard(cardBean, rotateIndex);

        // Rotates the card, then places it on the player's board. The tool returns the map pieces
        // whose actionType grants rewards.
        List<BearsPark_MapPiceBean> fullMapPices = BearsPark_Tool.PlayerPutACard(playerBean, cardBean, firstPiceXyOnMap);

		// Running counts per reward kind. A reward is granted only if the piles it may fall back
		// on still hold enough cards for every reward granted so far.
		int action1Count = 0;
		int action2Count = 0;
		int action3Count = 0;
		List<int> resources = new List<int>();
		foreach (BearsPark_MapPiceBean mapPicBean in fullMapPices)
		{
			switch (mapPicBean.actionType)
			{
				//获得地形卡
				case (int)MapPiceActionType.GetACard1:
					action1Count++;
					// Example: two terrain-reward pieces with a single terrain card left. The
					// first is granted (1 >= 1), the second is not (1 >= 2 is false).
					if(wcCards.Count+playgrounds.Count + foodStreets.Count+rivers.Count >= action1Count)
					{
						resources.Add((int)PlayerActionType.ChooseCard1);
					}
                    break;
				//获得建筑卡
				case (int)MapPiceActionType.GetACard2:
					action2Count++;
					// House rewards can fall back to terrain, so houses plus terrain must cover
					// the house and terrain counts seen so far.
					if (houses_bjx.Count + houses_xm.Count +houses_gbx.Count +houses_wwx.Count + wcCards.Count + playgrounds.Count + foodStreets.Count + rivers.Count >= action2Count+action1Count)
					{
						resources.Add((int)PlayerActionType.ChooseCard2);
					}
                    break;
				//获得围墙卡
				case (int)MapPiceActionType.GetACard3:
					action3Count++;
					// Fence rewards can fall back to houses and then terrain, so all three totals
					// are summed against all three counts.
					if (fences.Count+ houses_bjx.Count + houses_xm.Count + houses_gbx.Count + houses_wwx.Count + wcCards.Count + playgrounds.Count + foodStreets.Count + rivers.Count >= action3Count+action2Count+action1Count)
					{
						resources.Add((int)PlayerActionType.ChooseCard3);
					}
                    break;
				//获得大地图放置
				case (int)MapPiceActionType.GetAMap:
					// A map reward is granted only while the player holds fewer than four finished
					// maps.
					if(playerBean.finishedMaps.Count < 4)
					{
						resources.Add((int)PlayerActionType.ChooseMap);
					}
                    break;
			}
		}
		//有资源可以选择的话，将进入资源选择状态
		if (resources.Count > 0)
		{
			// The turn continues in the reward phase. Without rewards the actor becomes Idle,
			// which lets PlayerAction end the turn.
			this.playerActionType = PlayerActionType.ChooseResource;
            coveredResources = resources;
		}
		else
		{
			this.playerActionType = PlayerActionType.Idle;
		}


		//检查是否获得金牌
		BearsPark_Tool.JudgePlayerReceiveAGoldCard(playerBean, goldCardBeansList, (listIndex,cardBeans,mapBeans) =>
		{
			// Pops the last card of the stack that met its goal and adds its score.
			BearsPark_GoldCardBean cardTarget = goldCardBeansList[listIndex][goldCardBeansList[listIndex].Count - 1];
			goldCardBeansList[listIndex].Remove(cardTarget);
			//加分
			playerBean.score += cardTarget.score;
			playerBean.goldCards.Add(cardTarget);
		});

		//检测是否获得地块完成得分卡
		BearsPark_Tool.JudgePlayerFinishAMap(playerBean, (map) =>
		{
			// Each completed map earns the current highest remaining score card. The card is
			// pinned to the map's SignScoreCard piece, which is marked filled.
			BearsPark_ScoreCardBean cardTarget = scoreCards[scoreCards.Count - 1];
			scoreCards.RemoveAt(scoreCards.Count - 1);
			playerBean.scoreCards.Add(cardTarget);

			playerBean.score += cardTarget.score;

			foreach (BearsPark_MapPiceBean picBean in map.pices)
			{
				if (picBean.actionType == (int)MapPiceActionType.SignScoreCard)
				{
					picBean.filled = true;
					cardTarget.xyOnMap = picBean.mapXy;
				}
			}
		});

	}


	/// <summary>
	/// 玩家操作结果处理
	/// </summary>
	/// <param name="actionBean"></param>
	private void PlayerAction(BearsPark_ActionBean actionBean)
	{
		// The seat is checked against nowSeat before anything changes. A wrong seat or a missing
		// pile, card or coordinate produces ActionError and leaves the state unchanged.
		BearsPark_PlayerBean playerBean = playerBeans[nowSeat];

        //操作人和等待操作人
        if (actionBean.seatNum != nowSeat)
        {
            ActionError(playerBean.playerId);
            return;
        }

        //请求的牌堆、地图或手牌必须存在
        if (!IsActionApplicable(playerBean, actionBean))
        {
            ActionError(playerBean.playerId);
            return;
        }

        // isRobort is set by the robot paths, so only real human moves clear the timeout count.
        if (!actionBean.isRobort)
        {
            playerBean.noActionCount = 0;
        }
        ///PlayerActionType.ChooseResource 且非机器人或者思考超时，可以触发批量操作
        ///预判批量操作的结果发给玩家
        //选择地图
        switch (actionBean.actionType)
		{
			case (int)DamnitAPlaceActionType.GetAMap:
                PlayerChooseAMap(actionBean.seatNum, actionBean.mapIndex);
				//判断是否选择4次地图，选择了4次地图后，不再选择地图
				if(coveredResources != null)
				{
                    // Claims the first ChooseMap reward. When nothing else is pending the reward
                    // phase ends, but needPutMap still holds the turn until the map is placed.
                    for (int i = 0; i < coveredResources.Count; i++)
                    {
                        int type = coveredResources[i];
                        //可以选择地图
                        if (type == (int)PlayerActionType.ChooseMap)
                        {
                            coveredResources.RemoveAt(i);
                            if (coveredResources.Count == 0)
                            {
                                playerActionType = PlayerActionType.Idle;
                                coveredResources = null;
                            }

                            //如果有地图需要放置，且为机器人操作，且玩家计时已超时，预判机器人的放置地图结果
                            if (needPutMap)
                            {
                                //如果玩家是非机器人且计时已超时，机器人开始预测行动
                                if (playerBean.isrobot || playerActionState == (int)PlayerActionState.TimeOut)
                                {
                                    //预判结果
                                    //地图操作延期2秒执行
                                    Delay(2, () =>
                                    {
                                        // For robots and timed-out humans, the new map is placed
                                        // by the AI after 2 seconds.
                                        AutoPutMap();
                                    });
                                }
                            }
                            break;
                        }
                    }
				}

                break;
			//选择牌（选择3次结束后，批量触发放地块）
			case (int)DamnitAPlaceActionType.GetACard:
                PlayerChooseACard(actionBean.seatNum, actionBean.cardType);
                //如果是资源状态，消耗指定资源
                if (playerActionType == PlayerActionType.ChooseResource)
                {
                    // Maps the taken card to the reward it claims: fences to ChooseCard3, houses
                    // to ChooseCard2, terrain to ChooseCard1.
                    int reseCardType = 1;
                    if (actionBean.cardType > (int)CardType8.HouseWWX)
                    {
                        reseCardType = (int)PlayerActionType.ChooseCard3;
                    }
                    else if (actionBean.cardType > (int)CardType8.RiverHPX)
                    {
                        reseCardType = (int)PlayerActionType.ChooseCard2;
                    }
                    else
                    {
                        reseCardType = (int)PlayerActionType.ChooseCard1;
                    }
                    // An exact reward match is used first. Otherwise the first higher-valued
                    // non-map reward is used, for example a house taken against a fence reward
                    // when no fences are left. A map reward is never used up by a card pick.
                    bool isMatch = false;
                    if(coveredResources != null)
					{
                        //优先消耗
                        for (int i = 0; i < coveredResources.Count; i++)
                        {
                            int type = coveredResources[i];
                            //匹配点击结果
                            if (type == reseCardType)
                            {
                                coveredResources.RemoveAt(i);
                                isMatch = true;
                                break;
                            }
                        }
                        //如果不适合就消耗抢的（不能消耗得分卡）
                        if (!isMatch)
                        {
                            for (int i = 0; i < coveredResources.Count; i++)
                            {
                                int type = coveredResources[i];
                                //可以选择地图
                                if (type != (int)PlayerActionType.ChooseMap)
                                {
                                    //如果资源值大于所拿积木，消耗掉
                                    if (type > reseCardType)
                                    {
                                        coveredResources.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        }
                        // Once every reward has been claimed the phase ends and coveredResources
                        // returns to null.
                        if(coveredResources.Count == 0)
						{
                            playerActionType = PlayerActionType.Idle;
                            coveredResources = null;
                        }
                        
                    }
                    

                }
                else
                {

                    // Outside the reward phase a pick is the normal turn action, and it ends the
                    // turn.
                    playerActionType = PlayerActionType.Idle;
                }
                break;
			//放置地图（执行无需计算结果，返回预判估分结果）
			case (int)DamnitAPlaceActionType.PutAMap:

                // Map placement never changes playerActionType. It only clears needPutMap, which
                // may release the end-of-turn check below.
                PlayerPutAMap(actionBean.seatNum, actionBean.mapType, actionBean.xy);
                break;
			//放置积木块（执行无需计算结果，返回预判还可以执行的操作选项）
			case (int)DamnitAPlaceActionType.PutACard:

                PlayerPutACard(actionBean.seatNum, actionBean.cardType, actionBean.cardRotateIndex, actionBean.xy);
                //放置积木块为批量状态时
                if (playerActionType==PlayerActionType.ChooseResource)
				{
					// After a placement that earned rewards, robots and timed-out humans claim
					// them all after 2 seconds. Humans otherwise choose themselves.
					if(playerBean.isrobot || playerActionState == (int)PlayerActionState.TimeOut)
					{
                        //机器人立刻自动选择
                        Delay(2, () =>
                        {
                            AutoGetAllResource();
                        });
                    }
                }
                break;
        }



        //如果此刻有玩家已经拿了最后一张地块了
        if (playerActionType==PlayerActionType.Idle && !needPutMap)
		{
			//继续给其他玩家执行机会，否则就结束游戏
			StopTimer();
			// Runs after a 2-second pause. Once a seat has triggered the end, play continues seat
			// by seat until the turn would return to that seat, or until nobody can move.
			Delay(2, () =>
			{
				//如果某个玩家操作结束立刻游戏结束
				if (gameOverSeat != -1)
				{
					//此次是个局最后一次没有可流动的玩家
					if (NoPlayerEnableAction() == true)
					{
						//给分
						if (mode==2)
						{
							isGameOver = true;
							SendGameOverMsgToServer();
						}
						else
						{
							SendGameOverMsg(null);
						}
					}
					else
					{
						//调到下个玩家
						ToNextSeat();
						// Reaching the triggering seat again means every other seat has had its
						// final turn, so the game ends.
						if (nowSeat == gameOverSeat)
						{
							//给分
							if (mode==2)
							{
								isGameOver = true;
								SendGameOverMsgToServer();
							}
							else
							{
								SendGameOverMsg(null);
							}
						}
						else
						{
							SendPlayerTurnMsg();
						}
					}

				}
				else
				{
					//判断是否其他玩家没有可行动的动作
					JudgePlayerWin();
					// JudgePlayerWin may set gameOverSeat here. The next turn is still given
					// unless nobody can move, and the countdown to the end starts with the turn
					// after this one.
					if (NoPlayerEnableAction() == true)
					{
						//给分
						if (mode==2)
						{
							isGameOver = true;
							SendGameOverMsgToServer();
						}
						else
						{
							SendGameOverMsg(null);
						}
					}
					else
					{
						//调到下个玩家
						ToNextSeat();
						SendPlayerTurnMsg();
					}
				}
			});
		}

	}



}
