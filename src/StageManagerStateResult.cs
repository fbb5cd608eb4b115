using UnityEngine;

/// <summary>
/// 結果: the quest's completion is sent to the server and the result screen shows the reply;
/// closing it goes back to the area.
/// </summary>
public class StageManagerStateResult : StageManagerStateBase
{
	private GameObject resultObject;

	public StageManagerStateResult(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.Result;
	}

	public override void Start()
	{
		Singleton<InGameManager>.I.SetMissionFinished();
		RequestQuestComplete();
	}

	private void RequestQuestComplete()
	{
		InGameManager igm = Singleton<InGameManager>.I;
		QuestRetireSendParam sendParam = new QuestRetireSendParam(igm.result);
		sendParam.qt = (igm.generate != null) ? igm.generate.qt : string.Empty;
		sendParam.gt = (int)Singleton<CoopManager>.I.gameType;
		sendParam.hp = -2;
		Singleton<NetworkManager>.I.Request<QuestRetireSendParam, QuestCompleteModel>(QuestCompleteModel.URL, sendParam, (QuestCompleteModel ret) =>
		{
			if (ret.Error != App.Network.Error.Success)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestQuestComplete();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			OpenResult(ret.result);
		}, string.Empty);
	}

	/// <summary>
	/// The result screen is under the system GUI camera, which stays: it leaves with the in-game scene.
	/// </summary>
	public override void OnExit(IState nextState)
	{
		if (resultObject != null)
		{
			Object.Destroy(resultObject);
		}
	}

	private void OpenResult(QuestCompleteModel.Param result)
	{
		resultObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Result")) as GameObject;
		resultObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localPosition = Vector3.zero;
		UI_Result ui = resultObject.GetComponent<UI_Result>();
		ui.Setup(result, () =>
		{
			ui.Open(() =>
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			});
			Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f);
		});
	}
}
