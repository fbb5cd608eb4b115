/// <summary>
/// The plain state machine: one current state, left and entered by SetState. Update starts a newly
/// entered state once and then moves on to the state its Update returns. The sync flag is not sent
/// anywhere here; a context that syncs overrides SetState.
/// </summary>
public class StateContext<T> : IStateContext
{
	private IState currentState;
	private bool started;
	private IState exitingState;

	public IState CurrentState
	{
		get { return currentState; }
	}

	public virtual void SetState(IState state, bool sync = false)
	{
		IState prevState = currentState;
		if (prevState != null && prevState != exitingState)
		{
			exitingState = prevState;
			prevState.OnExit(state);
			exitingState = null;
			// OnExit may itself set another state (a monster dies as its last action ends); that one then stays current.
			if (currentState != prevState)
			{
				return;
			}
		}
		currentState = state;
		started = false;
		// OnEnter may itself set another state; that one then stays current.
		if (state != null)
		{
			state.OnEnter(prevState);
		}
	}

	public virtual void Update()
	{
		IState state = currentState;
		if (state == null)
		{
			return;
		}
		if (!started)
		{
			started = true;
			state.Start();
			if (currentState != state)
			{
				return;
			}
		}
		IState nextState = state.Update();
		// A state set during the update (e.g. from a callback) wins over the returned one.
		if (currentState == state && nextState != state)
		{
			SetState(nextState);
		}
	}

	public virtual void OnDestroy()
	{
		IState state = currentState;
		currentState = null;
		if (state != null)
		{
			state.OnExit(null);
		}
	}

	public virtual void OnDrawGizmos()
	{
		if (currentState != null)
		{
			currentState.OnDrawGizmos();
		}
	}
}
