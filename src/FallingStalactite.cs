/*
 * Stalactite that loops endlessly. It waits 4 to 5 seconds 8 units above its placed spot, falls
 * with an attack box to a y of 0 over 2 seconds, disables its collider, waits 1 second and resets.
 * Update advances the Step machine only while an InGameManager exists, and iTween's oncomplete
 * moves it from Fall to Erase.
 */
using UnityEngine;

public class FallingStalactite : PlacementObject
{
	private enum Step
	{
		Ready,
		Fall,
		Erase,
	}

	private Vector3 defaultPosition = Vector3.zero;

	private BoxCollider boxCollider;

	private float timer;

	private float time;

	private Step step;

	private AttackCollision attackCollision;

	protected override void Awake()
	{
		base.Awake ();
		attackCollision = (AttackCollision)base.gameObject.AddComponent(typeof(AttackCollision));
		boxCollider = (BoxCollider)base.GetComponent(typeof(BoxCollider));
		// The attack collision never expires and reuses the box collider's centre and size.
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.hit = AttackTable.Datas[20016000].hitDatas[0];
		attackCollision.attack.IsSurehit = true;
	}

	protected override void Start()
	{
		if (Singleton<InGameManager>.IsValid())
		{
			defaultPosition = myTransform.position + Vector3.up * 8f;
			Ready();
		}
		base.Start();
	}

	private void Ready()
	{
		myTransform.position = defaultPosition;
		timer = 0f;
		// Each cycle picks a new random wait, for example 4.3 seconds before the next fall.
		time = Random.Range(4f, 5f);
		step = Step.Ready;
		boxCollider.enabled = true;
	}

	protected override void Update()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			base.Update();
			return;
		}
		switch (step)
		{
		case Step.Ready:
			if (timer > time)
			{
				step = Step.Fall;
				iTween.MoveTo(base.gameObject, iTween.Hash("y", 0f, "time", 2f, "easetype", iTween.EaseType.easeInQuint, "oncomplete", "OnCompleteFall"));
			}
			break;
		case Step.Fall:
			break;
		case Step.Erase:
			if (timer > 1f)
			{
				Ready();
			}
			break;
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		base.Update();
	}

	private void OnCompleteFall()
	{
		boxCollider.enabled = false;
		step = Step.Erase;
		timer = 0f;
	}
}
