/*
 * Turns mouse-button-0 input into touch, tap, two-finger tap and swipe callbacks for subclasses to
 * override, and feeds every touch position to the virtual stick. Update tracks one touch at a time
 * through isTouching, isSwiping and touchTime. UpdateSensorInside fills insideCharacters with
 * enemies in range, ChoiceTarget picks one of them, and UpdateTargetEffect keeps a marker on the
 * owner's current target. GetMoveVector and GetPlayerMoveSpeed turn the stick into a ground
 * direction and speed, which Move hands to a PlayerStateMove.
 */
using UnityEngine;

/// <summary>
/// ユーザー操作コントローラの基底.
/// Reads the touch (mouse button 0) every frame and passes it on as touch, tap and swipe events;
/// moves the player with the virtual stick and chooses the target.
/// </summary>
public class UserControllerBase : ControllerBase
{
	/// <summary>
	/// ターゲットの選び方
	/// </summary>
	public enum TargetMode
	{
		Nearest,			//!< 一番近い敵
		FrontAndDistance,	//!< 正面に近く、距離が近い敵
	}

	/// <summary>
	/// A release counts as a tap only if the touch lasted under this many seconds and also ended
	/// within ShortTapDistance pixels of where it began.
	/// </summary>
	private const float ShortTapTime = 0.3f;			// これより短いタッチはタップ
	private const float ShortTapDistance = 20.0f;		// これより動いたタッチはタップでない
	/// <summary>
	/// Speed is measured between two frames, so 30 px moved in a 0.016 s frame is about 1875 px/s
	/// and starts a swipe.
	/// </summary>
	private const float SwipeSpeed = 1500.0f;			// スワイプとみなす指の速さ (px/秒)
	private const float TargetFrontDegree = 120.0f;		// 正面とみなす角度

	public VirtualStick virtualStick;					//!< 移動用スティック
	protected Player player;							//!< 操作するプレイヤー
	protected TargetMode targetMode = TargetMode.Nearest;

	/// <summary>
	/// Cleared in OnDisable, so a button release after re-enabling is not read as the end of a
	/// touch that began earlier.
	/// </summary>
	private bool isTouching;
	private float touchTime;
	private Vector2 touchStartPosition;
	private Vector2 lastTouchPosition;
	private bool isSwiping;
	private EffectController targetEffect;

	/// <summary>
	/// 移動方向の基準にするカメラ
	/// </summary>
	protected Camera mainCamera
	{
		get { return Singleton<CameraManager>.IsValid() ? Singleton<CameraManager>.I.root3D : null; }
	}

	protected override void Awake()
	{
		base.Awake();
		// Null when the owner is not a Player; Move then does nothing and IsInvalidOnTouch skips
		// the appearing and returning check.
		player = owner as Player;
		if (virtualStick == null && Singleton<InGameManager>.IsValid())
		{
			virtualStick = Singleton<InGameManager>.I.virtualStick;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected virtual void OnDisable()
	{
		isTouching = false;
		if (targetEffect != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(targetEffect);
		}
		targetEffect = null;
	}

	public override bool IsUser()
	{
		return true;
	}

	/// <summary>
	/// 入力を読む. Down, held and up of mouse button 0 become the touch events.
	/// </summary>
	protected virtual void Update()
	{
		// Without a stick there is nothing to feed, so all touch handling is skipped, including
		// the callbacks.
		if (owner == null || virtualStick == null)
		{
			return;
		}
		Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0))
		{
			isTouching = true;
			isSwiping = false;
			touchTime = 0.0f;
			touchStartPosition = pos;
			lastTouchPosition = pos;
			virtualStick.BeginTouch(pos);
			OnTouchDown(pos);
		}
		else if (Input.GetMouseButtonUp(0) && isTouching)
		{
			isTouching = false;
			virtualStick.MoveTouch(pos);
			// Once a swipe has started, the release always ends it as a swipe and never as a tap.
			if (isSwiping)
			{
				OnSwipe(CreateSwipeInfo(pos));
			}
			else if (touchTime < ShortTapTime && (pos - touchStartPosition).magnitude < ShortTapDistance)
			{
				// Two touches at release give the two-finger tap instead of the single one; either
				// way OnTouchUp follows.
				if (Input.touchCount >= 2)
				{
					OnDFShortTap(pos);
				}
				else
				{
					OnShortTap(pos);
				}
			}
			// OnTouchUp runs on every release of a tracked touch, after any swipe or tap callback
			// and before the stick's EndTouch.
			OnTouchUp(pos);
			virtualStick.EndTouch();
		}
		else if (isTouching)
		{
			// Guards the division below against a zero frame time, while touchTime still adds the
			// real value.
			float deltaTime = Mathf.Max(Time.deltaTime, 0.0001f);
			touchTime += Time.deltaTime;
			float speed = (pos - lastTouchPosition).magnitude / deltaTime;
			virtualStick.MoveTouch(pos);
			// Only the first fast frame fires OnSwipeStart; every later held frame fires
			// OnSwiping, even after the finger slows down.
			if (!isSwiping && speed > SwipeSpeed)
			{
				isSwiping = true;
				OnSwipeStart(CreateSwipeInfo(pos));
			}
			else if (isSwiping)
			{
				OnSwiping(CreateSwipeInfo(pos));
			}
			lastTouchPosition = pos;
			OnTouch(pos);
		}
	}

