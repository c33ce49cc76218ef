// Stand-in for UnityEngine's Debug: log lines on standard output, prefixed "[log] ", "[warning] ", "[error] " or "[exception] ".
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("log", message); }
		public static void LogWarning(object message) { Write("warning", message); }
		public static void LogError(object message) { Write("error", message); }
		public static void LogException(Exception exception) { Write("exception", exception); }

		static void Write(string kind, object message)
		{
			Console.Out.WriteLine("[" + kind + "] " + (message ?? "Null"));
		}
	}
}
