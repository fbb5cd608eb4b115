/// <summary>
/// One state of a state machine (IStateContext).
/// </summary>
public interface IState
{
	// The state's id (the owner's StateID numbering).
	int GetID();

	// Called when the context enters the state.
	void OnEnter(IState prevState);

	// Called once, on the context's first update in the state.
	void Start();

	// Called on every update; returns the next state, or this state to stay.
	IState Update();

	// Called when the context leaves the state.
	void OnExit(IState nextState);

	void OnDrawGizmos();
}