	private SwipeInfo CreateSwipeInfo(Vector2 pos)
	{
		SwipeInfo info = new SwipeInfo();
		// Direction runs from where the touch began, not from the last frame; a zero offset gives
		// a zero direction.
		Vector2 diff = pos - touchStartPosition;
		info.startPosition = touchStartPosition;
		info.position = pos;
		info.direction = new Vector3(diff.x, diff.y, 0.0f).normalized;
		info.time = touchTime;
		return info;
	}

	#region Touch Event
	protected virtual void OnTouch(Vector2 pos)
	{
	}

	protected virtual void OnTouchUp(Vector2 pos)
	{
	}

	protected virtual void OnTouchDown(Vector2 pos)
	{
	}

	protected virtual void OnShortTap(Vector2 pos)
	{
	}

	protected virtual void OnDFShortTap(Vector2 pos)
	{
	}

	protected virtual void OnSwipeStart(SwipeInfo sw)
	{
	}

	protected virtual void OnSwiping(SwipeInfo sw)
	{
	}

	protected virtual void OnSwipe(SwipeInfo sw)
	{
	}
	#endregion

	/// <summary>
	/// タッチ操作を受け付けない状態か: dead, appearing or returning, or held by a status.
	/// </summary>
	protected bool IsInvalidOnTouch()
	{
		if (owner.IsDead())
		{
			return true;
		}
		if (player != null && (player.IsAppearing || player.IsReturning))
		{
			return true;
		}
		return owner.IsDisableThinkingByBadStatus();
	}

	/// <summary>
	/// 思考しない状態か
	/// </summary>
	protected bool IsDisableThinking()
	{
		if (owner.IsDead())
		{
			return true;
		}
		if (Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsUserControlable())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 視野範囲内の敵を集める (ターゲットの候補)
	/// </summary>
	protected override void UpdateSensorInside()
	{
		// Rebuilt from scratch each call, so an enemy that left range, died or turned stealthy
		// drops out at once.
		insideCharacters.Clear();
		float radius = owner.GetSensorRadius();
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			if (enemy == null || enemy.IsDead() || !enemy.IsTargetable || enemy.IsStealth())
			{
				continue;
			}
			if (!owner.IsMatchedRerationShip(enemy, Relationship.Type.Enemy))
			{
				continue;
			}
			Vector3 diff = enemy.myTransform.position - owner.myTransform.position;
			diff.y = 0.0f;
			// Distance is measured on the ground plane and reaches to the enemy's edge: with
			// sensor radius 10 and enemy radius 1, an enemy 10.5 away is inside.
			if (diff.magnitude <= radius + enemy.GetRadius())
			{
				insideCharacters.Add(enemy);
			}
		}
	}

	/// <summary>
	/// ターゲットを選ぶ. A forced target (high hate) wins; otherwise by targetMode.
	/// </summary>
	protected StageObject ChoiceTarget()
	{
		Character best = null;
		float bestScore = float.MaxValue;
		foreach (Character chara in insideCharacters)
		{
			// The first high-hate enemy in list order is returned at once, even if another is
			// closer.
			if (chara.IsHighHateTarget())
			{
				return chara;
			}
			Vector3 diff = chara.myTransform.position - owner.myTransform.position;
			diff.y = 0.0f;
			float score = diff.magnitude;
			if (targetMode == TargetMode.FrontAndDistance)
			{
				// Enemies outside the front cone count as twice as far.
				float angle = Vector3.Angle(owner.myTransform.forward, diff);
				if (angle > TargetFrontDegree * 0.5f)
				{
					// With a 120 degree cone, more than 60 degrees off the facing doubles the
					// score, so an enemy 4 away behind (8) loses to one 6 away in front.
					score *= 2.0f;
				}
			}
			// Strict comparison keeps the earlier of two equal scores; an empty list returns null.
			if (score < bestScore)
			{
				bestScore = score;
				best = chara;
			}
		}
		return best;
	}

