using UnityEngine;

/// <summary>
/// シーン管理.
/// Keeps which scene is current and which was before it, and loads scenes through
/// Application.LoadLevel by the enum name.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
	/// <summary>
	/// シーン. The names are the scene names that Application.LoadLevel takes.
	/// </summary>
	public enum Scene
	{
		None = 0,
		Common,
		OutGame,
		InGame,
		EmptyScene,
	}

	static Scene m_CurrentScene = Scene.None;

	//!< 一つ前のシーン.
	public static Scene OldScene { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		// The Common scene (the managers) stays loaded under every scene loaded after it.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// The Common scene holds the managers; from it the game goes on to the scene that
		// BootSceneChecker recorded as the start scene (the out-game unless another was booted).
		Scene start = BootSceneChecker.m_StartScene;
		if (start == Scene.None || start == Scene.Common)
		{
			start = Scene.OutGame;
		}
		ChangeScene(start);
	}

	/// <summary>
	/// シーン切り替え.
	/// </summary>
	public static void ChangeScene(Scene scene)
	{
		Debug.Log("[Scene] change scene: " + m_CurrentScene + " -> " + scene);
		OldScene = m_CurrentScene;
		m_CurrentScene = scene;
		Application.LoadLevel(scene.ToString());
	}

	/// <summary>
	/// アウトゲームのシーン切り替え.
	/// Inside the out-game scene the OutGameManager switches its screen; from any other scene the
	/// out-game scene is loaded and opens on the given screen.
	/// </summary>
	public static void ChangeOutGame(OutGameManager.Scene scene)
	{
		if (m_CurrentScene == Scene.OutGame && Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.ChangeScene(scene);
			return;
		}
		OutGameManager.m_DefaultScene = scene;
		ChangeScene(Scene.OutGame);
	}

	//!< 現在のシーンか.
	public bool IsTargetScene(Scene scene)
	{
		return m_CurrentScene == scene;
	}

	//!< 一つ前のシーンか.
	public bool IsTargetOldScene(Scene scene)
	{
		return OldScene == scene;
	}
}
