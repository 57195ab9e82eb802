// Stand-in for Unity's engine: Debug logging, printed to the console and handed to Application's log callback.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message) { Write(message, "", LogType.Log); }
		public static void LogWarning(object message) { Write(message, "", LogType.Warning); }
		public static void LogError(object message) { Write(message, "", LogType.Error); }

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, string stackTrace, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
				Console.WriteLine(text);
			else
				Console.Error.WriteLine("[" + type + "] " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
			Application.LogCallback callback = Application.s_LogCallback;
			if (callback != null)
			{
				try
				{
					callback(text, stackTrace, type);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("[Exception] in the log callback: " + e);
				}
			}
		}
	}
}
