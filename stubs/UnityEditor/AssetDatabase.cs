// Stand-in for UnityEditor's AssetDatabase.CreateAsset and PrefabUtility.CreatePrefab: each writes the object as a text file at the path given, relative to the current folder (in Unity, the project folder).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	public static class AssetDatabase
	{
		/// <summary>
		/// Unity writes its own serialized format and imports the asset into the project; this only
		/// writes the file.
		/// </summary>
		public static void CreateAsset(Object asset, string path)
		{
			File.WriteAllText(path, AssetText.Write(asset, new StringBuilder(), "").ToString());
		}
	}

	public static class PrefabUtility
	{
		/// <summary>
		/// Unity's CreatePrefab returns the new prefab; this one returns nothing.
		/// </summary>
		public static void CreatePrefab(string path, GameObject go)
		{
			File.WriteAllText(path, AssetText.Write(go, new StringBuilder(), "").ToString());
		}
	}

	// An object as text: its type and name, its serialized fields, and for a GameObject its components and children.
	internal static class AssetText
	{
		internal static StringBuilder Write(Object obj, StringBuilder text, string indent)
		{
			text.Append(indent).Append(obj.GetType().Name).Append(": ").AppendLine(obj.name);
			GameObject go = obj as GameObject;
			if (go != null)
			{
				text.Append(indent).AppendFormat("  active: {0}, tag: {1}, layer: {2}, position: {3}, rotation: {4}, scale: {5}", go.activeSelf, go.tag, go.layer,
					go.transform.localPosition, go.transform.localRotation, go.transform.localScale).AppendLine();
				foreach (Component component in go.GetComponents<Component>())
				{
					Write(component, text, indent + "  ");
				}
				foreach (Transform child in go.transform)
				{
					Write(child.gameObject, text, indent + "  ");
				}
				return text;
			}
			foreach (FieldInfo field in Serialization.Fields(obj.GetType()))
			{
				text.Append(indent).Append("  ").Append(field.Name.Replace(">k__BackingField", "").TrimStart('<')).Append(": ").AppendLine(Format(field.GetValue(obj)));
			}
			return text;
		}

		private static string Format(object value)
		{
			if (value is Object || value == null)
			{
				return (Object)value == null ? "null" : ((Object)value).name;
			}
			if (value is IConvertible)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (value is IEnumerable)
			{
				return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
			}
			Type to_string_owner = value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType;
			if (to_string_owner != typeof(ValueType) && to_string_owner != typeof(object))
			{
				return value.ToString();
			}
			return "{" + string.Join(", ", Serialization.Fields(value.GetType()).Select(field => field.Name + ": " + Format(field.GetValue(value)))) + "}";
		}
	}
}
