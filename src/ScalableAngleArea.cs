/// <summary>
/// 拡縮できる扇エリア (prefab "Common/Prefabs/ScalableAngleArea"): the search fan of monitoring
/// cameras, drawn with the search-light shader; it sweeps with the camera it is parented to.
/// </summary>
public class ScalableAngleArea : AngleArea
{
}
