/// <summary>
/// 泉: a placed stage gimmick on the floor; player and monster bullets pass through it (BulletController).
/// </summary>
public class Fountain : PlacementObject
{
}
