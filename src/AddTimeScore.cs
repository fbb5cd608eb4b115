/// <summary>
/// Pop-up time (or crusade point) gain: the same pop-up as TimeScoreSub, whose prefab shows a plus
/// sign; it floats up from the world point, moves to the timer or score label and ends.
/// </summary>
public class AddTimeScore : TimeScoreSub
{
}
