/// <summary>
/// The "just" mark over a target touched at the right moment: the same follow-and-go mark as the
/// exclamation, shown a little shorter.
/// </summary>
public class JustTouchIcon : ExclamationIcon
{
	protected override float ShowTime { get { return 0.5f; } }
}
