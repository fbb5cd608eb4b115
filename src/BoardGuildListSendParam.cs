/// <summary>
/// Empty request body for the guild board list; the call sends no fields.
/// </summary>
public class BoardGuildListSendParam
{
}
