/*
 * On Awake, if no SceneObject-tagged object named Common exists, records the current level as the
 * start scene and loads the Common scene. This makes a run started from any other scene go through
 * Common first while remembering where it began.
 */
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// ブートシーンチェッカー.
/// </summary>
public class BootSceneChecker : MonoBehaviour
{
	//!< 起動シーン.
	public static SceneManager.Scene m_StartScene = SceneManager.Scene.OutGame;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// シーンオブジェクトが存在するか.
		List<GameObject> listSceneObject = new List<GameObject>(GameObject.FindGameObjectsWithTag( "SceneObject" ));
		var sceneObject = listSceneObject.Find(o => o.name == SceneManager.Scene.Common.ToString());
		// 存在する場合、起動シーンから直接起動させていると見做す.
		if(sceneObject != null) return;
		
		// カレントシーン取得.
		var scene = Application.loadedLevelName;
		
		// カレントシーン記録.
		var currentScene = (SceneManager.Scene)System.Enum.Parse(typeof(SceneManager.Scene), scene);
		Debug.Log("[Scene] boot scene check. current scene: " + currentScene);
		
		m_StartScene = currentScene;
		
		// 起動シーンへ遷移.
		Debug.Log("[Scene] change scene: " + SceneManager.Scene.Common);
		Application.LoadLevel(SceneManager.Scene.Common.ToString());
	}
}
