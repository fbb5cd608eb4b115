/// <summary>
/// A card taken on the crusade, with the HP and SP it carries from floor to floor.
/// </summary>
[System.Serializable]
public class CrusadeCardModel
{
	public string userCardId = 0.ToString();
	public int cardId;
	public int hp;
	public int sp;
	public bool isDead;

	public int CardId { get { return cardId; } }
}
