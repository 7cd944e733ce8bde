// Stand-in for the TapTap sign-in SDK (TapTap.Login): not signed in at first (GetAccessToken throws a
// TapException); Login() signs in a local profile whose name is the TAPTAP_PROFILE_NAME setting. The tasks
// complete on a later frame, as the SDK's callbacks do.
using System;
using System.Threading.Tasks;
using TapTap.Common;
using UnityEngine;

namespace TapTap.Login
{
    public class Profile
    {
        public string name;
        public string openid;
    }

    public class AccessToken
    {
        public string kid;
    }

    public static class TapLogin
    {
        static Profile signedIn;

        public static void Init(string clientId) { }

        static Task<T> Later<T>(Func<T> answer)
        {
            var tcs = new TaskCompletionSource<T>();
            EngineLoop.Post(() =>
            {
                try { tcs.SetResult(answer()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task<AccessToken> GetAccessToken() => Later(() =>
            signedIn != null ? new AccessToken { kid = signedIn.openid } : throw new TapException(80001, "not logged in"));

        public static Task<Profile> GetProfile() => Later(() =>
            signedIn ?? throw new TapException(80001, "not logged in"));

        public static Task<AccessToken> Login() => Later(() =>
        {
            string name = Environment.GetEnvironmentVariable("TAPTAP_PROFILE_NAME");
            if (string.IsNullOrEmpty(name)) name = "Player";
            signedIn = new Profile { name = name, openid = "local-" + name };
            return new AccessToken { kid = signedIn.openid };
        });

        public static void Logout() => signedIn = null;
    }
}
