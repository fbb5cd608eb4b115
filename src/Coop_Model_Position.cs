using UnityEngine;

/// <summary>
/// 位置と向きの通信モデル. The direction is the yaw angle in degrees around world up.
/// </summary>
public class Coop_Model_Position : Coop_Model_Base
{
	public Vector3 position;		//!< 位置
	public float direction;			//!< 向き (Y軸の角度)

	public Coop_Model_Position()
	{
		packet_type = PACKET_TYPE.POSITION;
	}
}
