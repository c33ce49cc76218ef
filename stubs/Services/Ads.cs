// Stand-in for the ad service (rewarded videos, interstitials, banner): no ads are shown; a rewarded video is
// ready and plays to its end unless a test turns that off through VideoReady / VideoCompletes.
using System;

namespace PriveLio.Context
{
	public static class AdManager
	{
		/// <summary>Whether a rewarded video is ready; only a test changes it.</summary>
		public static bool VideoReady = true;
		/// <summary>Whether a shown video is watched to its end; only a test changes it.</summary>
		public static bool VideoCompletes = true;

		public static bool IsPossibleToShowVideo()
		{
			return VideoReady;
		}

		/// <summary>Calls back at once: true when the video was ready and watched to its end.</summary>
		public static void ShowVideo(string placement, Action<bool> onFinished)
		{
			bool success = VideoReady && VideoCompletes;
			Console.WriteLine("[ads] rewarded video '" + placement + "' " + (!VideoReady ? "not ready" : success ? "watched to the end" : "closed early"));
			if (onFinished != null) onFinished(success);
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
