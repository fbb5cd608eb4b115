/*
 * Each frame, points this object's forward axis at CameraManager's 3D root when one exists.
 */
using UnityEngine;

public class BillBoardRotater : MonoBehaviour
{

	void Start()
	{

	
	}
	
	void Update()
	{
		if( !Singleton<CameraManager>.IsValid() )
			return;

		if (Singleton<CameraManager>.I.root3D == null)
			return;
		transform.LookAt( Singleton<CameraManager>.I.root3D.transform.position );
	}
}
