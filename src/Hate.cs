/// <summary>
/// How much the character holding it in its HateMap hates one stage object. Volatilization is the
/// fresh part, counted in seconds and worn off by UpdateHate; Accumulation stays. The AI turns to
/// the highest total (EnemyAIController).
/// </summary>
public class Hate
{
	public float Volatilization;
	public float Accumulation;

	public float Total
	{
		get { return Volatilization + Accumulation; }
	}
}
