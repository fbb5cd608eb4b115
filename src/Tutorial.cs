/// <summary>
/// チュートリアル
/// </summary>
public class Tutorial
{
}
