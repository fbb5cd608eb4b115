/*
 * Shows the fatal error screen from any screen. It closes the open menus and common UI and
 * replaces the current world, area, location, quest and generated quest models in
 * GlobalDataManager with fresh empty ones. After a one-second wait, it opens an OK dialog whose
 * button soft-resets the game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_Fatal : UIController
	{

	public override void Open(Action<bool> onComplete)
		{
		//A 超重要 OutGameManagerに行かないように！
		//	ホーム、ミッション、どこでも出れるように
			
			//一番前表示

			if (Singleton<OutGameManager>.I.Menu != null)
			{
				Singleton<OutGameManager>.I.Menu.CloseAll();
			}


			Singleton<UIManager>.I.CommonUI.CloseAll();
				
			//しめっぽいグローバルアイテム君ができたのでモデルクリア
			
			Singleton<GlobalDataManager>.I.m_CurrentWorld = new WorldModel.Param();
			
			Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
			
			Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param();
			
			Singleton<GlobalDataManager>.I.m_CurrentQuest = new QuestModel.Param();
			
			Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
			
			
			// The coroutine first waits one second, so onComplete(true) below runs before the
			// dialog appears.
			StartCoroutine(this.ShowDialog(1.0f));
			
			if (onComplete != null)
			{
			onComplete(true);
			
			}
		
		
		}


	//-------------------------------
	IEnumerator ShowDialog(float delaySec)	{

		//いそいでダイアログを出してやろう

		yield return new WaitForSeconds(delaySec);

		//てまえにsetする
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		//このタイミングまでにひきあげないでください
		
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_FATAL_ERROR ), 
		                                           (Dialog.Result sel) => {
			
			//問答無用で復帰

			//ほんとはソフトリセットだけど、終了でも良いかもね

			
			Singleton<GlobalDataManager>.I.SoftReset();
			// The callback ignores the chosen result, so closing the dialog by any choice triggers
			// SoftReset.
			return ;
			
		}, false);
		
	}



	}
