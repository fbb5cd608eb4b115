using System;

/// <summary>
/// A float kept xor-masked (its bits) with a key of its own. It converts to and from float both
/// ways.
/// </summary>
public struct XorFloat
{
	private int key;
	private int masked;

	public static implicit operator float(XorFloat x)
	{
		return BitConverter.Int32BitsToSingle(x.masked ^ x.key);
	}

	public static implicit operator XorFloat(float value)
	{
		XorFloat x;
		x.key = Random.Shared.Next();
		x.masked = BitConverter.SingleToInt32Bits(value) ^ x.key;
		return x;
	}

	public override string ToString()
	{
		return ((float)this).ToString();
	}
}
