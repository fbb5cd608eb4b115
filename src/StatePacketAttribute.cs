using System;

/// <summary>
/// ステートパケットの登録: names the state class a packet class carries and the converter between
/// them. CoopManager.SendStatePacket finds the packet of a state by it, and
/// Coop_Model_StatePacket.ToState the state of a packet.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class StatePacketAttribute : Attribute
{
	public Type StateType { get; private set; }
	public Type ConverterType { get; private set; }

	public StatePacketAttribute(Type stateType, Type converterType)
	{
		StateType = stateType;
		ConverterType = converterType;
	}
}
