// Stand-in for the local notification service: an alarm is printed instead of being handed to the device.
using System;

namespace PriveLio
{
	public static class Alarm
	{
		public static void Register(string id, string title, string message, DateTime fireDate, bool repeat)
		{
			Console.WriteLine("[alarm] " + id + " at " + fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + title + " - " + message);
		}

		public static void Unregister(string id)
		{
			Console.WriteLine("[alarm] " + id + " cancelled");
		}
	}
}
