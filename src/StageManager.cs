using UnityEngine;

/// <summary>
/// ステージの管理
/// </summary>
public class StageManager : Singleton<StageManager>
{
}
