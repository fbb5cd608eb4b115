/// <summary>
/// 属性 (AttackTable.HitData.elem).
/// </summary>
public enum ElemType
{
	NONE = 0,
	FIRE,
	WATER,
	THUNDER,
	DARK,
	LIGHT,
}
