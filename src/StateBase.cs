/// <summary>
/// A state of an owner of type T. Each step does nothing until a state overrides it; Update stays
/// in the state.
/// </summary>
public abstract class StateBase<T> : IState
{
	public T owner;

	protected StateBase(T owner)
	{
		this.owner = owner;
	}

	public virtual int GetID()
	{
		return -1;
	}

	public virtual void OnEnter(IState prevState)
	{
	}

	public virtual void Start()
	{
	}

	public virtual IState Update()
	{
		return this;
	}

	public virtual void OnExit(IState nextState)
	{
	}

	public virtual void OnDrawGizmos()
	{
	}
}
