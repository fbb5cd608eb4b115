/// <summary>
/// ルール床 (a floor that lays rules on whoever stands on it): a placed stage gimmick on the floor; player and monster bullets pass through it (BulletController).
/// </summary>
public class RuleFloorObject : PlacementObject
{
}
