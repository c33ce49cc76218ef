// Stand-in for the push message service: a message names the shop item it grants; using it only marks it used.
using System;

namespace PriveLio
{
	public static class ControlCenter
	{
		public class Msg
		{
			/// <summary>Shop item id the message grants.</summary>
			public string item;
			public bool used;
		}

		public static void UseMessage(Msg msg)
		{
			msg.used = true;
			Console.WriteLine("[push] message '" + msg.item + "' used");
		}
	}
}
