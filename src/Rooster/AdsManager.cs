/*
 * Routes ad requests to one of two ad back ends, chosen by the adType of the Game held by
 * RoosterCrossAdManager: 0 selects AdmobManager and 1 selects StartAppManager. Each public method
 * reads that Game again on every call, so a Game that arrives later changes where later calls go.
 * When no Game is present, every call goes to AdmobManager. Any adType other than 0 or 1 makes a
 * call do nothing. LoadAds runs from Start and must come before the StartApp show calls, because
 * the StartApp listeners exist only after LoadStartApp.
 */
using UnityEngine;
using Rooster;
using GameData;

namespace Rooster {
    public class AdsManager : SingletonGame<AdsManager> {
        void Start() {
            LoadAds();
        }

        public void LoadAds() {
            Game game = Singleton<RoosterCrossAdManager>.Instance.Game;

            if (game != null) {
                if (game.adType == 0)
                {
                    AdmobManager.Instance.LoadAdmob(
                        Singleton<RoosterCrossAdManager>.Instance.Game.admobConfig);
                }
                else if (game.adType == 1)
                {
                    StartAppManager.Instance.LoadStartApp();
                }
            } else {
                // Without a Game there is no config to pass, so Admob is loaded with null.
                AdmobManager.Instance.LoadAdmob(null);
            }
        }

        /// <summary>
        /// Only the Admob path preloads an interstitial here; for adType 1, the StartApp ad is
        /// loaded inside ShowInterestitial instead.
        /// </summary>
        public void RequestInterestitial() {
            Game game = Singleton<RoosterCrossAdManager>.Instance.Game;

            if (game != null) {
                if (game.adType == 0)
                {
                    AdmobManager.Instance.RequestInterstitial();
                }
                else if (game.adType == 1)
                {
                    
                }
            } else {
                AdmobManager.Instance.RequestInterstitial();
            }
        }

        public void ShowBanner() {
            Game game = Singleton<RoosterCrossAdManager>.Instance.Game;

            if (game != null) {
                if (game.adType == 0)
                {
                    AdmobManager.Instance.ShowBanner();
                }
                else if (game.adType == 1)
                {
                    StartAppManager.Instance.ShowBanner();
                }
            } else {
                AdmobManager.Instance.ShowBanner();
            }
        }

        public void ShowInterestitial() {
            Game game = Singleton<RoosterCrossAdManager>.Instance.Game;

            if (game != null) {
                if (game.adType == 0)
                {
                    AdmobManager.Instance.ShowInterstitial();
                }
                else if (game.adType == 1)
                {
                    StartAppManager.Instance.ShowInterestitial();
                }
            } else {
                AdmobManager.Instance.ShowInterstitial();
            }
        }

        public void HideBanner() {
            Game game = Singleton<RoosterCrossAdManager>.Instance.Game;

            if (game != null) {
                if (game.adType == 0)
                {
                    AdmobManager.Instance.HideBanner();
                }
                else if (game.adType == 1)
                {
                    StartAppManager.Instance.HideBanner();
                }
            } else {
                AdmobManager.Instance.HideBanner();
            }
        }
    }
}
