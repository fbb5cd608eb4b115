/// <summary>
/// The state machine of a UI (screen) manager, whose states are of type T.
/// </summary>
public class UIStateContext<T> : StateContext<T> where T : class, IState
{
}
