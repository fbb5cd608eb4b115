/// <summary>
/// 状態異常時のパラメータ増減の値の種類 (パッシブスキルの ValueType)
/// </summary>
public enum eAilDropValueType
{
	Value = (int)Refer.ValueType.Value,		//!< 固定値
	Per = (int)Refer.ValueType.Rate,		//!< 割合 (%)
}
