/*
 * Starts optional services from inspector flags when Start runs: BigFoxMain when InitFacebook is
 * set, and OneSignal with oneSignalId and googleProject when InitGCM is set. InviteFriend passes
 * BF.InviteFB a callback that checks the success and fail flags of the FBActionCallBack.
 */
using UnityEngine;
using Rooster;
using BigFox;
using System;

namespace Rooster {
    public class RConfigManager : SingletonGame<RConfigManager>
    {
        public bool InitFacebook = false;

        [Header("Config OneSignal")]
        public bool InitGCM;
        public string googleProject;       
        public string oneSignalId;

        void Start()
        {
            if (InitFacebook)
            {
                BigFoxMain.Instance.Init();
            }

            if (InitGCM)
            {
                OneSignal.Init(oneSignalId, googleProject);
            }
        }


        private static Action<FBActionCallBack> fs;

        public void InviteFriend()
        {
            BF.InviteFB(delegate(FBActionCallBack action)
            {
                if (action.success)
                {
                }
                else if (action.fail) {
                }

                return;
            });
        }
    }
}
