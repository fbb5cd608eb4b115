using UnityEngine;

/// <summary>
/// ステージ配置物.
/// An object the stage places from the quest's placement data (InGameManager.PlacementObject):
/// its prefab carries the script that GlobalDataManager.placementObjectDatas names (Create). It is
/// hit through its trigger colliders or area attacks (HitReaction); a breakable one takes damage
/// and, at no HP, breaks (PlacementObjectStateCrush).
/// </summary>
public class PlacementObject : StageObject
{
	/// <summary>Base states; the gimmicks number their own from 3.</summary>
	public enum StateID
	{
		Idle,
		Crush,
		Max,
	}

	/// <summary>待機: the object stands as placed.</summary>
	public class PlacementObjectStateIdle : StateBase<PlacementObject>
	{
		public PlacementObjectStateIdle(PlacementObject owner) : base(owner)
		{
		}

		public override int GetID()
		{
			return (int)StateID.Idle;
		}
	}

	/// <summary>崩壊: the object breaks, stops taking hits and is removed from the stage.</summary>
	public class PlacementObjectStateCrush : StateBase<PlacementObject>
	{
		private float timer;
		private bool isRemoved;

		public PlacementObjectStateCrush(PlacementObject owner) : base(owner)
		{
		}

		public override int GetID()
		{
			return (int)StateID.Crush;
		}

		public override void Start()
		{
			timer = 0f;
			owner.IsTargetable = false;
			owner.IsAttackable = false;
			owner.SetCollidersEnabled(false);
			owner.SetRenderersEnabled(false);
		}

