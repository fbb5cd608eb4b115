/*
 * Holds no state, and SetupParameter accepts card model parameters but does nothing with them.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// カード.
/// </summary>
public class Card 
{
	public Card() {}

	public void SetupParameter(CardModel.Param src)
	{
	}
}
