/// <summary>
/// Monster_0014 (the barrier turtle) knocked down: lies for time seconds, taking double damage and
/// no statuses (IsKnockDown), then clears the knock-down for its AI.
/// </summary>
public class TurtleStateKnockDown : MonsterStateDown
{
	public float time
	{
		get { return DownTime; }
		set { DownTime = value; }
	}

	public TurtleStateKnockDown(Monster_0014 owner) : base(owner, 0f)
	{
	}

	public override int GetID()
	{
		return (int)Monster_0014.StateID.KnockDown;
	}

	protected override void OnDownEnd()
	{
		Monster_0014 turtle = owner as Monster_0014;
		if (null != turtle) {
			turtle.ClearKnockDown();
		}
	}
}
