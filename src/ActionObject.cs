using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクションの一要素 (of an ActionObjectTable, played by CharacterStateAction): the animation a
/// step of an action plays, how long it lasts, the attack boxes it makes and the owner's methods
/// it calls on the way.
/// </summary>
[Serializable]
public class ActionObject
{
	public string animeName;
	/// <summary>The step repeats until the action moves on.</summary>
	public bool isLoop;
	/// <summary>Seconds the step lasts; 0 = its animation clip's length.</summary>
	public float length;
	public List<Hit> hits = new List<Hit>();
	public List<Event> events = new List<Event>();

	/// <summary>
	/// 攻撃判定: type is the index of the attack's hit data, offset and size the box, parent the
	/// joint it follows; it appears start seconds into the step and lasts time seconds.
	/// </summary>
	[Serializable]
	public class Hit
	{
		public string type;
		public Vector3 offset;
		public Vector3 size;
		public string parent;
		public float start;
		public float time;
	}

	/// <summary>At time seconds into the step, the owner's method function is called with args (as SendMessage does).</summary>
	[Serializable]
	public class Event
	{
		public float time;
		public string function;
		public List<Arg> args = new List<Arg>();
	}

	/// <summary>One argument of an event, of type "int", "float", "string", "bool" or "Vector3".</summary>
	[Serializable]
	public class Arg
	{
		public string type;
		public int i;
		public float f;
		public string s;
		public bool b;
		public Vector3 v;

		public object Value
		{
			get
			{
				switch (type)
				{
				case "int":		return i;
				case "float":	return f;
				case "bool":	return b;
				case "Vector3":	return v;
				default:		return s;
				}
			}
		}
	}
}
