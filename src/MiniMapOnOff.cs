using UnityEngine;

/// <summary>
/// Has no behaviour yet; the click handler is empty.
/// </summary>
public class MiniMapOnOff : MonoBehaviour {

	public GameObject miniMap = null;
	public GameObject frame = null;
	
	// Use this for initialization
	void Start() {
		
	}
	
	// Update is called once per frame
	void Update() {
		
	}
	
	void OnClick( GameObject obj ) {
		
		

	}

}
