using System;
using System.Collections.Generic;

/// <summary>
/// ステートを運ぶパケットの基底. The StatePacketAttribute of the packet class names the state it
/// carries and the converter: the sender turns a state into its packet (FromState), the receiver
/// turns the packet back into a state of its own copy of the object (ToState).
/// </summary>
public class Coop_Model_StatePacket : Coop_Model_Base
{
	private static readonly object s_Lock = new object();
	private static Dictionary<Type, StatePacketAttribute> s_ByState;	//!< ステートの型 → 登録

	/// <summary>
	/// 受信したパケットからステートを作る (this packet's registered converter).
	/// </summary>
	public IState ToState()
	{
		StatePacketAttribute attr = (StatePacketAttribute)Attribute.GetCustomAttribute(GetType(), typeof(StatePacketAttribute));
		if (attr == null)
		{
			return null;
		}
		return CreateConverter(attr).ToState(this);
	}

	/// <summary>
	/// 送るステートのパケット: null when no packet carries this state (it is not synced).
	/// </summary>
	internal static Coop_Model_StatePacket FromState(IState state)
	{
		if (state == null)
		{
			return null;
		}
		StatePacketAttribute attr;
		lock (s_Lock)
		{
			if (s_ByState == null)
			{
				s_ByState = new Dictionary<Type, StatePacketAttribute>();
				foreach (Type type in typeof(Coop_Model_StatePacket).Assembly.GetTypes())
				{
					StatePacketAttribute a = (StatePacketAttribute)Attribute.GetCustomAttribute(type, typeof(StatePacketAttribute));
					if (a != null && typeof(Coop_Model_StatePacket).IsAssignableFrom(type))
					{
						s_ByState[a.StateType] = a;
					}
				}
			}
			// Only the exact class: a derived state (e.g. a switch's own idle state) is not its base's packet.
			if (!s_ByState.TryGetValue(state.GetType(), out attr))
			{
				return null;
			}
		}
		return CreateConverter(attr).ToPacket(state);
	}

	private static IStatePacketConverter CreateConverter(StatePacketAttribute attr)
	{
		return (IStatePacketConverter)Activator.CreateInstance(attr.ConverterType);
	}
}
