// Stand-in for the ad service (rewarded videos, interstitials, banner): no ads are shown; a rewarded video is
// always ready and plays to its end.
using System;

namespace PriveLio.Context
{
	public static class AdManager
	{
		public static bool IsPossibleToShowVideo()
		{
			return true;
		}

		/// <summary>Calls back at once: the video was watched to its end.</summary>
		public static void ShowVideo(string placement, Action<bool> onFinished)
		{
			Console.WriteLine("[ads] rewarded video '" + placement + "' watched to the end");
			if (onFinished != null) onFinished(true);
		}

		public static void ShowVideo(string placement, Action<bool> onFinished, int option)
		{
			ShowVideo(placement, onFinished);
		}

		public static void SkipInterstitial(float seconds)
		{
			Console.WriteLine("[ads] no interstitial for " + seconds + " s");
		}

		public static void Run()
		{
			Console.WriteLine("[ads] ads started");
		}

		public static void Stop()
		{
			Console.WriteLine("[ads] ads stopped");
		}
	}
}

namespace PriveLio
{
	public static class AdManagerV3
	{
		/// <summary>Fixed banner height in screen pixels.</summary>
		public static int GetBannerHeightInPixel()
		{
			return 100;
		}
	}
}

public static class BannerAnchor
{
	static bool bannerActive;

	/// <summary>Whether the banner is shown at the bottom of the screen.</summary>
	public static bool BannerActive
	{
		get { return bannerActive; }
		set
		{
			if (bannerActive != value) Console.WriteLine("[ads] banner " + (value ? "shown" : "hidden"));
			bannerActive = value;
		}
	}
}
