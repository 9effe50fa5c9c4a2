// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): sign-in answers as the service
// would for one local test account (made up here, nothing is sent), and app events are only logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // The one account this stand-in signs in.
        const string localUserId = "local-test-user";
        const string localTokenString = "local-test-token";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        /// <summary>
        /// Signs the local test account in with the permissions asked for and calls back with the
        /// result the service would give.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var granted = permissions != null ? new List<string>(permissions) : new List<string>();
            AccessToken.CurrentAccessToken = new AccessToken(localTokenString, localUserId, DateTime.UtcNow.AddDays(60), granted);
            string raw = string.Format("{{\"user_id\":\"{0}\",\"access_token\":\"{1}\",\"granted_permissions\":\"{2}\"}}",
                localUserId, localTokenString, string.Join(",", granted));
            if (callback != null)
            {
                callback(new LoginResult(AccessToken.CurrentAccessToken, raw));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.LogFormat("FB.LogAppEvent {0} {1}", logEvent, valueToSum);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.LogFormat("FB.LogPurchase {0} {1}", logPurchase, currency);
        }
    }
}
