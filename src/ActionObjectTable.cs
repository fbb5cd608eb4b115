using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション (asset "Action/&lt;actionId&gt;.asset", CharacterManager.LoadAction): the steps an
/// attack plays in order.
/// </summary>
public class ActionObjectTable : ScriptableObject
{
	public List<ActionObject> actionObjects = new List<ActionObject>();
}
