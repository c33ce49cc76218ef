// Stand-in for the push message service: a message names the shop item it grants; using it is only printed.
using System;

namespace PriveLio
{
	public static class ControlCenter
	{
		public class Msg
		{
			/// <summary>Shop item id the message grants.</summary>
			public string item;
		}

		public static void UseMessage(Msg msg)
		{
			Console.WriteLine("[push] message '" + msg.item + "' used");
		}
	}
}
