/// <summary>
/// A reward of the elite ranking; the social login rewards share its shape. Nothing reads its
/// contents yet.
/// </summary>
[System.Serializable]
public class EliteReward
{
}
