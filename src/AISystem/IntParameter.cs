namespace AISystem
{
	[System.Serializable]
	public class IntParameter : Parameter
	{
		public int value;

		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override float NumericValue
		{
			get { return value; }
			// The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
			set { this.value = (int)value; }
		}

		public override Parameter Clone()
		{
			return new IntParameter { name = name, value = value };
		}
	}
}
