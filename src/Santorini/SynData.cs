using System.Collections.Generic;

namespace Santorini
{
    /// <summary>
    /// The game as it stands (START, DATA_SYN) or a refusal (ACTION_REFUSE): the players, the 25 desks in board order,
    /// the buildings left, and the step that waits (currentCode, with its message's body and the seconds left).
    /// </summary>
    public class SynData
    {
        public List<PlayerBean> players;
        public List<DeskBean> gameData;
        public int floor1count;
        public int floor2count;
        public int floor3count;
        public int capcount;
        public string message;
        public int userid;
        public int currentCode;
        public PlayerBean currentCodeData;
        public int delay;
    }
}
