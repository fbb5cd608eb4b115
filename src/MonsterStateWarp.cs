/*
 * Moves a monster out of sight in three steps that Update advances once per frame. The caller
 * fills in the public fields before the state starts. Rendering and hit mode are switched off from
 * the end of the start clip until the end clip begins. OnExit turns both back on from whatever
 * step the state is left in.
 */
using UnityEngine;

/// <summary>
/// モンスターのワープ: plays the start animation, vanishes and moves unseen (moveDirection at
/// moveSpeed for moveTime seconds, or warpDistance at once with stepMove), reappears with the end
/// animation and goes back to idle.
/// </summary>
public class MonsterStateWarp : CharacterState
{
	private enum Step
	{
		Start,
		Move,
		End,
	}

	/// <summary>
	/// An empty clip name, or one the model lacks, plays nothing, so that step does not wait on a
	/// clip of its own.
	/// </summary>
	public string startAnimationName = string.Empty;
	public string endAnimationName = string.Empty;
	public float warpDistance;
	public float moveSpeed;
	public Vector3 moveDirection = Vector3.forward;
	public float moveTime;
	public bool stepMove;

	private Step step;
	private float timer;

	public MonsterStateWarp(Monster owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Warp;
	}

	public override void Start()
	{
		base.Start();

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		step = Step.Start;
		timer = 0f;
		PlayAnimation(startAnimationName);
	}

	public override IState Update()
	{
		Monster monster = owner as Monster;
		switch (step)
		{
		case Step.Start:
			if (IsPlayingMotion()) break;

			step = Step.Move;
			if (null != monster) monster.SetShowRender(false);
			owner.SetHitMode(false);
			// stepMove moves the whole warpDistance at once, along moveDirection including its
			// height, and sets the timer to moveTime, so Move ends on its next Update without
			// moving further.
			if (stepMove) {
				Move(moveDirection.normalized * warpDistance);
				timer = moveTime;
			}
			break;
		case Step.Move:
			{
				float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
				if (timer < moveTime) {
					// dt is clamped to the time left so the total is moveSpeed × moveTime:
					// moveTime 1, speed 4 and 0.3 s frames move 1.2, 1.2, 1.2, then 0.4, for 4 in
					// all.
					float dt = Mathf.Min(deltaTime, moveTime - timer);
					Vector3 dir = moveDirection;
					dir.y = 0f;
					Move(dir.normalized * moveSpeed * dt);
				}
				timer += deltaTime;
				if (timer < moveTime) break;

				step = Step.End;
				if (null != monster) monster.SetShowRender(true);
				owner.SetHitMode(true);
				PlayAnimation(endAnimationName);
			}
			break;
		case Step.End:
			if (IsPlayingMotion()) break;

			return CreateIdleState();
		}
		return this;
	}

	public override void OnExit(IState next)
	{
		base.OnExit(next);

		// Never left hidden, even when something cuts the warp short.
		Monster monster = owner as Monster;
		if (null != monster) monster.SetShowRender(true);
		owner.SetHitMode(true);
	}

	private void Move(Vector3 delta)
	{
		// An enabled CharacterController moves with collisions; otherwise the transform is shifted
		// directly.
		if (null != owner.characterController && owner.characterController.enabled) {
			owner.characterController.Move(delta);
		} else {
			owner.myTransform.position += delta;
		}
	}

	private void PlayAnimation(string name)
	{
		if (string.IsNullOrEmpty(name) || owner.animation == null || owner.animation.GetClip(name) == null) {
			return;
		}
		owner.currentAnimationName = name;
		Motion.CrossFade(owner.animation, name);
	}
}
