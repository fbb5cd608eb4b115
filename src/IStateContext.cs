/// <summary>
/// A state machine: holds the current state, enters and leaves states and updates the current one.
/// </summary>
public interface IStateContext
{
	IState CurrentState { get; }

	// Leaves the current state and enters state (null leaves it with none). sync asks that the
	// change is sent to the other coop players.
	void SetState(IState state, bool sync = false);

	void Update();

	// The owner is destroyed: the current state is left.
	void OnDestroy();

	void OnDrawGizmos();
}
