// Stand-in for the Chartboost SDK's CBImpressionError (Chartboost is a package not part of this project): why an ad
// could not be loaded. The blank ad service here never fails to load, so no error is ever reported.
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        Internal = 0,
        InternetUnavailable = 1,
        NoAdFound = 6
    }
}
