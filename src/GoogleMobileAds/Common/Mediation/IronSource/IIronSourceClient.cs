/*
 * Interface through which an IronSource client receives a single yes-or-no consent flag.
 */
#region


#endregion

namespace GoogleMobileAds.Common.Mediation.IronSource
{
    public interface IIronSourceClient
    {
        void SetConsent(bool consent);
    }
}
