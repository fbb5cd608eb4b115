using Newtonsoft.Json;

/// <summary>
/// JSON への変換と JSON からの復元 (save data, data assets, native replies).
/// </summary>
public static class JSONSerializer
{
	public static string Serialize<T>(T data)
	{
		return JsonConvert.SerializeObject(data);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json);
	}
}
