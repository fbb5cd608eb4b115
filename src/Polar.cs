/// <summary>
/// 極座標 (注視点からの距離と角度, 度)
/// </summary>
[System.Serializable]
public class Polar
{
	public float d = 20.0f;			//!< 距離
	public float elevation = 45.0f;	//!< 見下ろす角度
	public float azimuth = 0.0f;	//!< 回る角度

	public Polar()
	{
	}

	public Polar(float d, float elevation, float azimuth)
	{
		this.d = d;
		this.elevation = elevation;
		this.azimuth = azimuth;
	}
}
