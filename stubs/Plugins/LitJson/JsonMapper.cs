// Replacement for LitJson: JsonMapper.ToJson, handing the writing to Newtonsoft.Json.
namespace LitJson
{
	public static class JsonMapper
	{
		// Writes the object's public fields and properties as JSON text on one line.
		public static string ToJson(object obj)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
		}
	}
}
