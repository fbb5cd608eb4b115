using UnityEngine;

/// <summary>
/// モンスターのモード変更: tells the monster the new mode (OnPreModeChange), turns by the rotation,
/// plays the change's skill or action if it has one, and then reports the change done
/// (OnModeChange).
/// </summary>
public class MonsterStateModeChange : CharacterState
{
	private int modeId;
	private string actionName = string.Empty;
	private float rotationAngle;

	/// <summary>スキルID; -1 (or 0) when the change plays no skill.</summary>
	public int SkillId = -1;

	public MonsterStateModeChange(Monster owner) : base(owner)
	{
	}

	public void Setup(int mode, string actionName, float rotation)
	{
		modeId = mode;
		this.actionName = actionName ?? string.Empty;
		rotationAngle = rotation;
		SkillId = -1;
	}

	public void Setup(int mode, int skillId, float rotation)
	{
		modeId = mode;
		actionName = string.Empty;
		rotationAngle = rotation;
		SkillId = skillId;
	}

	public int ModeId()
	{
		return modeId;
	}

	public string ActionName()
	{
		return actionName;
	}

	public float RotationAngle()
	{
		return rotationAngle;
	}

	public override int GetID()
	{
		return (int)Character.StateID.ModeChange;
	}

	public override void OnEnter(IState prevState)
	{
		base.OnEnter(prevState);

		// The mode is taken at once, even if another state replaces this one before it starts.
		Monster monster = owner as Monster;
		if (null != monster) {
			monster.OnPreModeChange(modeId);
		}
	}

	public override void Start()
	{
		base.Start();

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;

		if (rotationAngle != 0f) {
			owner.myTransform.rotation = owner.myTransform.rotation * Quaternion.Euler(0f, rotationAngle, 0f);
			owner.TargetRotate = owner.myTransform.rotation;
		}
	}

	public override IState Update()
	{
		Monster monster = owner as Monster;

		// With an action, the change completes when the action ends (Monster.OnActionEnd).
		if (SkillId > 0 || !string.IsNullOrEmpty(actionName)) {
			CharacterStateAction action = new CharacterStateAction(owner);
			if (SkillId > 0) {
				action.Setup(SkillId);
			} else {
				action.SetupSkillPath(actionName, Character.ActingActionMode.Normal);
			}
			if (null != monster) {
				monster.SetPendingModeChange(modeId);
			}
			return action;
		}

		if (null != monster) {
			monster.CompleteModeChange(modeId);
		}
		return CreateIdleState();
	}
}
