namespace Stones
{
    /// <summary>
    /// The settings of the game about to load: how it is played, the expansion, the room and, in a
    /// single game, the table's numbers. The host sets them before the scene loads.
    /// </summary>
    public class GameRuleSetting
    {
        static GameRuleSetting setting;

        public GameMode mode;
        public StoneGameVersion stoneVersion;
        public GameRoomItem room = new GameRoomItem();
        public GameRuleItem gameRule = new GameRuleItem();

        public static GameRuleSetting instance()
        {
            if (setting == null)
                setting = new GameRuleSetting();
            return setting;
        }
    }

    /// <summary>
    /// The online room: seats and the time a turn may take.
    /// </summary>
    public class GameRoomItem
    {
        public int timeout;
        public int maxnum;
    }

    /// <summary>
    /// The table of a game: players, gems by colour and nobles.
    /// </summary>
    public class GameRuleItem
    {
        public int num;
        public int white;
        public int blue;
        public int green;
        public int red;
        public int brown;
        public int gold;
        public int noble;
    }
}
