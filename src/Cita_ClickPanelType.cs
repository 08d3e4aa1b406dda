/// <summary>
/// What a click on another player's panel does: None previews his buildings, Destroy offers them to
/// the General, Exchange swaps hands with him (Magician).
/// </summary>
public enum Cita_ClickPanelType
{
	None,
	Destroy,
	Exchange,
}
