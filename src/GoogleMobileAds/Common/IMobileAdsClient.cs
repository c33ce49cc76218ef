/*
 * Contract for a mobile ads client: start it with an app ID, then control app volume, muting and
 * whether iOS pauses the app in the background.
 */
#region


#endregion

namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }
}
