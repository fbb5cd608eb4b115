/*
 * Runs an enchant floor that watches a full circle around itself and reacts to allied, living
 * players standing in it. SetupQuestData resolves the attack data, and its first hit entry picks
 * the floor effect and sound. Start builds the detection circle, and Update tracks who is inside
 * each frame. On entry a player gets an effect and a sound, and a per-object flag limits sure-hit
 * attack boxes to one per collision lifetime, shared by all players. Hp stays at the maximum and
 * Death does nothing.
 */
using UnityEngine;
using System.Collections;
using System;

public class EnchantFloorObject : PlacementObject
{
	/// <summary>
	/// Lifetime of each attack box in seconds, and also the cool-down before this floor can build
	/// the next one.
	/// </summary>
	private const float collisionLifeTime = 1f;

	private AttackTable.Data attackData;
	private bool attackedFlag;
	/// <summary>
	/// Players seen inside on an earlier frame, indexed by PlayerSlotNo, so slot numbers must lie
	/// from 0 to 7.
	/// </summary>
	private Player[] alreadyInsidePlayers = new Player[8];
	[SerializeField]
	private int atkId = 30002100;
	private AngleArea angleArea;
	int effectId = -1;
	SoundManager.SE se;

	protected override void Awake()
	{
		base.Awake ();
		DoesKillShadowClone = false;
	}
	
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		Hp = MaxHp = int.MaxValue;

		InGameManager.PlacementObject iomData = baseData as InGameManager.PlacementObject;
		// Without generate data or with an unknown atkId, attackData stays null, and every later
		// contact only logs an error.
		if (iomData.generateData == null)
		{
			Debug.LogError(this + "AttackMasterが未設定です objId=" + objectId);
			return;
		}

		atkId = iomData.generateData.atkId;
		if (!AttackTable.Datas.ContainsKey(atkId))
		{
			Debug.LogError(this + "AttackMasterが未設定です objId=" + objectId + " atkId=" + atkId);
			return;
		}
		
		attackData = AttackTable.Datas[atkId];

		// Must run after attackData is set, because both helpers read its first hit entry.
		SetEffectId();
	
		SetSe();
	}

	protected override void Start()
	{
		base.Start();
		SetAngleArea();
	}

	protected override void Update()
	{
		base.Update();
		var characters = angleArea.GetCharactersInside(angleArea.FilterOtherTeamId);
		foreach(var c in characters)
		{
			Player player = c as Player;
			if(player == null)
			{
				continue;
			}
			if(player.IsEnemy())
			{
				continue;
			}
			if(player.IsDead())
			{
				continue;
			}
			if (player.IsReturning || player.IsAppearing)
			{
				continue;
			}
			// A player counts as newly entered when not found in alreadyInsidePlayers. The second
			// loop below clears players who left, so walking out and back in replays the entry
			// effect and sound.
			bool alreadyInside = false;
			foreach(var p in alreadyInsidePlayers)
			{
				if(p == player)
				{
					alreadyInside = true;
				}
			}
			if(!alreadyInside)
			{
				alreadyInsidePlayers[player.PlayerSlotNo] = player;
			}
			// Called every frame for each qualifying player, but the attackedFlag check inside
			// lets only the first call in each one-second window build a box and reach
			// OnHitPlayer.
			CreateAttackCollision (player, alreadyInside);
		}
		foreach(var p in alreadyInsidePlayers)
		{
			if(p == null)
			{
				continue;
			}
			if(!characters.Contains(p))
			{
				alreadyInsidePlayers[p.PlayerSlotNo] = null;
			}
		}
	}

	private void CreateAttackCollision(Player p, bool alreadyInside)
	{
		if (!alreadyInside) {
			if(effectId > 0) {
				EffectController ec = Singleton<EffectManager>.I.Create(effectId, p.myTransform);
				if(ec != null) {
					ec.Parent = p.myTransform;
					ec.LocalPosition = Vector3.zero;
					ec.LocalScale = Vector3.one;
					ec.isDependRotation = false;
				}
			}

			Singleton<SoundManager>.I.PlaySE(se.ToString());
		}

		if (attackData == null)
		{
			Debug.LogError(this + "AttackMasterが未設定です atkId=" + atkId);
			return;
		}

		if (attackedFlag)
		{
			return;
		}

		attackedFlag = true;
		StartCoroutine("ResetAttackedFlag");
		
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0,
		                                                              Vector3.zero, Vector3.one,
		                                                              string.Empty, 1f);
		float sizeXZ = 2f;
		// The box scales with the floor on x and z and spans a height of 5 centred 2.5 up. For
		// example, a localScale of 3 gives a 6 by 5 by 6 box.
		Vector3 boxSize = new Vector3(sizeXZ * myTransform.localScale.x, 5.0f, sizeXZ * myTransform.localScale.z);
		ac.SetCollisionData(collisionLifeTime, new Vector3(0, 2.5f, 0), boxSize, 0, 0);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");

		// A player playing a skill is also hurt directly through BeHurt with this box.
		if (p.IsSkillPlaying)
		{
			p.BeHurt(gameObject, ac);
		}

		OnHitPlayer (p);
	}

	protected virtual void OnHitPlayer(Player player) {
	}

	private int SetEffectId() {
		if(effectId > 0) {
			return effectId;
		}

		if(attackData == null) {
			effectId = -1;
			return effectId;
		}
		// Only the speed-up and speed-down effects map to a floor effect. Any other effect leaves
		// effectId at -1, and CreateAttackCollision then skips the visual.
		switch(attackData.hitDatas[0].effect) {
		case (int)MstAtkHitDataEffect.ENCHANT_SPEED_UP:
			effectId = (int)KEffekseerID.FLOOR_SPEED_UP;
			break;
		case (int)MstAtkHitDataEffect.ENCHANT_SPEED_DOWN:
			effectId = (int)KEffekseerID.FLOOR_SPEED_DOWN;
			break;
		}
		return effectId;
	}

	private void SetSe() {
		if(attackData == null) {
			return ;
		}
		switch(attackData.hitDatas[0].effect) {
		case (int)MstAtkHitDataEffect.ENCHANT_SPEED_UP:
			se = SoundManager.SE.enchant_speedUp;
			break;
		case (int)MstAtkHitDataEffect.ENCHANT_SPEED_DOWN:
			se = SoundManager.SE.enchant_speedDown;
			break;
		}
	}
	
	private IEnumerator ResetAttackedFlag()
	{
		yield return new WaitForSeconds(collisionLifeTime);
		attackedFlag = false;
	}

	private void SetAngleArea()
	{
		angleArea = ((GameObject)GameObject.Instantiate (Resources.Load ("Common/Prefabs/AngleArea"))).GetComponent<AngleArea> ();
		angleArea.owner = this;
		angleArea.color = new Color (255, 255, 255, 0);
		angleArea.renderer.enabled = true;
		angleArea.transform.parent = myTransform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		angleArea.radius = 0;
		angleArea.degree = 360f;
		// The end value follows the x scale, and the tween drives values from 0 to 1 over 0.1
		// seconds through OnUpdateCreateRadius on the area object.
		angleArea.endValue = 1f*myTransform.localScale.x;
		iTween.ValueTo (angleArea.gameObject, iTween.Hash ("from", 0f, "to", 1f, "time", 0.1f,
		                                              "easetype", iTween.EaseType.easeOutQuad,
		                                              "onupdate", "OnUpdateCreateRadius"));
		angleArea.transform.localScale = Vector3.one * angleArea.radius * 2;
		angleArea.renderer.material.SetFloat ("_Angle", angleArea.degree);
	}

	public override void Death()
	{
		return;
	}
}
