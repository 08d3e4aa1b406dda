using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// A player's action, sent to the server and broadcast back: actionType 1 settlement, 2 road,
    /// 3 city, 4 bank trade, 5 trade with players, 6 robber, 7 rob, 8 buy card, 9 use card, 10 end
    /// turn, 11 dice, 13 year of plenty, 14 monopoly, 15 discard.
    /// </summary>
    [Serializable]
    public class PlayerActionBean
    {
        public int playerId;
        public int seatNum;
        public int actionType;
        public int position;
        public int robPlayerSeat;
        public int robPlayerId;
        public List<int> castoff;
        public List<int> resource;
        public int cardIndex;
        public List<int> dices;
        public bool hasPost;
        public bool isRobot;
    }

    /// <summary>
    /// The server's turn state: what the seat must do next and how long it has.
    /// </summary>
    [Serializable]
    public class ServerPlayerActionBean
    {
        public int actionType;
        public int nextSeatNum;
        public int leftTime;
    }
}
