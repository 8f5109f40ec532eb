// Stand-in for the publisher SDK's entry point (TabTale PSDK): hands out the analytics and ads stand-ins.
namespace TabTale.Plugins.PSDK
{
    public class PSDKMgr
    {
        private static readonly PSDKMgr instance = new PSDKMgr();

        private readonly AnalyticsService analytics = new AnalyticsService();
        private readonly AdsService ads = new AdsService();

        public static PSDKMgr Instance { get { return instance; } }

        public AnalyticsService GetAnalyticsService()
        {
            return analytics;
        }

        public AdsService GetAdsService()
        {
            return ads;
        }

        internal static void Reset()
        {
            instance.analytics.Events.Clear();
        }
    }
}
