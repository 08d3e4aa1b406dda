/// <summary>
/// What the Assassin and Thief panel (Cita_PanelImplementActionByHero) asks for; its actionFlag
/// sprites are indexed by the value minus one.
/// </summary>
public enum ActionByHero_Type
{
	None = 0,
	Kill_Hero = 1,
	Steal_Hero = 2,
}
