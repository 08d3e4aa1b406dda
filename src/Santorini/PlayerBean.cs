using System.Collections.Generic;

namespace Santorini
{
    /// <summary>
    /// A player, and the body of the turn messages about him: the cards on offer and picked, the desks he may use
    /// (possibleindexmap: by the desk of the builder, "-1" for a new builder or a cap), the desks he used, the buildings
    /// left and the god power he may use (godaction, the message the server plays when he uses it).
    /// </summary>
    public class PlayerBean
    {
        public int userid;
        public string nickname;
        public string iconurl;
        public List<string> skinurl;
        public int seatnum;
        public int playerindex;
        public bool isvip;
        public bool isonline;
        public bool isrelay;

        public int godcard;
        public bool godcanuse;
        public int usedgodcard;
        public int finallyuserid;
        public int finallygodcard;
        public List<int> cards;
        public List<int> selectedgodcards;
        public List<int> possiblegodcards;

        public int positionindex;
        public int positionindex1;
        public List<int> positionindexs;
        public int fromindex;
        public int selectedindex;
        public List<int> possibleindexs;
        public List<int> possibleremoveindexs;
        public List<int> removedbuildindexs;
        public Dictionary<string, List<int>> possibleindexmap;
        public List<moveOtherBean> moveinfos;
        public bool onceonly;
        public ReceiveMessageBean godaction;

        public int floor1count;
        public int floor2count;
        public int floor3count;
        public int capcount;
    }
}
