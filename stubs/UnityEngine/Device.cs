// Stand-in for Unity's Handheld and AndroidJavaClass/AndroidJavaObject (only java/util/Locale, answered from this machine's language).
using System;

namespace UnityEngine
{
	public static class Handheld
	{
		public static bool IndicatorShown { get; internal set; }

		/// <summary>
		/// Drops the style, unlike Unity, which uses it for the next StartActivityIndicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
		}

		public static void StartActivityIndicator()
		{
			IndicatorShown = true;
		}

		public static void StopActivityIndicator()
		{
			IndicatorShown = false;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_className;
		internal readonly string m_language;

		internal AndroidJavaObject(string className, string language)
		{
			m_className = className;
			m_language = language;
		}

		/// <summary>Locale.getDisplayLanguage(locale): this locale's language, named in the given locale's language (English here).</summary>
		public T Call<T>(string methodName, params object[] args)
		{
			if (m_className == "java/util/Locale" && methodName == "getDisplayLanguage")
			{
				return (T)(object)Locale.DisplayLanguage(m_language);
			}
			// Any other class or method throws here; Unity would call it through Java.
			throw new NotSupportedException(m_className + "." + methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (m_className == "java/util/Locale" && methodName == "getDefault")
			{
				return (T)(object)new AndroidJavaObject(m_className, Locale.Code());
			}
			throw new NotSupportedException(m_className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (m_className == "java/util/Locale" && fieldName == "US")
			{
				return (T)(object)new AndroidJavaObject(m_className, "en");
			}
			throw new NotSupportedException(m_className + "." + fieldName);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, (string)null)
		{
		}
	}
}
