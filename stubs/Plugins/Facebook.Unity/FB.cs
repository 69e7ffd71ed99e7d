// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no network and no Facebook app. Init
// succeeds at once. Nobody is logged in until the game asks to log in: LogInWithReadPermissions then
// logs in a local test user, grants the permissions asked for and answers with its access token,
// which lasts 60 days, until LogOut. ActivateApp is counted. OGActionType is the app request action type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN,
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = new List<string>(permissions ?? new string[0]);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class LoginResult : ILoginResult
    {
        public AccessToken AccessToken { get; set; }
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        private static readonly TimeSpan s_tokenLifetime = TimeSpan.FromDays(60);

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        /// <summary>How many times the app was activated (not an SDK member).</summary>
        public static int ActivateAppCount { get; private set; }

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
            if (!IsInitialized)
            {
                Debug.LogError("FB.ActivateApp: the Facebook SDK is not initialised");
                return;
            }

            ActivateAppCount++;
        }

        /// <summary>Forgets the logged in user and its access token.</summary>
        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var result = new LoginResult { ResultDictionary = new Dictionary<string, object>() };

            if (!IsInitialized)
            {
                result.Error = "The Facebook SDK is not initialised";
                result.RawResult = "{\"error\":\"" + result.Error + "\"}";
            }
            else
            {
                if (!IsLoggedIn)
                {
                    // FACEBOOK_TEST_USER names the test user, the same one on every install; else each run has its own
                    string named = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER");
                    string userId = string.IsNullOrEmpty(named) ? "10" + Math.Abs(Guid.NewGuid().GetHashCode()).ToString("D10") : named;
                    string token = "EAA" + (string.IsNullOrEmpty(named) ? Guid.NewGuid().ToString("N") : named);
                    AccessToken.CurrentAccessToken = new AccessToken(token, userId, DateTime.UtcNow + s_tokenLifetime, permissions);
                }

                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary["access_token"] = result.AccessToken.TokenString;
                result.ResultDictionary["user_id"] = result.AccessToken.UserId;
                result.RawResult = "{\"access_token\":\"" + result.AccessToken.TokenString + "\",\"user_id\":\"" + result.AccessToken.UserId + "\"}";
            }

            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
