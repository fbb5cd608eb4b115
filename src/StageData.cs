/// <summary>
/// ステージデータ
/// </summary>
public class StageData
{
}
