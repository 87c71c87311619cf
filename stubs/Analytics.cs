// Stand-in for Unity Analytics: CustomEvent prints the event instead of sending it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string name, IDictionary<string, object> data)
		{
			System.Console.WriteLine("Analytics: " + name + " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}");
		}
	}
}
