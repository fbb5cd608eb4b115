using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// An object the monster hands to its AI (e.g. the body a head rides on); rules only test whether
	/// it is set.
	/// </summary>
	[System.Serializable]
	public class GameObjectParameter : Parameter
	{
		public GameObject value;

		public GameObject Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override float NumericValue
		{
			get { return value != null ? 1f : 0f; }
			set { if (value == 0f) this.value = null; }
		}

		public override Parameter Clone()
		{
			return new GameObjectParameter { name = name, value = value };
		}
	}
}
