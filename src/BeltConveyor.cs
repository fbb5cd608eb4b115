/// <summary>
/// ベルトコンベア: a placed stage gimmick on the floor; player bullets pass through it (BulletController).
/// </summary>
public class BeltConveyor : PlacementObject
{
}
