/*
 * Keeps the game's current state as a singleton that Awake registers and that the static IsIn
 * queries read, answering false whenever no instance exists. Start enters startState, and Update
 * then advances it: PreGame turns to Running after preGameDuration, Running turns to Results when
 * the timer empties or every terminal is full, and Paused returns to Running once no overlay stays
 * open. ChangeState only marks the song as due, and the next Update plays it through synth.
 * PushOverlay pauses a running game, and overlays count as closed as soon as they are deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hub of the Main scene: the game's state and its change callbacks, overlays, volumes, save data,
/// the tickers, the current level's world, timer and terminals, and the song each state plays.
/// </summary>
public class GameStateManager : MonoBehaviour
{
    public enum GameState { Splash, FrontEnd, Cutscene, Credits, PreGame, Running, Paused, Results }

    public enum LevelWorldEnum { None = -1, Bakery, Grocery, Brewery, Convenience }

    // Flags, so save data keeps every unlocked cutscene in one number.
    public enum UnlockedCutscenesEnum { None = 0, OkayEnding = 1, BadEnding = 2 }

    /// <summary>
    /// Set by the most recent Awake; every static query and Get reads it.
    /// </summary>
    private static GameStateManager _instance = null;

    public Metronome ticker;
    public Metronome UITicker;
    public Synthedestroyer synth;
    public SocialManager social;
    public EOGShutters shutters;
    public GameStates.FECutscene cutsceneState;
    // Overlay objects, found by their names; each closes itself by deactivating.
    public GameObject[] overlays = new GameObject[0];
    public GameState startState = GameState.Splash;

    // The current level, as the scene sets it.
    public string[] levels = new string[0];
    public string levelName = string.Empty;
    public LevelWorldEnum LevelWorld = LevelWorldEnum.None;
    public Sprite[] worldLogos = new Sprite[0];
    public float levelTimeLimit = 120.0f;
    public float preGameDuration = 2.0f;
    public float MistakeDecay = 1.0f;
    public bool IsTrailerMode = false;
    public bool IsOOBELevel = false;

    public SaveDataV00 saveData;

    /// <summary>
    /// Initialised from startState in Awake; the default here is overwritten there.
    /// </summary>
    private GameState state = GameState.Splash;
    private float stateTimer = 0.0f;
    private float timeRemaining = 0.0f;
    /// <summary>
    /// Set by ChangeState and consumed by Update, which plays the state's song once synth is
    /// assigned.
    /// </summary>
    private bool songPending = false;
    /// <summary>
    /// Overlays opened through PushOverlay; entries that are destroyed or deactivated are pruned by
    /// HasOverlay.
    /// </summary>
    private List<GameObject> overlayStack = new List<GameObject>();
    private List<Action> stateCallbacks = new List<Action>();

    /// <summary>
    /// Pass false to poll for the instance without logging an error while it does not exist yet.
    /// </summary>
    public static GameStateManager Get(bool logIfMissing = true)
    {
        if (_instance == null && logIfMissing)
        {
            Debug.LogError("GameStateManager is missing!");
        }
        return _instance;
    }

    private void Awake()
    {
        // Awake copies startState, so a caller building this object must set startState before
        // activating it.
        _instance = this;
        saveData = new SaveDataV00();
        state = startState;
        timeRemaining = levelTimeLimit;
    }

    private void Start()
    {
        // State already equals startState here, so prev and next match: a PreGame start is
        // reported as a level start, and callbacks and the song still fire.
        ChangeState(startState);
    }

    /// <summary>
    /// Enters a state: a level start counts an attempt and resets the timer, the shutter lifts for
    /// play and drops for results, then analytics and every registered callback hear of it. The
    /// song changes on the next Update, once every script has started.
    /// </summary>
    public void ChangeState(GameState next)
    {
        GameState prev = state;
        state = next;
        stateTimer = 0.0f;
        switch (next)
        {
            case GameState.PreGame:
                // Every PreGame entry refills the timer and counts an attempt; coming from Paused
                // or Results it is reported as a restart, tagged with the state left.
                timeRemaining = levelTimeLimit;
                saveData.AddLevelAttempt(levelName);
                if (prev == GameState.Paused || prev == GameState.Results)
                {
                    AnalyticEvents.LevelRestart(levelName, prev.ToString());
                }
                else
                {
                    AnalyticEvents.LevelStart(levelName);
                }
                break;
            case GameState.Running:
                if (shutters != null)
                {
                    // The door is only moved when a shutters reference is set, even though the
                    // call itself is static.
                    EOGShutters.LiftDoor();
                }
                break;
            case GameState.Results:
                if (shutters != null)
                {
                    EOGShutters.DropDoor();
                }
                break;
        }
        // Pausing and resuming keep the song that plays.
        songPending |= !(next == GameState.Paused || (prev == GameState.Paused && next == GameState.Running));

        AnalyticEvents.GameStateActivated(next.ToString());
        // Iterating a copy lets a callback register or unregister callbacks without disturbing the
        // loop.
        foreach (Action cb in stateCallbacks.ToArray())
        {
            cb();
        }
    }

    private void Update()
    {
        // The flag stays set until synth is assigned, so the song starts on the first Update that
        // has a synthesiser.
        if (songPending && synth != null)
        {
            songPending = false;
            PlayStateSong();
        }

        stateTimer += Time.deltaTime;
        switch (state)
        {
            case GameState.PreGame:
                if (stateTimer >= preGameDuration)
                {
                    ChangeState(GameState.Running);
                }
                break;
            case GameState.Running:
                // The timer is clamped at zero, so HasTimeRanOut stays true once it empties.
                timeRemaining = Mathf.Max(0.0f, timeRemaining - Time.deltaTime);
                if (HasTimeRanOut() || AreTerminalsFull())
                {
                    ChangeState(GameState.Results);
                }
                break;
            case GameState.Paused:
                // Paused is left as soon as no overlay is open, so a pause entered without an
                // overlay lasts only until the next Update.
                if (!HasOverlay())
                {
                    ChangeState(GameState.Running);
                }
                break;
        }
    }

    private void PlayStateSong()
    {
        switch (state)
        {
            case GameState.Splash:
                // Paused has no case, but ChangeState never marks a song as due for it.
                synth.StopSong();
                break;
            case GameState.FrontEnd:
            case GameState.Credits:
                synth.PlaySong(Synthedestroyer.SongEnum.title);
                break;
            case GameState.Cutscene:
                synth.PlaySong(cutsceneState != null ? cutsceneState.song : Synthedestroyer.SongEnum.cutscene_armpits);
                break;
            case GameState.PreGame:
                synth.PlaySong(Synthedestroyer.SongEnum.preGame);
                break;
            case GameState.Running:
                // One gameplay song per shop world.
                synth.PlaySong(Synthedestroyer.SongEnum.gameplay_one + Mathf.Max(0, (int)LevelWorld));
                break;
            case GameState.Results:
                synth.PlaySong(Synthedestroyer.SongEnum.endGame);
                break;
        }
    }

    private static bool IsIn(GameState s)
    {
        // False whenever no instance exists, so all the state queries below are false before
        // Awake.
        return _instance != null && _instance.state == s;
    }

    public static bool IsInSplash() { return IsIn(GameState.Splash); }
    public static bool IsInCutscene() { return IsIn(GameState.Cutscene); }
    public static bool IsInCredits() { return IsIn(GameState.Credits); }
    public static bool IsInPreGame() { return IsIn(GameState.PreGame); }
    public static bool IsInGameRunning() { return IsIn(GameState.Running); }
    public static bool IsInGamePaused() { return IsIn(GameState.Paused); }
    public static bool IsInGameResults() { return IsIn(GameState.Results); }

    public static bool IsInFEState()
    {
        // Splash belongs to neither the front-end group nor the in-game group below.
        return IsIn(GameState.FrontEnd) || IsIn(GameState.Cutscene) || IsIn(GameState.Credits);
    }

    public static bool IsInGameState()
    {
        return IsInPreGame() || IsInGameRunning() || IsInGamePaused() || IsInGameResults();
    }

    public static void RegisterOnGameStateChangeCallback(Action cb)
    {
        // Duplicates are ignored, and a registration made while no instance exists is dropped.
        if (_instance != null && !_instance.stateCallbacks.Contains(cb))
        {
            _instance.stateCallbacks.Add(cb);
        }
    }

    public static void UnregisterOnGameStateChangeCallback(Action cb)
    {
        if (_instance != null)
        {
            _instance.stateCallbacks.Remove(cb);
        }
    }

    /// <summary>
    /// Opens the named overlay on top of the others; one opened during play pauses the game
    /// until every overlay has closed.
    /// </summary>
    public void PushOverlay(string name, object[] args)
    {
        // The first overlay whose GameObject name matches is used; null slots are skipped.
        GameObject overlay = Array.Find(overlays, o => o != null && o.name == name);
        if (overlay == null)
        {
            LogError("No overlay named " + name + "!", this);
            return;
        }
        overlay.SetActive(true);
        // Pushing an overlay that is already open adds it twice, and HasOverlay removes both
        // entries once it is deactivated.
        overlayStack.Add(overlay);
        if (state == GameState.Running)
        {
            ChangeState(GameState.Paused);
        }
    }

    public bool HasOverlay()
    {
        // An overlay closes simply by being deactivated or destroyed; this prune is how the
        // manager notices.
        overlayStack.RemoveAll(o => o == null || !o.activeSelf);
        return overlayStack.Count > 0;
    }

    public static void Log(string msg, UnityEngine.Object context = null)
    {
        Debug.Log(msg, context);
    }

    public static void LogWarning(string msg, UnityEngine.Object context = null)
    {
        Debug.LogWarning(msg, context);
    }

    public static void LogError(string msg, UnityEngine.Object context = null)
    {
        Debug.LogError(msg, context);
    }

    public static float GetGlobalSfxVolume()
    {
        // Both volumes come from PlayerPrefs, default to 0.5 when unset and are clamped to 0..1.
        return Mathf.Clamp01(PlayerPrefs.GetFloat("SfxVolume", 0.5f));
    }

    public static float GetGlobalMusicVolume()
    {
        return Mathf.Clamp01(PlayerPrefs.GetFloat("MusicVolume", 0.5f));
    }

    public static bool HasSaveData()
    {
        return _instance != null && _instance.saveData != null;
    }

    public static Metronome GetTicker()
    {
        return _instance != null ? _instance.ticker : null;
    }

    public float TimeRemaining { get { return timeRemaining; } }

    // 0 when the shift starts, 1 when its time is up.
    public float TimeNormalized
    {
        // With a limit of 120 and 30 seconds left this gives 0.75; a limit of zero or less gives
        // 1.
        get { return levelTimeLimit > 0.0f ? Mathf.Clamp01(1.0f - timeRemaining / levelTimeLimit) : 1.0f; }
    }

    public bool HasTimeRanOut()
    {
        return timeRemaining <= 0.0f;
    }

    /// <summary>
    /// True once every terminal of the level holds as many crates as it takes.
    /// </summary>
    public bool AreTerminalsFull()
    {
        // Without results or without a terminal at index 0 this is false, so such a level ends
        // only when its time runs out.
        GameStates.IGResults results = GameStates.IGResults.Get();
        if (results == null || results.GetTerminalForWidgetIdx(0) == null)
        {
            return false;
        }
        // Indices are walked until the first null terminal, and every terminal up to there must
        // hold at least its maximum count.
        for (int i = 0; results.GetTerminalForWidgetIdx(i) != null; ++i)
        {
            if (results.CountRecords(i, false) < results.GetMaxCountForWidget(i))
            {
                return false;
            }
        }
        return true;
    }

    public Sprite GetLevelWorldLogo()
    {
        int idx = (int)LevelWorld;
        // None (-1) or an index past the logo array gives null.
        return idx >= 0 && idx < worldLogos.Length ? worldLogos[idx] : null;
    }
}
