/// <summary>
/// The codes of BearsPark's room messages; Recover is the framework's reconnect code, the game over its 125.
/// </summary>
public enum BearsParkMessageCode
{
	GameInitData = 1,
	StartMaps = 2,
	FirstCardAndStartIndex = 3,
	PlayerActionCue = 4,
	PlayerAction = 5,
	Recover = 100,
}

/// <summary>
/// What the current player may do: nothing more, his turn's move, or take the resources his tile covered.
/// ChooseCard1..3 and ChooseMap are those resources: a green tile (1), up to a house (2), up to an enclosure (3),
/// a park area (4); a higher one may be spent on a lower tile.
/// </summary>
public enum PlayerActionType
{
	Idle = 0,
	ChooseCard1 = 1,
	ChooseCard2 = 2,
	ChooseCard3 = 3,
	ChooseMap = 4,
	CanAction = 5,
	ChooseResource = 6,
}

/// <summary>
/// The kinds of a player's action (BearsPark_ActionBean.actionType).
/// </summary>
public enum DamnitAPlaceActionType
{
	GetAMap = 1,
	GetACard = 2,
	PutAMap = 3,
	PutACard = 4,
}

/// <summary>
/// Tile types (1-8): the last green area and the last house; above HouseWWX the enclosures.
/// </summary>
public enum CardType8
{
	RiverHPX = 4,
	HouseWWX = 8,
}

/// <summary>
/// What a park area's cell gives when it is covered (0 nothing); SignScoreCard is the pit, left for the bear statue.
/// </summary>
public enum MapPiceActionType
{
	GetACard1 = 1,
	GetACard2 = 2,
	GetACard3 = 3,
	GetAMap = 4,
	SignScoreCard = 5,
}
