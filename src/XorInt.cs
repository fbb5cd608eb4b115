using System;
using Newtonsoft.Json;

/// <summary>
/// An int kept xor-masked with a key of its own, so the plain value is never held in memory.
/// It converts to and from int both ways and is read and written in JSON as a plain number.
/// </summary>
[JsonConverter(typeof(XorInt.Converter))]
public struct XorInt
{
	private int key;
	private int masked;

	public XorInt(int value)
	{
		key = Random.Shared.Next();
		masked = value ^ key;
	}

	public static implicit operator int(XorInt x)
	{
		return x.masked ^ x.key;
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public override string ToString()
	{
		return ((int)this).ToString();
	}

	public string ToString(string format)
	{
		return ((int)this).ToString(format);
	}

	private class Converter : JsonConverter<XorInt>
	{
		public override XorInt ReadJson(JsonReader reader, Type objectType, XorInt existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return default(XorInt);
			}
			return new XorInt(Convert.ToInt32(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public override void WriteJson(JsonWriter writer, XorInt value, JsonSerializer serializer)
		{
			writer.WriteValue((int)value);
		}
	}
}
