/// <summary>
/// モンスターの怒り表現 (provoked monsters): plays the anger action, or the angry motion for
/// AngryTime seconds, then goes back to idle.
/// </summary>
public class MonsterStateAngryExpression : CharacterState
{
	/// <summary>
	/// Seconds the angry motion has run; set back to zero in Start.
	/// </summary>
	private float timer;

	public float AngryTime { get; private set; }

	public string ActionName { get; private set; }

	public MonsterStateAngryExpression(Monster owner) : base(owner)
	{
		ActionName = string.Empty;
	}

	public void Setup(float angryTime, string actionName)
	{
		AngryTime = angryTime;
		ActionName = actionName;
	}

	public override int GetID()
	{
		return (int)Character.StateID.AngryExpression;
	}

	public override void Start()
	{
		base.Start();

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		owner.LookupTarget();
		timer = 0f;

		Monster monster = owner as Monster;
		if (string.IsNullOrEmpty(ActionName) && null != monster) {
			monster.PlayMotionAngry();
		}
	}

	/// <summary>
	/// A named action replaces this state on the first Update, so AngryTime counts only for the
	/// plain motion. Otherwise idle follows once the timer reaches AngryTime: 1.5 s at 0.5 s a
	/// frame ends on the third Update, and 0 ends on the first.
	/// </summary>
	public override IState Update()
	{
		if (!string.IsNullOrEmpty(ActionName)) {
			CharacterStateAction action = new CharacterStateAction(owner);
			action.SetupSkillPath(ActionName, Character.ActingActionMode.Normal);
			return action;
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer < AngryTime) {
			return this;
		}

		return CreateIdleState();
	}
}
