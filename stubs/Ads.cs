// Stand-ins for the ad and analytics services, not the services: AdMob (AdmobManager), Google
// Analytics (GoogleAnalyticManager), the cross-promotion settings (RoosterCrossAdManager with
// GameData.Game) and StartApp (StartApp.StartAppWrapper). They reach no network and show no real
// ad: each prints one line for what it is asked.
using UnityEngine;

namespace GameData
{
    /// <summary>
    /// The cross-promotion settings: adType 0 picks AdMob, 1 StartApp.
    /// </summary>
    public class Game
    {
        public int adType;
        public AdmobConfig admobConfig;
    }

    public class AdmobConfig
    {
    }
}

namespace Rooster
{
    /// <summary>
    /// No settings server here: Game stays null until a caller sets it.
    /// </summary>
    public class RoosterCrossAdManager
    {
        public GameData.Game Game;
    }

    public class AdmobManager : SingletonGame<AdmobManager>
    {
        public void LoadAdmob(GameData.AdmobConfig config)
        {
            Debug.Log("[AdMob] load " + (config == null ? "with default ids" : "with the settings' ids"));
        }

        public void RequestInterstitial()
        {
            Debug.Log("[AdMob] request interstitial");
        }

        public void ShowInterstitial()
        {
            Debug.Log("[AdMob] show interstitial");
        }

        public void ShowBanner()
        {
            Debug.Log("[AdMob] show banner");
        }

        public void HideBanner()
        {
            Debug.Log("[AdMob] hide banner");
        }
    }

    public class GoogleAnalyticManager : SingletonGame<GoogleAnalyticManager>
    {
        public void ReportScreen(string screen)
        {
            Debug.Log("[Analytics] screen " + screen);
        }

        public void ReportEvent(string category, string action)
        {
            Debug.Log("[Analytics] event " + category + ": " + action);
        }
    }
}

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerPosition { BOTTOM, TOP }
        public enum BannerType { AUTOMATIC }
        public enum AdMode { AUTOMATIC }

        public interface AdEventListener
        {
            void onReceiveAd();
            void onFailedToReceiveAd();
        }

        public interface AdDisplayListener
        {
            void adHidden();
            void adDisplayed();
            void adClicked();
        }

        public interface VideoListener
        {
            void onVideoCompleted();
        }

        public static void setVideoListener(VideoListener listener)
        {
            Debug.Log("[StartApp] video listener set");
        }

        public static void addBanner(BannerType type, BannerPosition position)
        {
            Debug.Log("[StartApp] banner at " + position);
        }

        public static void removeBanner()
        {
            Debug.Log("[StartApp] banner removed");
        }

        /// <summary>
        /// Answers at once with a blank ad.
        /// </summary>
        public static void loadAd(AdMode mode, AdEventListener listener)
        {
            Debug.Log("[StartApp] load ad");
            listener.onReceiveAd();
        }

        public static void showAd(AdDisplayListener listener)
        {
            Debug.Log("[StartApp] show ad");
            listener.adDisplayed();
            listener.adHidden();
        }
    }
}
