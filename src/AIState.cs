/// <summary>
/// AI から見たキャラクターの状態: the character-state ids (Character.StateID) in which an AI is in
/// battle and looks around (AIControllerBase.UpdateSensorInside). MOVE is its free state, standing
/// or about to move, from which the AI moves on; ACTION is while it uses a skill. Hit, downed,
/// stunned or dead, it does not look around.
/// </summary>
public static class AIState
{
	public enum ID
	{
		MOVE = (int)Character.StateID.Idle,
		ACTION = (int)Character.StateID.Action,
	}
}
