using UnityEngine;

/// <summary>
/// 登場状態: the screen fades in, the stage's music starts and the party steps in; then the
/// stage is played (after the stage's talk, when there is one).
/// </summary>
public class StageManagerStateStageIn : StageManagerStateBase
{
	private const float StageInTime = 1.0f;

	private float timer;

	public StageManagerStateStageIn(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.StageIn;
	}

	public override void Start()
	{
		timer = 0.0f;
		Singleton<TransitionManager>.I.FadeIn(0.0f, 0.5f);
		PlayBgm();
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (myChara != null)
		{
			myChara.characterController.enabled = true;	// a stage change left it unable to move
			myChara.Idle();
			myChara.PlayMotionStepIn();
			if (owner.mainCamera != null)
			{
				owner.mainCamera.TargetCharacter = myChara;
			}
		}
		Character helper = Singleton<CharacterManager>.I.helper;
		if (helper != null)
		{
			helper.Idle();
		}
	}

	private void PlayBgm()
	{
		StageData map = owner.Map;
		if (map == null)
		{
			return;
		}
		string bgmId = Singleton<InGameManager>.I.IsHardMode() ? map.DefaultBgmID2 : map.DefaultBgmID;
		try
		{
			SoundManager.BGM bgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), bgmId);
			if (bgm != Singleton<SoundManager>.I.m_LastBgmIndex)
			{
				Singleton<SoundManager>.I.Play(bgm, true);
			}
		}
		catch
		{
			// An unknown music id leaves the music as it is.
		}
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer < StageInTime)
		{
			return this;
		}
		if (owner.StartEventId > 0)
		{
			return new StageManagerStateTalkWaiting(owner);
		}
		return new StageManagerStatePlaying(owner);
	}

	public override void OnExit(IState nextState)
	{
		owner.IsFirstStage = false;
	}
}
