// Stand-in for UnityEngine's serializer as Instantiate and JsonUtility use it: which fields are serialized, and the field-by-field clone that remaps references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		private static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();
		private static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

		internal static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Object).Assembly;
		}

		// Engine types keep every field (their state is native in Unity); game types keep public and [SerializeField] fields of serializable types.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type level = type; level != null && level != typeof(object); level = level.BaseType)
			{
				if (coreTypes.Contains(level))
				{
					continue;
				}
				bool engine = IsEngineType(level);
				foreach (FieldInfo field in level.GetFields(Declared))
				{
					if (engine ? !field.IsLiteral : (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && IsSerializable(field.FieldType))
					{
						list.Add(field);
					}
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		internal static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 ? type.GetElementType() : null;
			}
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		}

		internal static bool IsSerializable(Type type)
		{
			Type element = ElementType(type);
			if (element != null)
			{
				return ElementType(element) == null && IsSerializable(element);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsArray || type.IsPointer)
			{
				return false;
			}
			return IsEngineType(type) || (!type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System."));
		}

		internal static object New(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// A struct that holds no references is copied by value.
		private static bool IsPlain(Type type)
		{
			bool plain;
			if (plainCache.TryGetValue(type, out plain))
			{
				return plain;
			}
			plainCache[type] = true;
			plain = true;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type field_type = field.FieldType;
				if (!(field_type.IsPrimitive || field_type.IsEnum || field_type.IsPointer || (field_type.IsValueType && IsPlain(field_type))))
				{
					plain = false;
				}
			}
			plainCache[type] = plain;
			return plain;
		}

		internal sealed class CopyContext
		{
			internal readonly Dictionary<Object, Object> Map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			internal readonly Dictionary<object, object> Copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			internal static readonly object Skip = new object();

			internal Object Remap(Object obj)
			{
				Object copy;
				return Map.TryGetValue(obj, out copy) ? copy : obj;
			}
		}

		internal static void CopyFields(object source, object target, CopyContext context)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
			{
				object copy = CopyValue(field.GetValue(source), context);
				if (copy != CopyContext.Skip)
				{
					field.SetValue(target, copy);
				}
			}
		}

		internal static object CopyValue(object value, CopyContext context)
		{
			// A null field of a [Serializable] class type stays null in the copy in this stub,
			// while Unity's serializer, without [SerializeReference], fills such a field in the
			// clone with a new instance of the field's type.
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			Object obj = value as Object;
			if ((object)obj != null)
			{
				return context.Remap(obj);
			}
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || (type.IsValueType && IsPlain(type)))
			{
				return value;
			}
			Delegate action = value as Delegate;
			if (action != null)
			{
				// Listeners on an object of the copied hierarchy move to its copy, as Unity's persistent calls do.
				Delegate result = null;
				foreach (Delegate part in action.GetInvocationList())
				{
					Object target = part.Target as Object;
					Object mapped = (object)target == null ? null : context.Remap(target);
					result = Delegate.Combine(result, ReferenceEquals(mapped, target) ? part : Delegate.CreateDelegate(part.GetType(), mapped, part.Method));
				}
				return result;
			}
			// Two references to one non-Object value share a single copy here, through Copies;
			// Unity without [SerializeReference] serializes such classes inline, so each reference
			// gets its own copy in the clone.
			object existing;
			if (context.Copies.TryGetValue(value, out existing))
			{
				return existing;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return CopyContext.Skip;
				}
				Array new_array = Array.CreateInstance(type.GetElementType(), array.Length);
				context.Copies[value] = new_array;
				for (int i = 0; i < array.Length; i++)
				{
					object item = CopyValue(array.GetValue(i), context);
					new_array.SetValue(item == CopyContext.Skip ? array.GetValue(i) : item, i);
				}
				return new_array;
			}
			IList list = value as IList;
			IDictionary dictionary = value as IDictionary;
			if ((list != null || dictionary != null) && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object new_collection = Activator.CreateInstance(type);
				context.Copies[value] = new_collection;
				if (list != null)
				{
					foreach (object item in list)
					{
						object copy = CopyValue(item, context);
						((IList)new_collection).Add(copy == CopyContext.Skip ? item : copy);
					}
				}
				else
				{
					foreach (DictionaryEntry entry in dictionary)
					{
						object copy = CopyValue(entry.Value, context);
						((IDictionary)new_collection)[entry.Key] = copy == CopyContext.Skip ? entry.Value : copy;
					}
				}
				return new_collection;
			}
			if (!IsSerializable(type))
			{
				return CopyContext.Skip;
			}
			// The copy takes the value's runtime type and that type's fields, so a derived class
			// held in a base-typed field keeps its derived data here; Unity without
			// [SerializeReference] serializes by the field's declared type and drops the derived
			// part.
			object new_value = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : New(type);
			context.Copies[value] = new_value;
			CopyFields(value, new_value, context);
			return new_value;
		}
	}

	// Instantiate: the copy of an object, or of a whole hierarchy with its references into the hierarchy remapped.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool world_space, bool has_pose, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Serialization.CopyContext context = new Serialization.CopyContext();
			Component component = original as Component;
			GameObject source = component != null ? component.go : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)Serialization.New(original.GetType());
				context.Map[original] = copy;
				Serialization.CopyFields(original, copy, context);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Messages.Send(copy, "Awake");
					Messages.Send(copy, "OnEnable");
				}
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, context, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Serialization.CopyFields(pair.Key, pair.Value, context);
				Behaviour behaviour = pair.Key as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)pair.Value).enabledField = behaviour.enabledField;
				}
			}
			Transform source_transform = source.transform, root_transform = root.transform;
			if (Object.IsNull(parent))
			{
				root_transform.localPositionValue = has_pose ? position : source_transform.position;
				root_transform.localRotationValue = has_pose ? rotation : source_transform.rotation;
			}
			else
			{
				root_transform.AttachTo(parent);
				if (has_pose)
				{
					root_transform.position = position;
					root_transform.rotation = rotation;
				}
				else if (world_space)
				{
					root_transform.position = source_transform.position;
					root_transform.rotation = source_transform.rotation;
				}
			}
			root.name = source.name + "(Clone)";
			root.SetActive(source.activeSelf);
			return context.Remap(original);
		}

		private static GameObject CloneTree(GameObject source, Serialization.CopyContext context, List<KeyValuePair<Component, Component>> pairs)
		{
			Transform source_transform = source.transform;
			GameObject copy = new GameObject(source.name, source_transform is RectTransform, false);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			Transform transform = copy.transform;
			transform.localPositionValue = source_transform.localPositionValue;
			transform.localRotationValue = source_transform.localRotationValue;
			transform.localScaleValue = source_transform.localScaleValue;
			RectTransform rect = source_transform as RectTransform;
			if (rect != null)
			{
				((RectTransform)transform).sizeDelta = rect.sizeDelta;
			}
			context.Map[source] = copy;
			context.Map[source_transform] = transform;
			for (int i = 1; i < source.components.Count; i++)
			{
				Component original = source.components[i];
				Component component = (Component)Activator.CreateInstance(original.GetType(), true);
				copy.Attach(component);
				context.Map[original] = component;
				pairs.Add(new KeyValuePair<Component, Component>(original, component));
			}
			foreach (Transform child in source_transform.children)
			{
				GameObject child_copy = CloneTree(child.go, context, pairs);
				child_copy.activeSelfField = child.go.activeSelfField;
				child_copy.transform.AttachTo(transform);
			}
			return copy;
		}
	}
}
