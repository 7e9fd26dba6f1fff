// Stand-in for UnityEngine's JsonUtility: ToJson, FromJson and FromJsonOverwrite over the serialized fields (public and [SerializeField]), with arrays, Lists, nested classes and enums as numbers.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					WriteObject(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void WriteObject(Utf8JsonWriter writer, object obj)
		{
			writer.WriteStartObject();
			foreach (FieldInfo field in Serialization.Fields(obj.GetType()))
			{
				writer.WritePropertyName(field.Name);
				WriteValue(writer, field.GetValue(obj), field.FieldType);
			}
			writer.WriteEndObject();
		}

		private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
		{
			Type element = Serialization.ElementType(type);
			if (type == typeof(string))
			{
				writer.WriteStringValue((string)value ?? "");
			}
			else if (type == typeof(bool))
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (type.IsEnum)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else if (value is float || value is double)
			{
				double number = Convert.ToDouble(value);
				writer.WriteRawValue(double.IsFinite(number) ? (value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture)) : "0");
			}
			else if (type.IsPrimitive || type == typeof(decimal))
			{
				writer.WriteNumberValue(Convert.ToDecimal(value));
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", Object.IsNull(value as Object) ? 0 : ((Object)value).GetInstanceID());
				writer.WriteEndObject();
			}
			else if (element != null)
			{
				writer.WriteStartArray();
				if (value != null)
				{
					foreach (object item in (IEnumerable)value)
					{
						WriteValue(writer, item, element);
					}
				}
				writer.WriteEndArray();
			}
			else
			{
				WriteObject(writer, value ?? Serialization.New(type));
			}
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			object obj = Serialization.New(type);
			Fill(Parse(json), obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (!string.IsNullOrWhiteSpace(json))
			{
				Fill(Parse(json), objectToOverwrite);
			}
		}

		private static JsonElement Parse(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					if (document.RootElement.ValueKind != JsonValueKind.Object)
					{
						throw new ArgumentException("JSON must represent an object type.");
					}
					return document.RootElement.Clone();
				}
			}
			catch (JsonException exception)
			{
				throw new ArgumentException("JSON parse error: " + exception.Message);
			}
		}

		private static void Fill(JsonElement json, object target)
		{
			foreach (FieldInfo field in Serialization.Fields(target.GetType()))
			{
				JsonElement property;
				if (json.TryGetProperty(field.Name, out property))
				{
					field.SetValue(target, Read(property, field.FieldType, field.GetValue(target)));
				}
			}
		}

		// A value of the wrong kind leaves the field as it was.
		private static object Read(JsonElement json, Type type, object existing)
		{
			JsonValueKind kind = json.ValueKind;
			Type element = Serialization.ElementType(type);
			if (type == typeof(string))
			{
				return kind == JsonValueKind.String ? json.GetString() : existing;
			}
			if (type == typeof(bool))
			{
				return kind == JsonValueKind.True || kind == JsonValueKind.False ? json.GetBoolean() : kind == JsonValueKind.Number ? json.GetDouble() != 0 : existing;
			}
			if (type.IsEnum)
			{
				if (kind == JsonValueKind.Number)
				{
					return Enum.ToObject(type, json.GetInt64());
				}
				object parsed;
				return kind == JsonValueKind.String && Enum.TryParse(type, json.GetString(), true, out parsed) ? parsed : existing;
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (kind != JsonValueKind.Number)
				{
					return existing;
				}
				long whole;
				return Convert.ChangeType(json.TryGetInt64(out whole) ? (object)whole : json.GetDouble(), type, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return existing;
			}
			if (element != null)
			{
				if (kind != JsonValueKind.Array)
				{
					return existing;
				}
				IList items = type.IsArray ? (IList)Array.CreateInstance(element, json.GetArrayLength()) : (IList)Activator.CreateInstance(type);
				int index = 0;
				foreach (JsonElement item in json.EnumerateArray())
				{
					object value = Read(item, element, element.IsValueType ? Activator.CreateInstance(element) : null);
					if (type.IsArray)
					{
						items[index++] = value;
					}
					else
					{
						items.Add(value);
					}
				}
				return items;
			}
			if (kind != JsonValueKind.Object || !Serialization.IsSerializable(type))
			{
				return existing;
			}
			object target = existing ?? Serialization.New(type);
			Fill(json, target);
			return target;
		}
	}
}