		public override IState Update()
		{
			// One moment for the break effect to start, then the stage lets go of it.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (!isRemoved && timer >= CrushTime && Singleton<StageManager>.IsValid()) {
				isRemoved = true;
				Singleton<StageManager>.I.DestroyObject(owner);
			}
			return this;
		}
	}

	private const float CrushTime = 0.5f;

	/// <summary>配置物ID (category * 10000 + number): names its prefab and master data.</summary>
	public int objectId;

	/// <summary>Event number of the placement, linking it to spawns and switches (e.g. EnemyTube's spawnId).</summary>
	public int EventID { get; set; }

	/// <summary>Whether attacks hit it (HitReaction).</summary>
	public bool IsAttackable { get; set; }

	/// <summary>Whether hits damage it until it breaks.</summary>
	public bool IsBreakable { get; set; }

	/// <summary>Whether touching it sets off its event.</summary>
	public bool IsTouchTrigger { get; set; }

	/// <summary>A mission's object to destroy.</summary>
	public bool IsBreakTarget { get; set; }

	/// <summary>A mission's object to protect.</summary>
	public bool IsDefenceTarget { get; set; }

	/// <summary>Whether its attacks wipe out shadow clones.</summary>
	public bool DoesKillShadowClone { get; set; }

	/// <summary>Whether shadow clones vanish on touching it.</summary>
	public bool IsHitShadowClone { get; set; }

	/// <summary>
	/// Creates the placement object of data on the stage: instantiates the prefab of its object id
	/// (an empty object without one), adds the script named in GlobalDataManager.placementObjectDatas
	/// unless the prefab has one, takes the master flags and sets up its quest data.
	/// </summary>
	public static PlacementObject Create(InGameManager.PlacementObject data, Transform parent)
	{
		int id = data.mapData.id;
		GameObject obj = null;
		GameObject prefab = Singleton<ResourceManager>.I.Load(AssetModel.PlacementObject.GetPrefabAssetPath(id)) as GameObject;
		if (prefab != null) {
			obj = Object.Instantiate(prefab) as GameObject;
		}
		if (obj == null) {
			obj = new GameObject();
		}
		obj.name = string.Format("obj_{0:D8}", id);
		obj.transform.parent = parent;
		obj.transform.position = data.mapData.position;
		obj.transform.rotation = Quaternion.Euler(data.mapData.rotation);
		if (data.mapData.scale != Vector3.zero) {
			obj.transform.localScale = data.mapData.scale;
		}

		GlobalDataManager.PlacementObjectData master = null;
		if (Singleton<GlobalDataManager>.I.placementObjectDatas != null) {
			master = Singleton<GlobalDataManager>.I.GetPlacementObjectData(id);
		}

		PlacementObject po = obj.GetComponent<PlacementObject>();
		if (po == null && master != null && !string.IsNullOrEmpty(master.script)) {
			po = obj.AddComponent(master.script) as PlacementObject;
		}
		if (po == null) {
			po = obj.AddComponent<PlacementObject>();
		}

		po.objectId = id;
		po.EventID = data.mapData.eventId;
		if (master != null) {
			po.IsTargetable = master.isTargetable;
			po.IsBreakable = master.isBreakable;
			po.IsAttackable = master.isAttackable;
		}
		po.SetupQuestData(data);
		return po;
	}

	protected override void Awake()
	{
		DoesKillShadowClone = true;
		IsHitShadowClone = true;

		base.Awake();

		StateContext = new PlacementObjectStateContext<PlacementObject>();
	}

	protected override void Start()
	{
		base.Start();

		if (StateContext != null && StateContext.CurrentState == null) {
			StateContext.SetState(new PlacementObjectStateIdle(this));
		}
	}

	protected override void OnDestroy()
	{
		if (StateContext != null) {
			StateContext.OnDestroy();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// クエストデータのセットアップ: the placement's data (HP, team) becomes its own, so what
	/// happens to it outlasts the stage.
	/// </summary>
	public virtual void SetupQuestData(InGameManager.PlacementObject data)
	{
		baseData = data;
		if (data.questData == null) {
			data.questData = CreateQuestData();
		}
		IsBreakTarget = data.isBreakTarget;
		IsDefenceTarget = data.isDefenceTarget;
	}

	/// <summary>The attack power the placement data gives it, or defaultValue without one.</summary>
	public int GetAttackValueFromGenerateData(int defaultValue)
	{
		InGameManager.PlacementObject data = baseData as InGameManager.PlacementObject;
		if (data == null || data.generateData == null || data.generateData.atk <= 0) {
			return defaultValue;
		}
		return data.generateData.atk;
	}

	/// <summary>Whether it cannot reach flying characters.</summary>
	public virtual bool IsDisableFlying()
	{
		return false;
	}

	public override bool IsDead()
	{
		return Hp <= 0 || (StateContext != null && StateContext.CurrentState is PlacementObjectStateCrush);
	}

	public override void Death()
	{
		base.Death();

		if (StateContext != null && !(StateContext.CurrentState is PlacementObjectStateCrush)) {
			StateContext.SetState(new PlacementObjectStateCrush(this), true);
		}
	}

	/// <summary>Whether an attack may hit it: its target type has to take in a placement object.</summary>
	public bool IsValidAttackRelationship(AttackCollision ac)
	{
		if (ac == null || ac.hit == null) {
			return false;
		}
		StageObject attacker = ac.Attacker;
		switch ((Refer.AttackTarget)ac.hit.target)
		{
		case Refer.AttackTarget.All:
			return true;
		case Refer.AttackTarget.AllWithoutMyself:
		case Refer.AttackTarget.Enemy:
			return attacker != this;
		default:
			return false;
		}
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if (!IsHittable(ac)) {
			return;
		}
		HitReaction(collider);
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
	}

	/// <summary>An area attack reaches it (AttackInsideArea).</summary>
	public void BeHurt(AttackCollision ac)
	{
		if (!IsHittable(ac)) {
			return;
		}
		HitReaction(ac);
	}

	private bool IsHittable(AttackCollision ac)
	{
		if (ac == null || ac.Attacker == this) return false;
		if (!IsAttackable || IsDead()) return false;
		return IsValidAttackRelationship(ac);
	}

	/// <summary>ヒット時のリアクション (a hit by a collider carrying an AttackCollision)</summary>
	protected virtual void HitReaction(Collider collider)
	{
		TakeHit(collider.gameObject.GetComponent<AttackCollision>());
	}

	/// <summary>ヒット時のリアクション (an area attack)</summary>
	protected virtual void HitReaction(AttackCollision ac)
	{
		TakeHit(ac);
	}

	/// <summary>A breakable object takes the damage of the hit.</summary>
	private void TakeHit(AttackCollision ac)
	{
		if (ac == null || !IsBreakable || IsDead()) {
			return;
		}
		DamageData damage = CreateDamageData(gameObject, ac, false);
		Damage(damage);
		OnDamageReaction(damage);
	}

	private void SetCollidersEnabled(bool enabled)
	{
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			c.enabled = enabled;
		}
	}

	private void SetRenderersEnabled(bool enabled)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = enabled;
		}
	}
}
