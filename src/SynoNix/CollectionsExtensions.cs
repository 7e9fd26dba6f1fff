using System.Collections.Generic;

namespace SynoNix
{
	/// <summary>
	/// Random picks from arrays and lists; an empty or null collection gives the default value.
	/// </summary>
	public static class CollectionsExtensions
	{
		public static T GetRandomItem<T>(this T[] items)
		{
			if (items == null || items.Length == 0)
			{
				return default(T);
			}
			return items[UnityEngine.Random.Range(0, items.Length)];
		}

		public static T GetRandomItem<T>(this List<T> items)
		{
			if (items == null || items.Count == 0)
			{
				return default(T);
			}
			return items[UnityEngine.Random.Range(0, items.Count)];
		}
	}
}
