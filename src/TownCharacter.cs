using System.Collections.Generic;
using UnityEngine;
using App.Network;

/// 街の住人
/// A card walking about the town (TownModel.WalkCardInfo), with its face icon; tapping the icon
/// plays a talk event that can be seen, or has the citizen greet (love goes up). The leader walked
/// by the player in walking mode is one too, without a walk card.
public class TownCharacter : Player
{
	const float WalkWaitMin = 3.0f;		//!< 次に歩き出すまでの時間
	const float WalkWaitMax = 8.0f;

	public TownModel.WalkCardInfo WalkCard { get; set; }
	public UI_CitizenIcon CitizenIcon { get; set; }

	private float walkWaitTimer;
	private bool isBusy;	//!< 挨拶・会話中

	/// <summary>
	/// A citizen waits a few seconds between walks to a random place of the streets.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (WalkCard == null || isBusy || StateContext.CurrentState is CharacterStateMoveToPos)
		{
			return;
		}
		walkWaitTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (0.0f < walkWaitTimer)
		{
			return;
		}
		walkWaitTimer = Random.Range(WalkWaitMin, WalkWaitMax);
		MovePos(Singleton<TownManager>.I.GetRandomWalkPosition(), false, false);
	}

	/// <summary>
	/// 住人が選ばれた (its icon was tapped).
	/// </summary>
	public void OnSelectPlayer()
	{
		if (WalkCard == null || isBusy || Singleton<TownManager>.I.IsFriendTown)
		{
			return;
		}
		isBusy = true;
		Idle();
		CardModel.Param.TalkEvent talk = WalkCard.card.talkEvents.Find(t => t.status == CardModel.Param.TalkEventStatus.Open);
		if (talk != null)
		{
			PlayTalkEvent(talk);
		}
		else if (0 != WalkCard.greetFlag)
		{
			Greet();
		}
		else
		{
			// 今日はもう挨拶した
			Singleton<SoundManager>.I.PlayVoice(WalkCard.card.cardId, SoundManager.VoiceType.Happy);
			isBusy = false;
		}
	}

	void Greet()
	{
		TownCitizenGreetModel.RequestGreet send = new TownCitizenGreetModel.RequestGreet();
		send.ucId = WalkCard.ucId;
		Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestGreet, TownCitizenGreetModel>(TownCitizenGreetModel.RequestGreet.path, send, (ret) =>
		{
			isBusy = false;
			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			int prevLove = WalkCard.card.love;
			WalkCard.greetFlag = 0;
			UpdateCard(ret.result.card);
			Singleton<SoundManager>.I.PlayVoice(WalkCard.card.cardId, SoundManager.VoiceType.Greet1 + Random.Range(0, 5));
			if (CitizenIcon != null)
			{
				StartCoroutine(CitizenIcon.ProcessLoveUp(prevLove, WalkCard.card.love, WalkCard.card.loveMax));
			}
		});
	}

	/// <summary>
	/// The talk is played, then its end is reported (the card comes back with the event seen).
	/// </summary>
	void PlayTalkEvent(CardModel.Param.TalkEvent talk)
	{
		Singleton<UIManager>.I.CommonUI.OpenTalk(talk.name, Singleton<UIManager>.I.SystemGUIParent, () =>
		{
			TownCitizenGreetModel.RequestTalkEventEnd send = new TownCitizenGreetModel.RequestTalkEventEnd();
			send.ucId = WalkCard.ucId;
			Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestTalkEventEnd, TownCitizenGreetModel>(TownCitizenGreetModel.RequestTalkEventEnd.path, send, (ret) =>
			{
				isBusy = false;
				if (ret.Error != Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				UpdateCard(ret.result.card);
			});
		});
	}

	void UpdateCard(CardModel.Param card)
	{
		if (card == null)
		{
			return;
		}
		WalkCard.card = card;
		Singleton<TownManager>.I.ApplyUserStatus(null, null, new List<CardModel.Param>() { card });
		if (CitizenIcon != null)
		{
			CitizenIcon.ShowEventIcon(null != card.talkEvents.Find(t => t.status == CardModel.Param.TalkEventStatus.Open));
		}
	}
}
