using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// JSON への変換と JSON からの復元 (save data, data assets, native replies).
/// </summary>
public static class JSONSerializer
{
	// Only what can be read back is written: get-only properties (values worked out from other
	// state, e.g. CommonSaveData.ShowParam.HintIfQuestHas) are left out.
	class WritableOnly : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			if (!property.Writable)
			{
				property.ShouldSerialize = o => false;
			}
			return property;
		}
	}

	static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new WritableOnly() };

	public static string Serialize<T>(T data)
	{
		return JsonConvert.SerializeObject(data, s_Settings);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json);
	}
}
