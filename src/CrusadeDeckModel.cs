/// <summary>
/// The crusade party; nothing reads its contents yet.
/// </summary>
[System.Serializable]
public class CrusadeDeckModel
{
}
