// Stand-ins for the push and social services, not the services: OneSignal and BigFox's Facebook
// kit (BigFoxMain, BF, FBActionCallBack). They reach no network and print one line for each call.
using System;
using UnityEngine;

public static class OneSignal
{
    public static void Init(string appId, string googleProjectNumber)
    {
        Debug.Log("[OneSignal] init app " + appId + ", project " + googleProjectNumber);
    }
}

namespace BigFox
{
    public class FBActionCallBack
    {
        public bool success;
        public bool fail;
    }

    public class BigFoxMain
    {
        public static readonly BigFoxMain Instance = new BigFoxMain();

        public void Init()
        {
            Debug.Log("[BigFox] Facebook init");
        }
    }

    public static class BF
    {
        /// <summary>
        /// No Facebook here: the invite is answered as failed.
        /// </summary>
        public static void InviteFB(Action<FBActionCallBack> callback)
        {
            Debug.Log("[BigFox] invite friends: failed");
            callback(new FBActionCallBack { fail = true });
        }
    }
}
