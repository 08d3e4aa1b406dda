namespace Santorini
{
    /// <summary>
    /// One player's result: his place (sortnum 0 won) and what he gained.
    /// </summary>
    public class GameResultPlayerBean
    {
        public int userid;
        public string nickname;
        public int sortnum;
        public int exp;
        public int gold;
        public int standings;
    }
}
