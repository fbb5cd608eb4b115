/*
 * Flower bell that rings when hit. Any hit switches its state context to a ringing state, whose
 * OnEnter starts a coroutine that plays the bell sound, restarts the ringing animation and returns
 * to idle after ANIM_TIME_RINGING seconds. The sound is looked up from the game object name in
 * soundDic, and only names in breakableObjSet also take damage. Coop packets of type
 * FLOWER_BELL_RINGING rebuild the state and set it with send_log false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlowerBell : BreakableObjectBase
{
	#region StateContext
	/// <summary>
	/// Ids start at 3, giving IDLE 3, RINGING 4 and Max 5.
	/// </summary>
	public enum StateID
	{
		IDLE = 3,
		RINGING,
		Max,
	}

	public class FlowerBellIdleState : PlacementObjectStateIdle
	{
		public FlowerBellIdleState(FlowerBell p) : base(p) { }
		public override int GetID() { return (int)FlowerBell.StateID.IDLE; }
		
		public override void OnEnter(IState prev_state) { 
			base.OnEnter(prev_state);
		}
		
		public override IState Update() {
			IState next_state = base.Update();

			return next_state;
		}
	}
	
	public class FlowerBellRingingState : PlacementObjectStateIdle
	{
		public FlowerBellRingingState(FlowerBell p) : base(p) { }
		public override int GetID() { return (int)FlowerBell.StateID.RINGING; }
		
		public override void OnEnter(IState prev_state) { 
			base.OnEnter(prev_state);
			FlowerBell fb = owner as FlowerBell;
			fb.Ring();
		}
		
		public override IState Update() {
			IState next_state = base.Update();

			return next_state;
		}
	}

	#endregion StateContext

	private const string ANIM_PARAM_RINGING = "Ringing";
	private const float ANIM_TIME_RINGING = 2.042f;
	private SoundManager.SE soundId = SoundManager.SE.spo_001;
	/// <summary>
	/// Keyed by game object name. The values must match SoundManager.SE member names, because
	/// SetupSoundId parses them with Enum.Parse.
	/// </summary>
	private static readonly Dictionary<string, string> soundDic = new Dictionary<string,string>
	{
		{ "obj_00120010", "spo_001" },
		{ "obj_00120011", "spo_002" },
		{ "obj_00120012", "spo_003" },
		{ "obj_00120013", "spo_004" },
		{ "obj_00120014", "spo_005" },
		{ "obj_00120015", "spo_006" },
		{ "obj_00120016", "spo_007" },
		{ "obj_00120017", "spo_008" },
		{ "obj_00120028", "spo_001" },
		{ "obj_00120029", "spo_002" },
		{ "obj_00120030", "spo_003" },
		{ "obj_00120031", "spo_004" },
		{ "obj_00120032", "spo_005" },
		{ "obj_00120033", "spo_006" },
		{ "obj_00120034", "spo_007" },
		{ "obj_00120035", "spo_008" },
	};


	private static readonly HashSet<string> breakableObjSet = new HashSet<string>
	{
		"obj_00120028","obj_00120029","obj_00120030","obj_00120031","obj_00120032","obj_00120033","obj_00120034","obj_00120035",
	};
	Animator animator;

    protected override void Awake()
    {
        base.Awake();
		this.StateContext = new FlowerBellStateContext();

		animator = GetComponent<Animator>();
        SetupSoundId();
    }

    private void SetupSoundId()
    {
        string objName = base.gameObject.name;
        // An unlisted name logs an error and keeps the spo_001 default.
        if (!soundDic.ContainsKey(objName)) {
            Debug.LogError("音が設定されていません");
            return;
        }

        string se = soundDic[objName];
        soundId = (SoundManager.SE)System.Enum.Parse(typeof(SoundManager.SE), se);
    }

    protected override void HitReaction(Collider collider) 
    {
		var fbs = new FlowerBellRingingState(this);
		bool send_log = true;
		// Every hit, even while the bell is already ringing, sets a fresh ringing state with
		// send_log true.
		this.StateContext.SetState(fbs, send_log);

		//破壊可能なものだけ死亡時処理を行う
		if (breakableObjSet.Contains(base.name))
		{
			AttackCollision attackCollision = collider.gameObject.GetComponent<AttackCollision>();
			
			// A self-inflicted hit skips damage, but the bell has already been set ringing.
			if (attackCollision.Attacker == this)
			{
				return; // 自傷
			}
			
			DamageData damageData = CreateDamageData(this.gameObject, attackCollision, false);
			
			Damage (damageData);
			OnDamageReaction (damageData);
		}
    }

    private void Ring()
    {
        StartCoroutine("StartRinging");
    }
    
    private IEnumerator StartRinging()
    {
        Singleton<SoundManager>.I.Play(soundId);
		//反応中ならOFF
		StopRing ();
		// The bool is cleared and set again one frame later, so an animator that is already
		// ringing sees it go false and then true.
		yield return null;
		StartRing();

		yield return new WaitForSeconds(ANIM_TIME_RINGING);

		// 音が継続し続けるのを回避するために止める.
		StopRing();

		// Returning to idle through the state context ends the cycle the ringing state began.
		var fbs = new FlowerBellIdleState(this);
		bool send_log = true;
		this.StateContext.SetState(fbs, send_log);
	}

	private void StartRing() {
		if (animator == null) {
			return;
		}
		animator.SetBool(ANIM_PARAM_RINGING, true);
	}

	private bool IsRinging() {
		if (animator == null) {
			return false;
		}
		return animator.GetBool(ANIM_PARAM_RINGING);
	}
	
	private void StopRing() {
		if (animator == null) {
			return ;
		}
		animator.SetBool(ANIM_PARAM_RINGING, false);
	}

	public override void PlayBreakEffect()
	{
		//エフェクトは非表示
	}
	
	public override void PlayBreakSE()
	{
		//サウンドは非表示
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			case PACKET_TYPE.FLOWER_BELL_RINGING:
				{
					var ring_model = model as Coop_Model_FlowerBellRinging;
					var state = ring_model.ToState();
					// Remote events pass false for send_log, unlike the true used for local hits.
					this.StateContext.SetState(state, false);
				}
				break;
			default:
				// Unhandled packet types go to the base class; handled ones return true.
				return base.HandleCoopEvent(model);
		}

		return true;
	}
}
