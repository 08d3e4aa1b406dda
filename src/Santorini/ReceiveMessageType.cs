namespace Santorini
{
    /// <summary>
    /// The codes of Santorini's room messages. The code pins five of them (DATA_SYN's currentCode: 5 picking two cards,
    /// 7 picking one, 9 placing builders, 13 building, 18 moving); the others follow in the order GameControl handles them.
    /// </summary>
    public enum ReceiveMessageType
    {
        MessageType_START = 4,
        MessageType_PRE_SETUP_GOD = 5,
        MessageType_SETUP_GOD = 6,
        MessageType_PRE_SELECT_GOD = 7,
        MessageType_SELECT_GOD = 8,
        MessageType_PRE_SETUP = 9,
        MessageType_SETUP = 10,
        MessageType_PRE_REMOVE_BUILDER = 11,
        MessageType_REMOVE_BUILDER = 12,
        MessageType_PRE_BUILD = 13,
        MessageType_BUILD = 14,
        MessageType_PRE_BUILD_CAP = 15,
        MessageType_BUILD_CAP = 16,
        MessageType_REMOVE_BUILD = 17,
        MessageType_PRE_MOVE = 18,
        MessageType_MOVE = 19,
        MessageType_PRE_MOVE_OTHER = 20,
        MessageType_MOVE_OTHER = 21,
        MessageType_PRE_SELECT_BUILDER = 22,
        MessageType_SELECT_BUILDER = 23,
        MessageType_GAME_OVER = 24,
        MessageType_ACTION_REFUSE = 25,
        MessageType_PRE_USE_GOD_CARD = 26,
        MessageType_USE_GOD_CARD = 27,
        MessageType_USER_GIVE_UP = 28,
        MessageType_DATA_SYN = 29,
    }
}
