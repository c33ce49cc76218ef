// Stand-in for the device services: the feedback mail, the terms-of-service dialog and the native quit.
using System;

namespace BMCommon
{
	public static class Share
	{
		public static void SendFeedback()
		{
			Console.WriteLine("[mail] open a feedback mail to the developer");
		}
	}
}

namespace PriveLio
{
	public static class NativeInterface
	{
		public static void ApplicationQuit()
		{
			Console.WriteLine("[native] quit the application");
			UnityEngine.Application.Quit();
		}
	}
}

public static class BMTerms
{
	static bool agreed;

	public static bool IsTermsAgree()
	{
		return agreed;
	}

	/// <summary>The dialog is only printed; the player counts as agreeing.</summary>
	public static void ShowTerms()
	{
		Console.WriteLine("[terms] show the terms of service; the player agrees");
		agreed = true;
	}
}
