// Stands in for JsonFx 1.4 as bundled with the A* Pathfinding Project (Pathfinding.Serialization.JsonFx): static read and write.
namespace Pathfinding.Serialization.JsonFx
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
