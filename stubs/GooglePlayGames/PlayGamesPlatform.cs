// Stand-in for the Play Games plugin: PlayGamesPlatform, which Activate makes the engine's Social.Active,
// its local user and its achievements. No sign-in service is reached: signing in succeeds, and each
// achievement's reported progress and date are kept in memory; LoadAchievements answers from those.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames {
    public class PlayGamesPlatform : ISocialPlatform {
        static PlayGamesPlatform sInstance;

        readonly PlayGamesClientConfiguration mConfiguration;
        readonly PlayGamesLocalUser mLocalUser = new PlayGamesLocalUser();
        readonly Dictionary<string, PlayGamesAchievement> mReported = new Dictionary<string, PlayGamesAchievement>();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return sInstance; } }

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) {
            mConfiguration = configuration;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            sInstance = new PlayGamesPlatform(configuration);
            Log("Initialized");
        }

        /// <summary>
        /// Unlike the plugin, which builds an instance with the default configuration when none
        /// exists, this stub leaves Instance null if InitializeInstance was not called first, so
        /// Social.Active becomes null.
        /// </summary>
        public static PlayGamesPlatform Activate() {
            Social.Active = Instance;
            Log("Activated as the social platform");
            return Instance;
        }

        public ILocalUser localUser { get { return mLocalUser; } }

        public void SignOut() {
            mLocalUser.authenticated = false;
            Log("Signed out");
        }

        public IAchievement CreateAchievement() {
            return new PlayGamesAchievement(ReportProgress);
        }

        public void LoadAchievements(Action<IAchievement[]> callback) {
            var list = new List<IAchievement>();
            foreach (var a in mReported.Values) {
                list.Add(new PlayGamesAchievement(ReportProgress) { id = a.id, percentCompleted = a.percentCompleted, lastReportedDate = a.lastReportedDate });
            }
            callback(list.ToArray());
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            if (!mLocalUser.authenticated) {
                Debug.LogError("[Play Games Plugin] ReportProgress can only be called after authentication.");
                callback(false);
                return;
            }
            mReported[achievementID] = new PlayGamesAchievement(ReportProgress) { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
            Log("ReportProgress " + achievementID + ": " + progress);
            callback(true);
        }

        /// <summary>
        /// Unlike the plugin, which opens the achievements screen, this stub only logs how many
        /// achievements have reported progress.
        /// </summary>
        public void ShowAchievementsUI() {
            Debug.Log("[Play Games Plugin] Achievements: " + mReported.Count + " with progress");
        }

        static void Log(string msg) {
            if (DebugLogEnabled) { Debug.Log("[Play Games Plugin] " + msg); }
        }
    }

    public class PlayGamesLocalUser : ILocalUser {
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            callback(true);
        }
    }

    internal class PlayGamesAchievement : IAchievement {
        readonly GooglePlayGames.ReportProgress mProgressCallback;

        public PlayGamesAchievement(GooglePlayGames.ReportProgress progressCallback) {
            mProgressCallback = progressCallback;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public DateTime lastReportedDate { get; internal set; }

        public void ReportProgress(Action<bool> callback) {
            mProgressCallback(id, percentCompleted, callback);
        }
    }
}
