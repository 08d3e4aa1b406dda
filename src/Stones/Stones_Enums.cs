namespace Stones
{
    /// <summary>
    /// Where the table stands: whose move it is and what the local player may do.
    /// </summary>
    public enum GameState
    {
        Idle,
        Start,
        Wait,
        PlayerTurn,
        PullStones,
        ChooseNoble,
        ChooseExtStone,
        PutFortress,
        End,
    }

    /// <summary>
    /// The base game and its expansions.
    /// </summary>
    public enum StoneGameVersion
    {
        Normal,
        CityExpand,
        TradeWayExpand,
        EastDoorExpand,
        HonourExPand,
    }

    /// <summary>
    /// Gem colours: the index of a gem object and of its pile on the normal table.
    /// </summary>
    public enum StoneType
    {
        White = 15,
        Blue = 16,
        Green = 17,
        Red = 18,
        Brown = 19,
        Gold = 20,
    }

    /// <summary>
    /// Gem colours as the counters of the east table number them.
    /// </summary>
    public enum CardColor
    {
        White = 21,
        Blue = 22,
        Green = 23,
        Red = 24,
        Brown = 25,
        Gold = 26,
    }

    /// <summary>
    /// The colour a paste card takes (a card's fcolor).
    /// </summary>
    public enum CardPasteColor
    {
        White = 1,
        Blue = 2,
        Green = 3,
        Red = 4,
        Brown = 5,
        Gold = 6,
    }

    /// <summary>
    /// A card in a deck (the default), face up on the table, or reserved.
    /// </summary>
    public enum CardState
    {
        InDeck,
        IsShowing,
        IsOrder,
    }

    /// <summary>
    /// The skill cards of the trade-way expansion, by id.
    /// </summary>
    public enum PlayerSkill
    {
        RedStoneExtra = 1,
        StoneExtra = 2,
        DiscountPlus = 3,
        DealerReward = 4,
        ScorePlus = 5,
    }

    /// <summary>
    /// The action of a ChooseResult, as the server replays it in POST_PICKCARD.
    /// </summary>
    public enum StoneChooseAction
    {
        PickCard = 1,
        PickStone = 2,
        WantedCard = 3,
        PasteCard = 4,
        NobleOrder = 5,
        PullStone = 6,
        WantedCardDeck = 7,
        AwardCard = 11,
        TakeCardForStone = 14,
        NobleOrderConfirm = 15,
        ChooseNoble = 17,
        WantedCardDeckSpecial = 18,
    }

    /// <summary>
    /// The room message code of the game's packages.
    /// </summary>
    public enum GamePackageCode
    {
        Stone = 9,
    }

    /// <summary>
    /// The codes of the server's room messages. The server's numbers are not in the code: the data sync
    /// takes NetManager's CODE_DATA_SYNC, which the room hands on to the game; the others are numbered
    /// from 1 clear of the package code 9.
    /// </summary>
    public static class ReceiveMessageType
    {
        public const int MessageType_START = 1;
        public const int MessageType_DEALCARD = 2;
        public const int MessageType_PRO_PICKCARD = 3;
        public const int MessageType_POST_PICKCARD = 4;
        public const int MessageType_PRO_PICKNOBEL = 5;
        public const int MessageType_PRO_PUllSTONE = 6;
        public const int MessageType_GAMEOVER = 7;
        public const int MessageType_OFFLINE = 8;
        public const int MessageType_SURRENDER = 10;
        public const int MessageType_PUTFORTRESS = 11;
        public const int MessageType_AWARDROUND = 12;
        public const int MessageType_CHOOSEEXTSTONE = 13;
        public const int MessageType_PRO_BOOK_NOBLE = 14;
        public const int MessageType_PRO_PICKCARD_FREE = 15;
        public const int MessageType_RECOVERGAME = 16;
        public const int MessageType_DATASYN = NetManager.CODE_DATA_SYNC;
    }
}
