/// <summary>
/// キャラクター状態の基底.
/// A state's id is a Character.StateID (Player and monster classes number theirs after it).
/// </summary>
public class CharacterState : StateBase<Character>
{
	/// <summary>状態のID (Character.StateID の値)</summary>
	public static class ID
	{
		public const int IDLE = (int)Character.StateID.Idle;
		public const int MOVE_TO_TARGET = (int)Character.StateID.MoveToTarget;
	}

	/// <summary>全キャラクター共通の状態のID</summary>
	public static class PublicStateID
	{
		public const int MoveToTarget = (int)Character.StateID.MoveToTarget;
	}

	/// <summary>キャラクター毎の状態のIDはこの後から振る</summary>
	public static class PrivateStateID
	{
		public const int Max = (int)Character.StateID.Max;
	}

	public CharacterState(Character owner) : base(owner)
	{
	}

	/// <summary>
	/// 今の状態が終わった後の状態: idle.
	/// </summary>
	protected IState CreateIdleState()
	{
		CharacterStateIdle idle = new CharacterStateIdle(owner);
		idle.Setup(false);
		return idle;
	}

	/// <summary>今のモーションが再生中か</summary>
	protected bool IsPlayingMotion()
	{
		return owner.IsPlaying();
	}
}
