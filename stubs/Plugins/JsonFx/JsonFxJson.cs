// Stands in for JsonFx 1.x (JsonFx.Json): static read and write.
namespace JsonFx.Json
{
	public class JsonReader
	{
		public static object Deserialize(string value) { return JsonFxShapes.Deserialize(value); }

		public static T Deserialize<T>(string value) { return JsonFxShapes.Deserialize<T>(value); }
	}

	public class JsonWriter
	{
		public static string Serialize(object value) { return JsonFxShapes.Serialize(value); }
	}
}
