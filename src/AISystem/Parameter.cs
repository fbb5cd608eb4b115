namespace AISystem
{
	/// <summary>
	/// A named value of an AI that the monster classes set and read (GetParameter) and the AI's
	/// rules test and change.
	/// </summary>
	[System.Serializable]
	public abstract class Parameter
	{
		public string name;

		/// <summary>The value as a number, for the rules' comparisons (true is 1, a set object is 1).</summary>
		public abstract float NumericValue { get; set; }

		public abstract Parameter Clone();
	}
}
