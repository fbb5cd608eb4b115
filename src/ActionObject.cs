using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクションの一要素 (of an ActionObjectTable): the animation a step of an action plays and the
/// attack boxes it makes.
/// </summary>
[Serializable]
public class ActionObject
{
	public string animeName;
	public List<Hit> hits = new List<Hit>();

	/// <summary>
	/// 攻撃判定: type is the index of the attack's hit data, offset and size the box, parent the
	/// joint it follows, time its lifetime in seconds.
	/// </summary>
	[Serializable]
	public class Hit
	{
		public string type;
		public Vector3 offset;
		public Vector3 size;
		public string parent;
		public float time;
	}
}
