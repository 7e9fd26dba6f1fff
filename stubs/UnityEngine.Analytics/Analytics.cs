// Stand-in for UnityEngine.Analytics: custom events and transactions are written to the log with their data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string custom_event_name)
		{
			return CustomEvent(custom_event_name, null);
		}

		public static AnalyticsResult CustomEvent(string custom_event_name, IDictionary<string, object> event_data)
		{
			string data = event_data == null ? "" : " {" + string.Join(", ", event_data.Select(pair => pair.Key + ": " + pair.Value)) + "}";
			Debug.Log("Analytics event " + custom_event_name + data);
			// Always Ok here; Unity can also return results such as NotInitialized or
			// TooManyItems.
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string product_id, decimal amount, string currency)
		{
			Debug.Log("Analytics transaction " + product_id + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}
