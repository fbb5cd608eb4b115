/// <summary>
/// 通信で動くキャラクターのコントローラ (coop: a copy of a character whose original runs on
/// another client). It thinks nothing itself: its states come as packets through the
/// character's PacketReceiver and its events through its CoopEventDispatcher.
/// </summary>
public class NetworkController : ControllerBase
{
	public override bool Thinking()
	{
		return false;
	}
}
