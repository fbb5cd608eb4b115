/// <summary>
/// A weapon taken on the crusade; nothing reads its contents yet.
/// </summary>
[System.Serializable]
public class CrusadeWeaponModel
{
}
