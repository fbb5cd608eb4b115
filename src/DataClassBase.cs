using UnityEngine;

/// <summary>
/// データ構造定義ベースクラス
/// PlayParamDataなどデータ構造定義を行うクラスはUnityEngine.ScriptableObjectを継承したこのクラスを継承する
/// </summary>
public class DataClassBase : ScriptableObject
{
	/// <summary>
	/// データバージョン
	/// 一意にバージョンを管理したい場合に使用する
	/// </summary>
	public int DATA_VERSION;

}
