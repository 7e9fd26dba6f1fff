// Stand-in for the device and the inspector: the typed console of DESIGN.md "Console" (wait, tap, key, swipe, touch, tilt, screen, show, call, set, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineConsole
	{
		private const string Help = "commands: wait S | tap NAME [N] | key KEYCODE | swipe left|right|up|down | touch | tilt X | screen | show NAME | call COMPONENT.METHOD | set COMPONENT.FIELD VALUE | quit";
		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "" || line.StartsWith("#"))
				{
					continue;
				}
				if (line == "quit")
				{
					break;
				}
				string answer = Execute(line);
				if (answer != "")
				{
					output.WriteLine(answer);
					output.Flush();
				}
			}
			// The player closes the game (quit, or the end of the input): the behaviours get OnApplicationQuit.
			Application.Quit();
		}

		public static string Execute(string line)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return Help;
			}
			try
			{
				if (words[0] == "set" && words.Length >= 3)
				{
					return Set(words[1], string.Join(" ", words, 2, words.Length - 2));
				}
				switch (words[0] + "/" + words.Length)
				{
					case "wait/2":
						EngineLoop.RunFor(ParseFloat(words[1]));
						return "";
					case "tap/2":
						return Tap(words[1], 1);
					case "tap/3":
						return Tap(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
					case "key/2":
						InputDevice.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						return "";
					case "swipe/2":
						return Swipe(words[1]);
					case "touch/1":
						InputDevice.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
						return "";
					case "tilt/2":
						InputDevice.SetTilt(ParseFloat(words[1]));
						return "";
					case "screen/1":
						return DescribeScreen();
					case "show/2":
						return Show(words[1]);
					case "call/2":
						return Call(words[1]);
					case "quit/1":
						return "";
				}
			}
			catch (Exception e)
			{
				Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				if (cause != e)
				{
					Debug.LogException(cause);
				}
				return "error: " + cause.GetType().Name + ": " + cause.Message;
			}
			return Help;
		}

		private static float ParseFloat(string text)
		{
			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static string Tap(string name, int index)
		{
			Button button = SceneObjects().Where(go => go.name == name && go.activeInHierarchy && !Canvas.IsHidden(go))
				.SelectMany(go => go.GetComponents<Button>()).Where(b => b.IsInteractable()).Skip(index - 1).FirstOrDefault();
			if (button == null)
			{
				return "no active interactable button " + name + (index > 1 ? " #" + index : "");
			}
			button.Press();
			return "tapped " + name;
		}

		private static string Swipe(string direction)
		{
			Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 half;
			switch (direction)
			{
				case "left": half = new Vector2(-Screen.width / 4f, 0f); break;
				case "right": half = new Vector2(Screen.width / 4f, 0f); break;
				case "up": half = new Vector2(0f, Screen.height / 4f); break;
				case "down": half = new Vector2(0f, -Screen.height / 4f); break;
				default: return Help;
			}
			InputDevice.Swipe(centre - half, centre + half);
			return "";
		}

		// Every scene object (not prefab templates) in hierarchy order: roots in creation order, children depth first.
		private static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(go => go.transform.parent == null && !IsTemplate(go)))
			{
				foreach (GameObject go in Walk(root.transform))
				{
					yield return go;
				}
			}
		}

		private static IEnumerable<GameObject> Walk(Transform node)
		{
			yield return node.gameObject;
			for (int i = 0; i < node.childCount; i++)
			{
				foreach (GameObject go in Walk(node.GetChild(i)))
				{
					yield return go;
				}
			}
		}

		// A prefab template sits under an inactive root; scene objects under an inactive root are rare enough to rank second.
		private static bool IsTemplate(GameObject go)
		{
			return !go.transform.root.gameObject.activeSelf;
		}

		private static string DescribeScreen()
		{
			StringBuilder text = new StringBuilder();
			foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy && !Canvas.IsHidden(g)))
			{
				foreach (Component component in go.GetComponents<Component>())
				{
					Behaviour behaviour = component as Behaviour;
					if (behaviour == null || !behaviour.enabled || (component is Graphic && ((Graphic)component).color.a <= 0f))
					{
						continue;
					}
					if (component is Text)
					{
						text.AppendLine("text " + go.name + ": " + ((Text)component).text.Replace("\n", " / "));
					}
					else if (component is Button)
					{
						text.AppendLine("button " + go.name + (((Button)component).interactable ? " (interactable)" : " (not interactable)"));
					}
					else if (component is Image && (((Image)component).fillAmount < 1f || ((Image)component).type == Image.Type.Filled))
					{
						text.AppendLine("image " + go.name + " fill " + ((Image)component).fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
					}
				}
			}
			foreach (string label in GUI.FrameLabels)
			{
				text.AppendLine("label: " + label);
			}
			return text.ToString().TrimEnd();
		}

		private static string Show(string name)
		{
			GameObject go = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.name == name).OrderBy(g => IsTemplate(g) ? 1 : 0).FirstOrDefault();
			if (go == null)
			{
				return "no object " + name;
			}
			Vector3 p = go.transform.position;
			return string.Format(CultureInfo.InvariantCulture, "{0}{1}: position ({2:0.00}, {3:0.00}, {4:0.00}), activeSelf {5}, activeInHierarchy {6}, tag {7}, layer {8}, components {9}",
				name, IsTemplate(go) ? " (prefab)" : "", p.x, p.y, p.z, go.activeSelf, go.activeInHierarchy, go.tag, go.layer,
				string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)));
		}

		// Live components or assets answering to a type name (or an asset's object name), scene objects first, active first.
		private static List<Object> FindTargets(string name, bool all_assets)
		{
			List<Component> components = Resources.FindObjectsOfTypeAll<Component>().Where(c => c.GetType().Name == name || c.GetType().FullName == name)
				.OrderBy(c => c.gameObject.activeInHierarchy ? 0 : IsTemplate(c.gameObject) ? 2 : 1).ToList();
			if (components.Count > 0)
			{
				return new List<Object> { components[0] };
			}
			ScriptableObject[] assets = Resources.FindObjectsOfTypeAll<ScriptableObject>();
			List<Object> named = assets.Where(a => a.name == name).Cast<Object>().ToList();
			if (named.Count == 0)
			{
				named = assets.Where(a => a.GetType().Name == name || a.GetType().FullName == name).Cast<Object>().ToList();
			}
			return all_assets ? named : named.Take(1).ToList();
		}

		private static string Call(string target)
		{
			int dot = target.LastIndexOf('.');
			if (dot <= 0)
			{
				return Help;
			}
			string type_name = target.Substring(0, dot);
			string method_name = target.Substring(dot + 1);
			Object obj = FindTargets(type_name, false).FirstOrDefault();
			if (obj == null)
			{
				return "no component or asset " + type_name;
			}
			MethodInfo method = Hierarchy(obj.GetType()).SelectMany(t => t.GetMethods(InstanceMembers))
				.FirstOrDefault(m => m.Name == method_name && m.GetParameters().Length == 0 && m.IsDefined(typeof(BitStrap.ButtonAttribute), true));
			if (method == null)
			{
				return "no [Button] method " + method_name + " on " + type_name;
			}
			method.Invoke(obj, null);
			return "called " + target;
		}

		private static string Set(string target, string value)
		{
			int dot = target.LastIndexOf('.');
			if (dot <= 0)
			{
				return Help;
			}
			string type_name = target.Substring(0, dot);
			string member_name = target.Substring(dot + 1);
			List<Object> objects = FindTargets(type_name, true);
			if (objects.Count == 0)
			{
				return "no component or asset " + type_name;
			}
			object parsed = null;
			foreach (Object obj in objects)
			{
				FieldInfo field = Hierarchy(obj.GetType()).SelectMany(t => t.GetFields(InstanceMembers))
					.FirstOrDefault(f => f.Name == member_name && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
				PropertyInfo property = field != null ? null : obj.GetType().GetProperty(member_name, BindingFlags.Instance | BindingFlags.Public);
				if (field == null && (property == null || !property.CanWrite))
				{
					return "no field " + member_name + " on " + type_name;
				}
				parsed = Parse(value, field != null ? field.FieldType : property.PropertyType);
				if (field != null)
				{
					field.SetValue(obj, parsed);
				}
				else
				{
					property.SetValue(obj, parsed);
				}
			}
			return target + " = " + parsed + (objects.Count > 1 ? " (" + objects.Count + " assets: " + string.Join(", ", objects.Select(o => o.name)) + ")" : "");
		}

		private static object Parse(string value, System.Type type)
		{
			if (type == typeof(string))
			{
				return value;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, value, true);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				// An object reference, picked by name as in the inspector's object picker.
				return value == "null" ? null : Resources.FindObjectsOfTypeAll(type).First(o => o.name == value);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		private static IEnumerable<System.Type> Hierarchy(System.Type type)
		{
			for (; type != null; type = type.BaseType)
			{
				yield return type;
			}
		}
	}
}
