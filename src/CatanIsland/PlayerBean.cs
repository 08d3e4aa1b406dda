using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// A seat's player and, in a snapshot, his pieces (spot and road indexes), resources (one
    /// entry a card) and development cards.
    /// </summary>
    [Serializable]
    public class PlayerBean
    {
        public int playerId;
        public string nickname;
        public string iconurl;
        public int seatNum;
        public bool isonline;
        public List<string> skinUrlList;
        public bool isvip;
        public int score;
        public int roadLength;
        public int useKnight;
        public List<int> road;
        public List<int> resource;
        public List<int> village;
        public List<int> cities;
        public List<CardBean> cards;
        public List<int> reachPorts;
    }

    /// <summary>
    /// The game as it stands, for a reconnect, a spectator or the tutorial.
    /// </summary>
    [Serializable]
    public class RecoverBean
    {
        public int playerId;
        public int seatNum;
        public int currentPlayerId;
        public int currentSeatNum;
        public int actionType;
        public int currentCardNo;
        public int leftTime;
        public int robberStay;
        public int roadCardNum;
        public int cardsNum;
        public int longestRoadSeatNum;
        public int mostRiderSeatNum;
        public List<PiceBean> hexagonInfo;
        public List<PlayerBean> playerTableInfos;
    }
}
