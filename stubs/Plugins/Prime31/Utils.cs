// Stand-in for Prime31's Utils: logObject prints an object (lists item by item) through Debug.Log.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			if (obj is IEnumerable list && !(obj is string))
			{
				StringBuilder sb = new StringBuilder("[");
				foreach (object o in list)
				{
					sb.Append(sb.Length > 1 ? ", " : string.Empty).Append(o);
				}
				Debug.Log(sb.Append("]").ToString());
				return;
			}
			Debug.Log(obj == null ? "null" : obj.ToString());
		}
	}
}
