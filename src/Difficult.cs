/// <summary>
/// Quest difficulty of the area screen.
/// </summary>
public enum Difficult
{
	Normal,
	Hard,
}
