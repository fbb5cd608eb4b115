namespace AISystem
{
	[System.Serializable]
	public class BoolParameter : Parameter
	{
		public bool value;

		public bool Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override float NumericValue
		{
			get { return value ? 1f : 0f; }
			// Any nonzero number, negative or fractional, reads as true; only exactly 0 is false.
			set { this.value = value != 0f; }
		}

		public override Parameter Clone()
		{
			return new BoolParameter { name = name, value = value };
		}
	}
}
