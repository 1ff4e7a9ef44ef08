/*
 * Builds analytics events for level start, restart and end, cutscene start and game-state
 * activation, and passes each through SendEvent. SendEvent adds the device's unique identifier as
 * userId and hands the set to LogAnalyticEvent, which only formats it into a log message, and only
 * in debug builds. Each event type keeps one static dictionary that every call overwrites key by
 * key, so it holds only the values from the latest call of that event.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticEvents {
    /// <summary>
    /// Reused across calls instead of being allocated per event; keys written once stay in the
    /// dictionary.
    /// </summary>
    private static Dictionary<string, object> _levelStartDict = new Dictionary<string, object>();
    private static Dictionary<string, object> _levelRestartDict = new Dictionary<string, object>();
    private static Dictionary<string, object> _levelEndDict = new Dictionary<string, object>();

    private static Dictionary<string, object> _cutsceneStartDict = new Dictionary<string, object>();

    private static Dictionary<string, object> _gsActivateDict = new Dictionary<string, object>();

    static void LogAnalyticEvent(string msg, ref Dictionary<string, object> param) {
        // Returns before any string is built, so release builds do no work here.
        if (!Debug.isDebugBuild) return;
        // With the game running and a ticker at 120 the prefix reads "[Analytics::120] -
        // LevelStart"; otherwise it reads "[Analytics] - LevelStart".
        string str = "[Analytics"+(GameStateManager.IsInGameRunning() ?
            "::"+GameStateManager.GetTicker().Ticks :
            string.Empty)+"] - "+msg;
        // Each parameter is appended on its own line as "key - value".
        foreach(KeyValuePair<string, object> keyVal in param) {
            str += ("\n" + keyVal.Key + " - " + keyVal.Value.ToString());
        }
        GameStateManager.Log(str, null);
    }

    static void SendEvent(string name, ref Dictionary<string, object> dict) {
        // Written on every send, so userId is present in every event's dictionary.
        dict["userId"] = SystemInfo.deviceUniqueIdentifier;
        LogAnalyticEvent(name, ref dict);
    }

    public static void LevelStart(string levelName) {
        _levelStartDict["level_name"] =  levelName;
        _levelStartDict["level_idx"] = SaveDataV00.LevelNameToIdx(levelName);
        // Records -2 as the attempt count when GameStateManager.Get(false) returns null.
        _levelStartDict["attempts"] = GameStateManager.Get(false) == null ? -2 :
            GameStateManager.Get(false).saveData.GetLevelAttempts(levelName);
        
        SendEvent("LevelStart", ref _levelStartDict);
    }

    public static void LevelRestart(string levelName, string fromState) {
        _levelRestartDict["level_name"] = levelName;
        _levelRestartDict["level_idx"] = SaveDataV00.LevelNameToIdx(levelName);
        // Stores the caller's fromState text unchanged.
        _levelRestartDict["from_state"] = fromState;
        _levelRestartDict["attempts"] = GameStateManager.Get(false) == null ? -2 :
            GameStateManager.Get(false).saveData.GetLevelAttempts(levelName);

        SendEvent("LevelRestart", ref _levelRestartDict);
    }

    public static void LevelEnd(string levelName, bool success, float score) {
        _levelEndDict["level_name"] = levelName;
        _levelEndDict["level_idx"] = SaveDataV00.LevelNameToIdx(levelName);
        _levelEndDict["success"] = success;
        _levelEndDict["score"] = score;
        _levelEndDict["attempts"] = GameStateManager.Get(false) == null ? -2 :
            GameStateManager.Get(false).saveData.GetLevelAttempts(levelName);

        SendEvent("LevelEnd", ref _levelEndDict);
    }
        
    public static void CutsceneStart(string name) {
        _cutsceneStartDict["cutscene_name"] = name;

        SendEvent("CutsceneStart", ref _cutsceneStartDict);
    }

    public static void GameStateActivated(string name) {
        _gsActivateDict["state_name"] = name;

        SendEvent("GameStateActivate", ref _gsActivateDict);
    }
}
