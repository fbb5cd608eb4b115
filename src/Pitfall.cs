/// <summary>
/// 落とし穴: a placed stage gimmick on the floor; player bullets pass through it (BulletController).
/// </summary>
public class Pitfall : PlacementObject
{
}
