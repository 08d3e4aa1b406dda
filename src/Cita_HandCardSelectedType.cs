/// <summary>
/// How the master's hand cards are picked: one card to build, or any number to reset (Magician) or
/// to discard (Laboratory).
/// </summary>
public enum Cita_HandCardSelectedType
{
	Type_Build,
	Type_Reset,
}
