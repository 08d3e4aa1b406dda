using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// The robot players of a single game (and the tutorial): where to build, where the robber
    /// goes, what to discard and pick, and the next action of a turn. A spot is worth the dice
    /// chances of its hexes (a 6 or 8 is rolled 5 times in 36, a 2 or 12 once).
    /// </summary>
    public class CatanAIControl
    {
        static CatanAIControl instance;

        // What each purchase costs, by resource type 1..5: road, settlement, city, card.
        static readonly int[] RoadCost = { 0, 1, 1, 0, 0, 0 };
        static readonly int[] BuildCost = { 0, 1, 1, 1, 1, 0 };
        static readonly int[] LevelUpCost = { 0, 0, 0, 0, 2, 3 };
        static readonly int[] CardCost = { 0, 0, 0, 1, 1, 1 };

        public static CatanAIControl Instance()
        {
            if (instance == null)
            {
                instance = new CatanAIControl();
            }
            return instance;
        }

        static int Chances(int num)
        {
            return num == 0 ? 0 : 6 - Math.Abs(7 - num);
        }

        static int SpotValue(BuildControl spot)
        {
            int value = 0;
            foreach (PiceCoontrol pice in spot.piceCoontrols)
            {
                value += Chances(pice.num);
            }
            return value;
        }

        static int[] Held(CatanPlayerControl player)
        {
            return new int[] { 0, player.wood, player.brick, player.sheep, player.rice, player.stone };
        }

        /// <summary>
        /// The best spot the seat may build on now, or -1.
        /// </summary>
        public int ComputeBuildPosition(GameControl gameControl, int playerSeat)
        {
            int best = -1;
            for (int i = 0; i < gameControl.buildControls.Count; i++)
            {
                BuildControl spot = gameControl.buildControls[i];
                if (gameControl.JudgeCanBuild(playerSeat, spot) && (best == -1 || SpotValue(spot) > SpotValue(gameControl.buildControls[best])))
                {
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// A road the seat may build, leading to the best free spot; -1 when there is none.
        /// </summary>
        public int ComputRoadPosition(GameControl gameControl, int playerSeat)
        {
            int best = -1;
            int bestValue = -1;
            for (int i = 0; i < gameControl.roadControls.Count; i++)
            {
                RoadControl road = gameControl.roadControls[i];
                if (!gameControl.JudgeCanRoad(playerSeat, road))
                {
                    continue;
                }
                int value = Math.Max(FreeSpotValue(road.leftBuildControl), FreeSpotValue(road.rightBuildControl));
                if (value > bestValue)
                {
                    best = i;
                    bestValue = value;
                }
            }
            return best;
        }

        static int FreeSpotValue(BuildControl spot)
        {
            if (spot.playerSeat != -1)
            {
                return 0;
            }
            foreach (BuildControl neighbor in spot.buildControls)
            {
                if (neighbor.playerSeat != -1)
                {
                    return 0;
                }
            }
            return SpotValue(spot);
        }

        /// <summary>
        /// The hex where the robber hurts the other players most and the seat least.
        /// </summary>
        public int ComputePlaceTheRobe(GameControl gameControl, int playerSeat)
        {
            int best = -1;
            int bestValue = int.MinValue;
            for (int i = 0; i < gameControl.piceCoontrols.Count; i++)
            {
                if (i == gameControl.RobberPosition)
                {
                    continue;
                }
                PiceCoontrol pice = gameControl.piceCoontrols[i];
                int value = 0;
                foreach (BuildControl spot in pice.buildControls)
                {
                    if (spot.playerSeat != -1)
                    {
                        value += (spot.playerSeat == playerSeat ? -10 : 1) * spot.level * Math.Max(1, Chances(pice.num));
                    }
                }
                if (value > bestValue)
                {
                    best = i;
                    bestValue = value;
                }
            }
            return best;
        }

        /// <summary>
        /// The other player with the most cards among those with a building on the hex, or -1.
        /// </summary>
        public int ComputeRobePlayer(GameControl gameControl, int pice, int playerSeat)
        {
            int best = -1;
            foreach (BuildControl spot in gameControl.ComputeCanRobeBuilds(pice))
            {
                if (spot.playerSeat != playerSeat && (best == -1 || gameControl.playerControls[spot.playerSeat].ResourceCount > gameControl.playerControls[best].ResourceCount))
                {
                    best = spot.playerSeat;
                }
            }
            return best;
        }

        /// <summary>
        /// Year of plenty: the resource the seat holds least of.
        /// </summary>
        public int ComputFSResource(GameControl gameControl, int playerSeat)
        {
            int[] held = Held(gameControl.playerControls[playerSeat]);
            int best = 1;
            for (int type = 2; type <= 5; type++)
            {
                if (held[type] < held[best])
                {
                    best = type;
                }
            }
            return best;
        }

        /// <summary>
        /// Monopoly: the resource the other players hold most of together.
        /// </summary>
        public int ComputeLDResource(GameControl gameControl, int playerSeat)
        {
            int[] total = new int[6];
            for (int seat = 0; seat < gameControl.playerControls.Count; seat++)
            {
                if (seat != playerSeat)
                {
                    int[] held = Held(gameControl.playerControls[seat]);
                    for (int type = 1; type <= 5; type++)
                    {
                        total[type] += held[type];
                    }
                }
            }
            int best = 1;
            for (int type = 2; type <= 5; type++)
            {
                if (total[type] > total[best])
                {
                    best = type;
                }
            }
            return best;
        }

        /// <summary>
        /// Half the seat's cards, rounded down, taken each time from the resource it holds most of.
        /// </summary>
        public List<int> ComputeDropCards(GameControl gameControl, int playerSeat)
        {
            CatanPlayerControl player = gameControl.playerControls[playerSeat];
            int[] held = Held(player);
            List<int> drop = new List<int>();
            for (int n = player.ResourceCount / 2; n > 0; n--)
            {
                int most = 1;
                for (int type = 2; type <= 5; type++)
                {
                    if (held[type] > held[most])
                    {
                        most = type;
                    }
                }
                held[most]--;
                drop.Add(most);
            }
            return drop;
        }

        /// <summary>
        /// The next action of the seat's turn, in this order: a city, a settlement, a road (when no
        /// spot is free to build on, or wood and brick are left over), a card, playing a card bought
        /// before this turn, a bank trade that makes one of these affordable; else the end of the
        /// turn (10). Every action but the last spends something, so the turn always ends.
        /// </summary>
        public PlayerActionBean ComputeAction(GameControl gameControl, int playerSeat)
        {
            CatanPlayerControl player = gameControl.playerControls[playerSeat];
            PlayerActionBean action = new PlayerActionBean() { playerId = player.playerId, seatNum = playerSeat, actionType = 10 };
            int buildPosition = ComputeBuildPosition(gameControl, playerSeat);
            int roadPosition = ComputRoadPosition(gameControl, playerSeat);
            int levelUpPosition = ComputeLevelUpPosition(gameControl, playerSeat);

            bool canLevelUp = levelUpPosition != -1 && gameControl.JudgeCanBuyLevelUpBuild(playerSeat);
            bool canBuild = buildPosition != -1 && gameControl.JudgeCanBuyBuild(playerSeat);
            bool canRoad = roadPosition != -1 && gameControl.JudgeCanBuyRoad(playerSeat) && (buildPosition == -1 || player.wood > 1 && player.brick > 1);
            if (canLevelUp)
            {
                action.actionType = 3;
                action.position = levelUpPosition;
            }
            else if (canBuild)
            {
                action.actionType = 1;
                action.position = buildPosition;
            }
            else if (canRoad)
            {
                action.actionType = 2;
                action.position = roadPosition;
            }
            else if (gameControl.JudgeCanBuyCard(playerSeat))
            {
                action.actionType = 8;
                action.cardIndex = gameControl.gameCards[0];
            }
            else if (ComputeUseCard(player) != -1)
            {
                action.actionType = 9;
                action.cardIndex = ComputeUseCard(player);
            }
            else
            {
                List<int[]> wants = new List<int[]>();
                if (levelUpPosition != -1 && player.Builded2Num < 4)
                {
                    wants.Add(LevelUpCost);
                }
                if (buildPosition != -1 && player.Builded1Num < 5)
                {
                    wants.Add(BuildCost);
                }
                if (roadPosition != -1 && buildPosition == -1 && player.RoadedNum < 15)
                {
                    wants.Add(RoadCost);
                }
                if (gameControl.gameCards != null && gameControl.gameCards.Count > 0)
                {
                    wants.Add(CardCost);
                }
                foreach (int[] cost in wants)
                {
                    if (ComputeTrade(gameControl, playerSeat, cost, action))
                    {
                        break;
                    }
                }
            }
            return action;
        }

        // The seat's settlement on the best spot, or -1.
        static int ComputeLevelUpPosition(GameControl gameControl, int playerSeat)
        {
            int best = -1;
            for (int i = 0; i < gameControl.buildControls.Count; i++)
            {
                BuildControl spot = gameControl.buildControls[i];
                if (spot.playerSeat == playerSeat && spot.level == 1 && (best == -1 || SpotValue(spot) > SpotValue(gameControl.buildControls[best])))
                {
                    best = i;
                }
            }
            return best;
        }

        // A card of type 1..4 bought before this turn, or -1.
        static int ComputeUseCard(CatanPlayerControl player)
        {
            return player.cards.FindIndex(card => card.canUse && card.cardType >= 1 && card.cardType <= 4);
        }

        /// <summary>
        /// When the seat lacks a single card for the cost and holds enough of another beyond the
        /// cost to pay the bank for it, fills the action in as that trade (4).
        /// </summary>
        static bool ComputeTrade(GameControl gameControl, int playerSeat, int[] cost, PlayerActionBean action)
        {
            int[] held = Held(gameControl.playerControls[playerSeat]);
            int missingType = 0;
            int missing = 0;
            for (int type = 1; type <= 5; type++)
            {
                if (held[type] < cost[type])
                {
                    missing += cost[type] - held[type];
                    missingType = type;
                }
            }
            if (missing != 1)
            {
                return false;
            }
            for (int type = 1; type <= 5; type++)
            {
                int payNum = gameControl.JudgeBuyResourcePayNum(playerSeat, type);
                if (type != missingType && payNum != -1 && held[type] - cost[type] >= payNum)
                {
                    action.actionType = 4;
                    action.resource = new List<int>() { missingType };
                    action.castoff = new List<int>();
                    for (int i = 0; i < payNum; i++)
                    {
                        action.castoff.Add(type);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
