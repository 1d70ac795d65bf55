// Stand-in for Jboy (JSON reader/writer): hands the streaming calls on to Newtonsoft.Json and
// keeps the codec registry (Json.AddCodec/ReadObject/WriteObject) that the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jboy
{
	public class JsonWriter
	{
		readonly StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
		internal readonly JsonTextWriter json;

		public JsonWriter() { json = new JsonTextWriter(text); }

		public void WriteObjectStart() { json.WriteStartObject(); }
		public void WriteObjectEnd() { json.WriteEndObject(); }
		public void WriteArrayStart() { json.WriteStartArray(); }
		public void WriteArrayEnd() { json.WriteEndArray(); }
		public void WritePropertyName(string name) { json.WritePropertyName(name); }
		public void WriteNumber(double value) { json.WriteValue(value); }
		public void WriteString(string value) { json.WriteValue(value); }
		public void WriteBoolean(bool value) { json.WriteValue(value); }

		public override string ToString()
		{
			json.Flush();
			return text.ToString();
		}
	}

	// Reads token by token; properties are expected in the order the writer wrote them.
	public class JsonReader
	{
		internal readonly JsonTextReader json;
		bool peeked;

		public JsonReader(string text)
		{
			json = new JsonTextReader(new StringReader(text));
			json.FloatParseHandling = FloatParseHandling.Double;
			json.DateParseHandling = DateParseHandling.None;
		}

		JsonToken Peek()
		{
			if (!peeked)
			{
				if (!json.Read()) throw new JsonReaderException("Unexpected end of JSON");
				peeked = true;
			}
			return json.TokenType;
		}

		object Next(params JsonToken[] expected)
		{
			JsonToken token = Peek();
			if (Array.IndexOf(expected, token) < 0)
				throw new JsonReaderException("Expected " + string.Join(" or ", expected) + " but found " + token + " at " + json.Path);
			peeked = false;
			return json.Value;
		}

		public void ReadObjectStart() { Next(JsonToken.StartObject); }
		public void ReadObjectEnd() { Next(JsonToken.EndObject); }
		public void ReadArrayStart() { Next(JsonToken.StartArray); }
		public double ReadNumber() { return Convert.ToDouble(Next(JsonToken.Integer, JsonToken.Float), CultureInfo.InvariantCulture); }
		public string ReadString() { return (string)Next(JsonToken.String, JsonToken.Null); }
		public bool ReadBoolean() { return (bool)Next(JsonToken.Boolean); }

		public bool TryReadArrayEnd()
		{
			if (Peek() != JsonToken.EndArray) return false;
			peeked = false;
			return true;
		}

		public void ReadPropertyName(string expected)
		{
			if (!TryReadPropertyName(expected))
				throw new JsonReaderException("Expected property \"" + expected + "\" at " + json.Path);
		}

		public bool TryReadPropertyName(string expected)
		{
			if (Peek() != JsonToken.PropertyName || (string)json.Value != expected) return false;
			peeked = false;
			return true;
		}

		internal JToken ReadToken()
		{
			Peek();
			peeked = false;
			return JToken.ReadFrom(json);
		}
	}

	public static class Json
	{
		public delegate object Deserializer(JsonReader reader);
		public delegate void Serializer(JsonWriter writer, object value);

		static readonly Dictionary<Type, KeyValuePair<Deserializer, Serializer>> codecs = new Dictionary<Type, KeyValuePair<Deserializer, Serializer>>();

		public static void AddCodec<T>(Deserializer deserializer, Serializer serializer)
		{
			codecs[typeof(T)] = new KeyValuePair<Deserializer, Serializer>(deserializer, serializer);
		}

		// The codec of the value's own type, else of the type named.
		public static void WriteObject<T>(T obj, JsonWriter writer)
		{
			KeyValuePair<Deserializer, Serializer> codec;
			if ((obj != null && codecs.TryGetValue(obj.GetType(), out codec)) || codecs.TryGetValue(typeof(T), out codec))
				codec.Value(writer, obj);
			else
				throw new ArgumentException("Jboy: no codec for " + typeof(T));
		}

		public static T ReadObject<T>(JsonReader reader)
		{
			KeyValuePair<Deserializer, Serializer> codec;
			if (!codecs.TryGetValue(typeof(T), out codec)) throw new ArgumentException("Jboy: no codec for " + typeof(T));
			return (T)codec.Key(reader);
		}

		public static string Serialize(object obj)
		{
			JsonWriter writer = new JsonWriter();
			WriteObject(obj, writer);
			return writer.ToString();
		}

		public static T Deserialize<T>(string json)
		{
			return ReadObject<T>(new JsonReader(json));
		}
	}

	public class JsonTree
	{
		internal JToken token;

		public JsonObject AsObject { get { return new JsonObject { token = (JObject)token }; } }

		public static JsonTree ReadTree(JsonReader reader) { return new JsonTree { token = reader.ReadToken() }; }

		public void WriteTree(JsonWriter writer) { token.WriteTo(writer.json); }
	}

	public class JsonObject : JsonTree { }
}

namespace jboy
{
	// Compass.cs and CreditsDialog.cs import this namespace and use nothing from it.
	internal class Unused { }
}

namespace JBoy.Unity
{
	// LocalizedText.cs imports this namespace and uses nothing from it.
	internal class Unused { }
}
