// Stands in for the JsonFx 1.x reading/writing core: Newtonsoft.Json underneath, JsonFx's value shapes on top.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Untyped requests (object, Dictionary&lt;string, object&gt; or object[]) are parsed into a JToken
/// and rebuilt by Shape, while typed ones go through a Newtonsoft serializer whose
/// FxContractResolver picks the members and whose UntypedConverter reshapes members typed object.
/// Both paths keep dates as strings and read floats as double, and null or empty input gives null
/// or default(T).
/// </summary>
internal static class JsonFxShapes
{
	static readonly JsonSerializerSettings sSettings = new JsonSerializerSettings
	{
		ContractResolver = new FxContractResolver(),
		Converters = { new StringEnumConverter(), new UntypedConverter() },
		DateParseHandling = DateParseHandling.None,
		FloatParseHandling = FloatParseHandling.Double,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		MissingMemberHandling = MissingMemberHandling.Ignore,
		ReferenceLoopHandling = ReferenceLoopHandling.Error,
	};

	public static object Deserialize(string json)
	{
		if (string.IsNullOrEmpty(json))
			return null;
		using (JsonTextReader reader = Reader(json))
			return Shape(JToken.ReadFrom(reader));
	}

	public static T Deserialize<T>(string json)
	{
		if (string.IsNullOrEmpty(json))
			return default(T);
		if (typeof(T) == typeof(object) || typeof(T) == typeof(Dictionary<string, object>) || typeof(T) == typeof(object[]))
			return (T)Deserialize(json);
		using (JsonTextReader reader = Reader(json))
			return JsonSerializer.Create(sSettings).Deserialize<T>(reader);
	}

	public static string Serialize(object value)
	{
		return JsonConvert.SerializeObject(value, Formatting.None, sSettings);
	}

	static JsonTextReader Reader(string json)
	{
		JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json));
		reader.DateParseHandling = DateParseHandling.None;
		reader.FloatParseHandling = FloatParseHandling.Double;
		return reader;
	}

	// JsonFx's untyped shapes: objects -> Dictionary<string,object>, arrays -> object[], numbers -> int, long or double.
	public static object Shape(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)token).Properties())
					dict[p.Name] = Shape(p.Value);
				return dict;
			case JTokenType.Array:
				JArray arr = (JArray)token;
				object[] items = new object[arr.Count];
				for (int i = 0; i < items.Length; i++)
					items[i] = Shape(arr[i]);
				return items;
			case JTokenType.Integer:
				object v = ((JValue)token).Value;
				if (v is System.Numerics.BigInteger)
					return (double)(System.Numerics.BigInteger)v;
				long l = Convert.ToInt64(v);
				if (l >= int.MinValue && l <= int.MaxValue)
					return (int)l;
				return l;
			case JTokenType.Float:
				return Convert.ToDouble(((JValue)token).Value);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
		}
	}

	// Members typed object (or dictionary/list values typed object) get the untyped shapes too.
	class UntypedConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) { return objectType == typeof(object); }
		public override bool CanWrite { get { return false; } }
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return Shape(JToken.ReadFrom(reader));
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
	}

	// JsonFx writes public fields that are not readonly and public properties that can be both read and written.
	class FxContractResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> members = new List<MemberInfo>();
			foreach (FieldInfo f in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), true))
					members.Add(f);
			foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null)
					members.Add(p);
			return members;
		}
	}
}
