/// <summary>
/// One boss entry of the crusade: a monster, a breakable part of it (id digit 4 is 9) or a human
/// enemy (id digit 8 is 3), and the model to show.
/// </summary>
[System.Serializable]
public class CrusadeBosssInfo
{
	public int id;
	public int modelId;
}
