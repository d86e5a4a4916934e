// Stand-in for the Unity engine: Social and ILocalUser, with no social platform: the user never signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ShowAchievementsUI() => Debug.Log("Social: no platform to show achievements on.");
        public static void ShowLeaderboardUI() => Debug.Log("Social: no platform to show leaderboards on.");
    }
}
