using UnityEngine;

/// <summary>
/// How one stage object stands to another (same team or not), and the colour each relation is
/// drawn in (sensor areas). Infos is indexed by Type.
/// </summary>
public class Relationship
{
	public enum Type
	{
		Friend	= 0,
		Enemy	= 1,
	}

	public class Info
	{
		public Type type;
		public Color color;

		public Info( Type type, Color color )
		{
			this.type = type;
			this.color = color;
		}
	}

	public static readonly Info[] Infos =
	{
		new Info( Type.Friend, Color.green ),
		new Info( Type.Enemy, Color.red ),
	};
}
