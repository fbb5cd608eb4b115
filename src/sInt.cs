using System;

/// <summary>
/// A saved int kept xor-masked with a key of its own; n is the value. In the JSON save data it is
/// {"n": value}.
/// </summary>
public class sInt
{
	private int key;
	private int masked;

	public sInt(int n)
	{
		key = Random.Shared.Next();
		masked = n ^ key;
	}

	public int n
	{
		get { return masked ^ key; }
	}
}
