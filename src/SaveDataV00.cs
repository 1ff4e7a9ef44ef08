using UnityEngine;

/// <summary>
/// Save data, format version 00. Every value lives in PlayerPrefs, so it survives a restart.
/// Levels and arms are kept as bit masks, one bit per level or arm index.
/// </summary>
public class SaveDataV00
{
    private const string KEY = "SaveDataV00.";

    /// <summary>
    /// A level's place in the game's level order; -1 for a level not in it.
    /// </summary>
    public static int LevelNameToIdx(string levelName)
    {
        GameStateManager gsm = GameStateManager.Get(false);
        return gsm == null ? -1 : System.Array.IndexOf(gsm.levels, levelName);
    }

    private static int CountBits(int mask)
    {
        int count = 0;
        for (; mask != 0; mask &= mask - 1)
        {
            ++count;
        }
        return count;
    }

    public int GetLevelAttempts(string levelName)
    {
        return PlayerPrefs.GetInt(KEY + "Attempts." + levelName, 0);
    }

    public void AddLevelAttempt(string levelName)
    {
        PlayerPrefs.SetInt(KEY + "Attempts." + levelName, GetLevelAttempts(levelName) + 1);
    }

    // How many levels, in order, are done: winning level idx opens the one after it.
    public int LevelProg
    {
        get { return PlayerPrefs.GetInt(KEY + "LevelProg", 0); }
    }

    // How many levels had a great shift.
    public int GetPerfectProgression()
    {
        return CountBits(PlayerPrefs.GetInt(KEY + "Perfect", 0));
    }

    public void SetLevelResult(int levelIdx, bool won, bool perfect)
    {
        if (levelIdx < 0 || !won)
        {
            return;
        }
        PlayerPrefs.SetInt(KEY + "LevelProg", Mathf.Max(LevelProg, levelIdx + 1));
        if (perfect)
        {
            PlayerPrefs.SetInt(KEY + "Perfect", PlayerPrefs.GetInt(KEY + "Perfect", 0) | (1 << levelIdx));
        }
    }

    public bool IsCutsceneUnlocked(GameStateManager.UnlockedCutscenesEnum cutscene)
    {
        return (PlayerPrefs.GetInt(KEY + "Cutscenes", 0) & (int)cutscene) != 0;
    }

    public void UnlockCutscene(GameStateManager.UnlockedCutscenesEnum cutscene)
    {
        PlayerPrefs.SetInt(KEY + "Cutscenes", PlayerPrefs.GetInt(KEY + "Cutscenes", 0) | (int)cutscene);
    }

    public void SetArmSeen(int armIdx)
    {
        PlayerPrefs.SetInt(KEY + "Arms", PlayerPrefs.GetInt(KEY + "Arms", 0) | (1 << armIdx));
    }

    public float GetArmsProgression()
    {
        return CountBits(PlayerPrefs.GetInt(KEY + "Arms", 0)) / (float)Arm.MAX_ARMS;
    }
}
