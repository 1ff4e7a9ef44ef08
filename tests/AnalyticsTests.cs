/*
 * Checks the analytics lines GameStateManager writes to the host log, each ending with the
 * device's userId field. A manager starts in FrontEnd and moves through PreGame, Running and
 * Results and back to PreGame. It is then destroyed and created again, and finally changes state
 * with debug builds off to show nothing more is logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// Only analytics lines, in log order, so whole sequences can be compared.
    /// </summary>
    static string[] Events()
    {
        return Host.Log.Where(l => l.StartsWith("Log: [Analytics")).ToArray();
    }

    // State changes, level start and restart log their fields (the attempts kept in save data
    // across a restart of the game), with the tick while running; a release build logs nothing.
    [Fact]
    public void StateChangesAndLevelsLogTheirFieldsInDebugBuildsOnly()
    {
        Host.Reset();
        string user = "\nuserId - " + SystemInfo.deviceUniqueIdentifier;
        // A 0.1 s pre-game lets the 0.5 s run reach Running. That event carries an extra tag after
        // "Analytics", so only its start and end are checked.
        GameStateManager gsm = Scene.Manager(GameStateManager.GameState.FrontEnd, g => g.preGameDuration = 0.1f);
        Host.Step();
        gsm.ChangeState(GameStateManager.GameState.PreGame);
        Assert.Equal(new[]
        {
            "Log: [Analytics] - GameStateActivate\nstate_name - FrontEnd" + user,
            "Log: [Analytics] - LevelStart\nlevel_name - A2\nlevel_idx - 1\nattempts - 1" + user,
            "Log: [Analytics] - GameStateActivate\nstate_name - PreGame" + user,
        }, Events());
        Host.Run(0.5f);
        Assert.StartsWith("Log: [Analytics::", Events().Last());
        Assert.EndsWith("] - GameStateActivate\nstate_name - Running" + user, Events().Last());

        gsm.ChangeState(GameStateManager.GameState.Results);
        gsm.ChangeState(GameStateManager.GameState.PreGame);
        Assert.Contains("Log: [Analytics] - LevelRestart\nlevel_name - A2\nlevel_idx - 1\nfrom_state - Results\nattempts - 2" + user, Events());

        // The attempt count survives destroying the manager: the new one starting in PreGame logs
        // attempts 3.
        Object.Destroy(gsm.gameObject);
        Host.Step();
        gsm = Scene.Manager(GameStateManager.GameState.PreGame);
        Host.Step();
        Assert.Contains("Log: [Analytics] - LevelStart\nlevel_name - A2\nlevel_idx - 1\nattempts - 3" + user, Events());

        int count = Events().Length;
        // Put back in finally so a failing state change cannot leave later tests on a release
        // build.
        Host.IsDebugBuild = false;
        try
        {
            gsm.ChangeState(GameStateManager.GameState.FrontEnd);
        }
        finally
        {
            Host.IsDebugBuild = true;
        }
        Assert.Equal(count, Events().Length);
    }
}
