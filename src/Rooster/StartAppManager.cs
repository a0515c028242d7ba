/*
 * Wraps StartApp calls for banners and interstitials, with nested listener classes that log ad
 * events. LoadStartApp creates the ad-load listener and the video listener and registers the video
 * one. ShowInterestitial starts an automatic ad load; when onReceiveAd fires, the load listener
 * shows the ad through its own display listener. Banners are added at the bannerPosition chosen in
 * the inspector and removed with HideBanner.
 */
using UnityEngine;
using Rooster;

namespace Rooster {
    public class StartAppManager : SingletonGame<StartAppManager> {
        public StartApp.StartAppWrapper.BannerPosition bannerPosition;

        public class AdEventListenerImplementation : StartApp.StartAppWrapper.AdEventListener {
            /// <summary>
            /// Each load listener owns one display listener and reuses it for every ad it shows.
            /// </summary>
            StartApp.StartAppWrapper.AdDisplayListener adDisplayListener = new AdDisplayListenerImplementation();

            public void onReceiveAd() {
                Debug.Log("Ad received");
                StartApp.StartAppWrapper.showAd(adDisplayListener);
            }

            public void onFailedToReceiveAd() {
                Debug.Log("Ad failed to receive");
            }
        }

        public class AdDisplayListenerImplementation : StartApp.StartAppWrapper.AdDisplayListener {
            public void adHidden() {
                Debug.Log("Ad Hidden");
            }

            public void adDisplayed() {
                Debug.Log("Ad Displayed");
            }

            public void adClicked() {
                Debug.Log("Ad Clicked");
            }
        }

        public class VideoListenerImplementation : StartApp.StartAppWrapper.VideoListener {
            public void onVideoCompleted() {
                Debug.Log("Rewarded Video Completed");
            }
        }

        StartApp.StartAppWrapper.AdEventListener adEventListener;
        StartApp.StartAppWrapper.VideoListener videoListener;

        public void LoadStartApp() {
            adEventListener = new AdEventListenerImplementation();
            videoListener = new VideoListenerImplementation();
            StartApp.StartAppWrapper.setVideoListener(videoListener);
        }

        public void ShowBanner() {
            StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, bannerPosition);
        }

        public void ShowInterestitial() {
            // Nothing appears at once: the ad shows only after loading succeeds, and
            // adEventListener stays null until LoadStartApp has run.
            StartApp.StartAppWrapper.loadAd(StartApp.StartAppWrapper.AdMode.AUTOMATIC, adEventListener);
        }

        public void HideBanner() {
            StartApp.StartAppWrapper.removeBanner();
        }
    }
}
