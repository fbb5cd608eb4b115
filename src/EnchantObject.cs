/*
 * Makes an enchant pedestal answer a player's attack with a sure-hit attack box around itself, an
 * attack animation, an element effect and a sound. SetupQuestData loads the attack data and picks
 * the effect from the element of its first hit entry. Both HitReaction overloads feed
 * HitReaction_Impl, which rejects self-hits and non-player attackers. The Attacked flag then
 * blocks further hits until StartAnimation clears it after ANIM_TIME_ATTACK seconds.
 */
using UnityEngine;
using System.Collections;

public class EnchantObject : PlacementObject
{
	private const float collisionLifeTime = 1f;
	private const string ANIM_PARAM_ATTACK = "Attack";
	private const float ANIM_TIME_ATTACK = 1.833f;

	private const int EFFECT_ID_FIRE	= 1396;
	private const int EFFECT_ID_WATER	= 1398;
	private const int EFFECT_ID_THUNDER	= 1397;

	private AttackTable.Data attackData;
	private Animator animator;

	[SerializeField]
	private int atkId = 30002100;
	private float LIMIT_TIME = ANIM_TIME_ATTACK;
	[SerializeField]
	private	bool	Attacked;
	private int		effectId;
	private Transform	effectTransform;

	protected override void Awake()
	{
		base.Awake ();
		// Requires a child named Model_parts_C, because the element effect is spawned on it.
		effectTransform = myTransform.Find("Model_parts_C").transform;
		DoesKillShadowClone = false;
	}

	protected override void Start()
	{
		base.Start ();
		animator = base.GetComponent<Animator>();
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		Hp = MaxHp = int.MaxValue;
		
		InGameManager.PlacementObject iomData = baseData as InGameManager.PlacementObject;
		
		atkId = iomData.generateData.atkId;
		if (!AttackTable.Datas.ContainsKey(atkId))
		{
			Debug.LogError(this + "AttackMasterが未設定です atkId=" + atkId);
			return;
		}
		
		attackData = AttackTable.Datas[atkId];

		AttackTable.HitData hd = attackData.hitDatas[0];
		if(hd.effect == (int)MstAtkHitDataEffect.ENCHANT_ELEM) {
			// An effect is chosen only when the hit entry is an element enchant. Other elements or
			// effects leave effectId at 0, so PlayAnimation spawns nothing.
			switch(hd.elem) {
			case (int)ElemType.FIRE:
				effectId	= EFFECT_ID_FIRE;
				break;
				
			case (int)ElemType.WATER:
				effectId	= EFFECT_ID_WATER;
					break;
				
			case (int)ElemType.THUNDER:
				effectId	= EFFECT_ID_THUNDER;
				break;
				
			default:
				break;
			}
		}
	}

	protected override void HitReaction(Collider collider) 
	{
		if(Attacked)	return;

		base.HitReaction(collider);
		AttackCollision attackCollision = collider.gameObject.GetComponent<AttackCollision>();
		HitReaction_Impl(attackCollision);
	}
		
	protected override void HitReaction(AttackCollision ac) 
	{
		if(Attacked)	return;

		base.HitReaction(ac);
		HitReaction_Impl(ac);
	}
	
	private void HitReaction_Impl(AttackCollision ac) 
	{		
		if (ac.Attacker == this)
		{
			return; // 自傷
		}
		
		Player player = ac.Attacker as Player;
		if (player == null)
		{
			return; // プレイヤーからの攻撃しか受け付けない
		}

		// Set before the coroutines start, so hits during the 1.833-second animation are ignored
		// by both HitReaction overloads.
		Attacked	= true;
		CreateAttackCollision(player);

		StartCoroutine("PlayAnimation");
		StartCoroutine("StartAnimation");
	}

	private	IEnumerator StartAnimation() {
		yield return new WaitForSeconds(ANIM_TIME_ATTACK);
		animator.SetBool(ANIM_PARAM_ATTACK, false);
		Attacked = false;
	}
	
	private IEnumerator PlayAnimation()
	{		
		animator.SetBool(ANIM_PARAM_ATTACK, true);

		// The effect and sound come half a second into the attack animation.
		yield return new WaitForSeconds(0.5f);

		if(effectId > 0) {
			Singleton<EffectManager>.I.Create(effectId, effectTransform);
		}
		
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.charagacha_lowrare.ToString());
	}
	
	private void CreateAttackCollision(Player player)
	{		
		if (attackData == null)
		{
			Debug.LogError(this + "AttackMasterが未設定です atkId=" + atkId);
			return;
		}

		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0,
		                                                              Vector3.zero, Vector3.one,
		                                                              string.Empty, 1f);
		// The box side is four times the x scale, and its centre is raised by half that side. For
		// a scale of 1.5 this gives a 6 by 5 by 6 box centred 3 up.
		float sizeXZ = 4 * myTransform.localScale.x * 1;
		ac.SetCollisionData(collisionLifeTime, new Vector3(0, sizeXZ/2, 0), new Vector3(sizeXZ, 5, sizeXZ), 0, 0);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");

		if (player.IsSkillPlaying)
		{
			player.BeHurt(gameObject, ac);
		}
	}
	
	public override void Death()
	{
		return;
	}
}
