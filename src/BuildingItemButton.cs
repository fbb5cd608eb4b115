using UnityEngine;

/// <summary>
/// Holds one building parameter set; Start and Update do nothing.
/// </summary>
public class BuildingItemButton : MonoBehaviour {
	public BuildingModel.Param data;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
