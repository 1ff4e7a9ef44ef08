// Stand-in for the Unity engine: the social platform API. The default platform is a local one that
// signs in at once and keeps achievements in memory; a plugin can take its place as Social.Active.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        IAchievement CreateAchievement();
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        DateTime lastReportedDate { get; }
        void ReportProgress(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        // Puts a fresh local platform back in place (the host resets between runs).
        internal static void Reset() { Active = new LocalPlatform(); }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        private class LocalAchievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public DateTime lastReportedDate { get; set; }

            public void ReportProgress(Action<bool> callback) { Active.ReportProgress(id, percentCompleted, callback); }
        }

        private class LocalPlatform : ISocialPlatform
        {
            private readonly LocalUser user = new LocalUser();
            private readonly Dictionary<string, LocalAchievement> reported = new Dictionary<string, LocalAchievement>();

            public ILocalUser localUser { get { return user; } }

            public IAchievement CreateAchievement() { return new LocalAchievement(); }

            public void LoadAchievements(Action<IAchievement[]> callback)
            {
                List<IAchievement> list = new List<IAchievement>();
                foreach (LocalAchievement a in reported.Values)
                    list.Add(new LocalAchievement { id = a.id, percentCompleted = a.percentCompleted, lastReportedDate = a.lastReportedDate });
                callback?.Invoke(list.ToArray());
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                if (!user.authenticated)
                {
                    Debug.LogError("Must authenticate first");
                    callback?.Invoke(false);
                    return;
                }
                reported[achievementID] = new LocalAchievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
                callback?.Invoke(true);
            }

            public void ShowAchievementsUI() { Debug.Log("ShowAchievementsUI: " + reported.Count + " achievements"); }
        }
    }
}
