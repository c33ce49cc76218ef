/*
 * Interface for passing GDPR consent to an InMobi client as string key-value pairs.
 */
#region

using System.Collections.Generic;

#endregion

namespace GoogleMobileAds.Common.Mediation.InMobi
{
    public interface IInMobiClient
    {
        void UpdateGDPRConsent(Dictionary<string, string> consentObject);
    }
}
