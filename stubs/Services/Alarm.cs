// Stand-in for the local notification service: registered alarms are kept in Alarm.Registered (and printed)
// instead of being handed to the device.
using System;
using System.Collections.Generic;

namespace PriveLio
{
	public static class Alarm
	{
		public class Entry
		{
			public string id;
			public string title;
			public string message;
			public DateTime fireDate;
			public bool repeat;
		}

		/// <summary>Alarms waiting to fire, at most one per id.</summary>
		public static readonly List<Entry> Registered = new List<Entry>();

		public static void Register(string id, string title, string message, DateTime fireDate, bool repeat)
		{
			Registered.RemoveAll(e => e.id == id);
			Registered.Add(new Entry { id = id, title = title, message = message, fireDate = fireDate, repeat = repeat });
			Console.WriteLine("[alarm] " + id + " at " + fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + title + " - " + message);
		}

		public static void Unregister(string id)
		{
			Registered.RemoveAll(e => e.id == id);
			Console.WriteLine("[alarm] " + id + " cancelled");
		}
	}
}
