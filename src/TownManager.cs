using UnityEngine;

/// 街の管理
public class TownManager : Singleton<TownManager>
{
}
