// Stand-in for the ad service (not the service): no ad network is here, so no video is ever
// loaded; only a test's own call to LoadVideoForTest loads one, and then show() plays it through.
namespace AppodealAds.Unity.Common
{
    public interface IVideoAdListener
    {
        void onVideoLoaded();
        void onVideoFailedToLoad();
        void onVideoShown();
        void onVideoFinished();
        void onVideoClosed();
        void onVideoClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int VIDEO = 2;
        static IVideoAdListener _listener;
        static bool _loaded;

        public static void initialize(string appKey, int adTypes)
        {
            _loaded = false;
        }

        public static void setVideoCallbacks(IVideoAdListener listener) => _listener = listener;
        public static bool isLoaded(int adTypes) => _loaded && (adTypes & VIDEO) != 0;

        public static void show(int adTypes)
        {
            if (!isLoaded(adTypes)) return;
            _loaded = false;
            _listener?.onVideoShown();
            _listener?.onVideoFinished();
            _listener?.onVideoClosed();
        }

        /// <summary>For tests only: a video arrives.</summary>
        public static void LoadVideoForTest()
        {
            _loaded = true;
            _listener?.onVideoLoaded();
        }
    }
}
