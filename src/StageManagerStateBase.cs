/// <summary>
/// ステージ状態の基底
/// </summary>
public class StageManagerStateBase : StateBase<StageManager>
{
	public StageManagerStateBase(StageManager sm) : base(sm)
	{
	}

	/// <summary>
	/// 入力 (ユーザーの操作) が有効か. Off unless a state takes input.
	/// </summary>
	public virtual bool IsInputEnable()
	{
		return false;
	}
}
