// Stand-in for the analytics services (event and stage logging): each event is only printed.
using System;

public static class DWATTHelper
{
	public static void logEvent(string eventName, string parameter)
	{
		Console.WriteLine("[analytics] " + eventName + " = " + parameter);
	}

	public static void logEvent(string category, string screen, string source, int amount)
	{
		Console.WriteLine("[analytics] " + category + " / " + screen + " / " + source + " : " + amount);
	}

	public static void startStageEvent(string stageName)
	{
		Console.WriteLine("[analytics] stage start " + stageName);
	}

	public static void endStageEvent(bool cleared, int stars = 0)
	{
		Console.WriteLine("[analytics] stage end " + (cleared ? "cleared, " + stars + " stars" : "not cleared"));
	}
}

public static class DWATTLight
{
	public static void logEvent(string name, string value, string direction)
	{
		Console.WriteLine("[analytics] " + name + " = " + value + " (" + direction + ")");
	}
}
