using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a character's AI asset: holds the character's own copy of the AISystem.AIController, whose
/// parameters the monster class sets and reads, and when the character stands idle (InvokeIdle)
/// chooses and runs its next action from the AI's rules, the parameters and the situation.
/// </summary>
public class AIRuntimeController : MonoBehaviour
{
	public AISystem.AIController originalController;
	public AISystem.AIController controller;

	/// <summary>Shortest time between two decisions while the owner stays idle.</summary>
	private const float ThinkInterval = 0.2f;

	private Character owner;
	private float clock;
	private float waitTime;
	private float nextThinkTime;
	private Dictionary<AISystem.AIController.Rule, float> readyTimes = new Dictionary<AISystem.AIController.Rule, float>();

	/// <summary>Makes this character's copy of the AI asset (an empty AI without one).</summary>
	public void SetAIController()
	{
		controller = (originalController != null) ? originalController.Clone() : ScriptableObject.CreateInstance<AISystem.AIController>();
		owner = GetComponent<Character>();
		readyTimes.Clear();
		waitTime = 0f;
	}

	void Update()
	{
		float deltaTime = Singleton<TimeManager>.IsValid() ? Singleton<TimeManager>.I.DeltaTime3D : Time.deltaTime;
		clock += deltaTime;
		if (waitTime > 0f) {
			waitTime -= deltaTime;
		}

		// The idle state asks once as it starts (OnIdle); an owner still idle asks again.
		if (owner != null && owner.StateContext != null && owner.StateContext.CurrentState is CharacterStateIdle) {
			InvokeIdle();
		}
	}

	/// <summary>
	/// The owner stands idle: choose what it does next. Only the instance that owns the logic
	/// (original or standalone) decides; copies follow it.
	/// </summary>
	public void InvokeIdle()
	{
		if (controller == null) return;
		if (owner == null) owner = GetComponent<Character>();
		if (owner == null || owner.IsDead()) return;
		if (!owner.IsOriginal && !owner.IsStandalone) return;
		if (waitTime > 0f || clock < nextThinkTime) return;
		if (owner.IsDisableThinkingByBadStatus()) return;
		nextThinkTime = clock + ThinkInterval;

		AISystem.AIController.Rule rule = controller.Choose(GetValue, IsReady);
		if (rule == null) {
			Default();
			return;
		}

		if (rule.coolTime > 0f) {
			readyTimes[rule] = clock + rule.coolTime;
		}
		foreach (AISystem.AIController.Command command in rule.commands) {
			Run(command);
		}
	}

	private bool IsReady(AISystem.AIController.Rule rule)
	{
		float time;
		return !readyTimes.TryGetValue(rule, out time) || time <= clock;
	}

	/// <summary>A parameter, or a value of the situation (names starting with '$').</summary>
	private float? GetValue(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;

		StageObject target = owner.TargetObject;
		switch (name)
		{
		case "$HasTarget":
			return (target != null) ? 1f : 0f;
		case "$TargetDistance":
			return TargetDistance();
		case "$HpRate":
			return owner.HpRate * 100f;
		case "$Random":
			return Random.Range(0f, 100f);
		case "$HateCount":
			return owner.HateMap.Count;
		}

		AISystem.Parameter parameter = controller.GetParameter(name);
		if (parameter == null) return null;
		return parameter.NumericValue;
	}

	/// <summary>Ground distance between the edges of the owner and its target.</summary>
	private float TargetDistance()
	{
		StageObject target = owner.TargetObject;
		if (target == null) return float.MaxValue;

		Vector3 diff = target.myTransform.position - owner.myTransform.position;
		diff.y = 0f;
		return Mathf.Max(0f, diff.magnitude - owner.GetRadius() - target.GetRadius());
	}

	/// <summary>
	/// Without a matching rule: attack a target in reach with one of its skills, go after a target
	/// out of reach, and with none stay where it is for a moment.
	/// </summary>
	private void Default()
	{
		if (owner.TargetObject == null) {
			waitTime = 1f;
			return;
		}

		int skillId = -1;
		Monster monster = owner as Monster;
		if (monster != null) {
			skillId = monster.GetRandomEnemySkillId();
		}

		if (skillId > 0 && TargetDistance() <= owner.GetRadius() + 1f) {
			owner.LookupTarget();
			owner.Skill(skillId);
			return;
		}
		owner.MoveToTarget();
	}

	private void Run(AISystem.AIController.Command command)
	{
		switch (command.type)
		{
		case AISystem.AIController.CommandType.Skill:
			{
				int skillId = command.skill;
				Monster monster = owner as Monster;
				if (monster != null) {
					skillId = monster.GetEnemySkillId(command.skill);
				}
				if (skillId <= 0) return;
				owner.LookupTarget();
				owner.Skill(skillId);
			}
			break;
		case AISystem.AIController.CommandType.MoveToTarget:
			if (owner.TargetObject != null) {
				owner.MoveToTarget(true, command.value > 0f);
			}
			break;
		case AISystem.AIController.CommandType.MovePos:
			{
				float angle = Random.Range(0f, 360f);
				Vector3 offset = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * Random.Range(0f, command.value);
				owner.MovePos(owner.myTransform.position + offset, true, false);
			}
			break;
		case AISystem.AIController.CommandType.MoveTurning:
			if (owner.TargetObject != null) {
				owner.MoveTurning();
			}
			break;
		case AISystem.AIController.CommandType.MoveBack:
			if (owner.TargetObject != null) {
				owner.MoveBack();
			}
			break;
		case AISystem.AIController.CommandType.Wait:
			waitTime = command.value;
			break;
		case AISystem.AIController.CommandType.LookupTarget:
			owner.LookupTarget();
			break;
		case AISystem.AIController.CommandType.Message:
			{
				object arg = null;
				if (command.args.Count == 1) {
					arg = command.args[0].ToObject();
				} else if (command.args.Count > 1) {
					object[] args = new object[command.args.Count];
					for (int i = 0; i < args.Length; ++i) {
						args[i] = command.args[i].ToObject();
					}
					arg = args;
				}
				owner.gameObject.SendMessage(command.method, arg, SendMessageOptions.DontRequireReceiver);
			}
			break;
		case AISystem.AIController.CommandType.SetParameter:
			{
				AISystem.Parameter parameter = controller.GetParameter(command.parameter);
				if (parameter != null) parameter.NumericValue = command.value;
			}
			break;
		case AISystem.AIController.CommandType.AddParameter:
			{
				AISystem.Parameter parameter = controller.GetParameter(command.parameter);
				if (parameter != null) parameter.NumericValue = parameter.NumericValue + command.value;
			}
			break;
		}
	}
}
