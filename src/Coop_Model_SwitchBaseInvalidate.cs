/// <summary>
/// 三色スイッチ (PuzzleSwitchBase) のステートパケットの共通部分. The attributes of the
/// alpha, beta and gamma packets name this Converter: it turns a symbol state into the packet of
/// that symbol and back, through the symbol packet's own converter.
/// </summary>
public class Coop_Model_SwitchBaseInvalidate : Coop_Model_StatePacket
{
	public class Converter : IStatePacketConverter
	{
		public Converter(){}

		public IState ToState(Coop_Model_StatePacket packet)
		{
			switch (packet.packet_type)
			{
			case PACKET_TYPE.SWITCHBASE_ALPHA:
				return new Coop_Model_PuzzleSwitchBaseAlpha.Converter().ToState(packet);
			case PACKET_TYPE.SWITCHBASE_BETA:
				return new Coop_Model_PuzzleSwitchBaseBeta.Converter().ToState(packet);
			case PACKET_TYPE.SWITCHBASE_GAMMA:
				return new Coop_Model_PuzzleSwitchBaseGamma.Converter().ToState(packet);
			}
			return null;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			if (state is PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha)
			{
				return new Coop_Model_PuzzleSwitchBaseAlpha.Converter().ToPacket(state);
			}
			if (state is PuzzleSwitchBase.PuzzleSwitchBaseStateBeta)
			{
				return new Coop_Model_PuzzleSwitchBaseBeta.Converter().ToPacket(state);
			}
			if (state is PuzzleSwitchBase.PuzzleSwitchBaseStateGamma)
			{
				return new Coop_Model_PuzzleSwitchBaseGamma.Converter().ToPacket(state);
			}
			return null;
		}
	}
}