	/// <summary>
	/// ターゲットの目印エフェクトを付け替える
	/// </summary>
	protected void UpdateTargetEffect()
	{
		StageObject target = owner.TargetObject;
		if (target == null || target.IsDead())
		{
			if (targetEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(targetEffect);
				targetEffect = null;
			}
			return;
		}
		Transform parent = target.myTransform;
		// The marker stays while the target is unchanged; a new target destroys it and creates a
		// fresh one on the new transform.
		if (targetEffect != null && targetEffect.Parent == parent)
		{
			return;
		}
		if (targetEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(targetEffect);
		}
		targetEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Targetting, parent);
		if (targetEffect != null)
		{
			targetEffect.Parent = parent;
			targetEffect.LocalPosition = Vector3.zero;
			targetEffect.isDependRotation = false;
		}
		// Runs each time the marker is recreated, even when Create gave no effect.
		target.SetupTargetShader();
	}

	/// <summary>
	/// カメラを操作キャラクターに向ける
	/// </summary>
	protected void UpdateCamera()
	{
		if (!ShouldUpdateCamera())
		{
			return;
		}
		// Only the locally controlled character moves the stage camera.
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.mainCamera != null
			&& Singleton<CharacterManager>.I.myChara == owner)
		{
			Singleton<StageManager>.I.mainCamera.TargetCharacter = owner;
		}
	}

	protected virtual bool ShouldUpdateCamera()
	{
		return true;
	}

	/// <summary>
	/// スティックの向きをカメラから見た地面の上の移動方向にする
	/// </summary>
	protected Vector3 GetMoveVector()
	{
		Vector2 stick = virtualStick.StickDirection;
		Camera cam = mainCamera;
		if (cam == null)
		{
			return new Vector3(stick.x, 0.0f, stick.y);
		}
		Vector3 forward = cam.transform.TransformDirection(Vector3.forward);
		Vector3 right = cam.transform.TransformDirection(Vector3.right);
		// Dropping the height parts keeps the move on the ground when the camera looks down at an
		// angle.
		forward.y = 0.0f;
		right.y = 0.0f;
		return stick.x * right.normalized + stick.y * forward.normalized;
	}

	/// <summary>
	/// 移動速度: running with the stick pushed far, walking otherwise.
	/// </summary>
	protected virtual float GetPlayerMoveSpeed()
	{
		// The stick's distance from its centre is compared with runRadius, so pushing it past that
		// radius switches from walking to running.
		float speed = (virtualStick.StickDirection.magnitude >= virtualStick.runRadius) ? owner.GetRunSpeed() : owner.GetWalkSpeed();
		return speed;
	}

	protected virtual void Move()
	{
		Move(false);
	}

	/// <summary>
	/// スティックの方向に移動. A running move state is updated in place; isChargeDone moves in
	/// skill waiting mode.
	/// </summary>
	protected void Move(bool isChargeDone)
	{
		if (player == null)
		{
			return;
		}
		Vector3 direction = GetMoveVector();
		// A centred stick returns without touching the state, leaving whatever the player is doing
		// unchanged.
		if (direction.sqrMagnitude <= 0.0f)
		{
			return;
		}
		player.MoveSpeed = GetPlayerMoveSpeed();
		player.MoveDirection = direction.normalized;
		player.TargetRotate = Util.LookRotation(player.MoveDirection);
		PlayerStateMove move = player.StateContext.CurrentState as PlayerStateMove;
		// A move already running is set up again in place rather than being replaced with a new
		// state.
		if (move != null)
		{
			move.Setup(player.MoveSpeed, player.MoveDirection, isChargeDone);
			return;
		}
		move = new PlayerStateMove(player);
		move.Setup(player.MoveSpeed, player.MoveDirection, isChargeDone);
		player.StateContext.SetState(move, true);
	}
}
