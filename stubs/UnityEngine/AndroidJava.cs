// Stand-in for Unity's engine: AndroidJavaObject and AndroidJavaClass, calls into Java; every call answers a blank value,
// but the activity's Twitter sign-in, which signs nobody in: it sends its failed-login message to the TwitterHandler object.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className ?? "";
		}

		public void Call(string methodName, params object[] args)
		{
			// What the activity's plugin sends back through UnitySendMessage when the Twitter login fails.
			GameObject handler = methodName == "TwitterLogin" ? GameObject.Find("TwitterHandler") : null;
			if (handler != null)
				handler.SendMessage("FailedLogin", "not logged in", SendMessageOptions.DontRequireReceiver);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Blank<ReturnType>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Blank<ReturnType>(); }
		public FieldType Get<FieldType>(string fieldName) { return Blank<FieldType>(); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Blank<FieldType>(); }

		// A stand-in object for Java objects, "" for strings, empty arrays, zero or false for values.
		static T Blank<T>()
		{
			Type type = typeof(T);
			if (type == typeof(string)) return (T)(object)"";
			if (type.IsArray) return (T)(object)Array.CreateInstance(type.GetElementType(), 0);
			if (typeof(AndroidJavaObject).IsAssignableFrom(type))
				return (T)(object)(type == typeof(AndroidJavaClass) ? new AndroidJavaClass("java.lang.Object") : new AndroidJavaObject("java.lang.Object"));
			return default(T);
		}

		public override string ToString() { return className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
