/// <summary>
/// Integer codes for banner, interstitial and video ad modes, each a distinct bit.
/// </summary>
public static class AdManagerMode
{
    public const int Banner = 1;
    public const int Interstitial = 16;
    public const int Video = 256;
}
