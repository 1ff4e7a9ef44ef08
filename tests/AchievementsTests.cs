/*
 * Drives SocialManager through a hub scene and the host's simulated frames, and checks achievement
 * progress against what the platform returns from Social.LoadAchievements. The first test earns
 * progress while signed out: a level result, a DVD logo corner hit and eco increments. It then
 * signs in and expects that progress sent out as percentages, and expects a later sign-in to merge
 * the platform's values with local ones. The second test shows every arm index through
 * Arm.AnimateIn. It also checks that the full-end achievement becomes visible once the okay ending
 * cutscene is unlocked.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Ach = SocialManager.AchievementEnum;

public class AchievementsTests
{
    /// <summary>
    /// Maps each achievement id to its percent on the active platform. The dictionary is read as
    /// soon as the call returns, so the tests rely on LoadAchievements running its callback before
    /// returning.
    /// </summary>
    static Dictionary<string, double> OnPlatform()
    {
        Dictionary<string, double> got = new Dictionary<string, double>();
        Social.LoadAchievements(all => { foreach (IAchievement a in all) got[a.id] = a.percentCompleted; });
        return got;
    }

    [Fact]
    public void ProgressGoesOutAfterSignInAndComesBackFromThePlatform()
    {
        Host.Reset();
        GameStateManager gsm = Scene.Hub();
        Host.Step();
        SocialManager social = gsm.social;
        // The platform checks below go through Social.Active, which the hub's first step is
        // expected to have set to PlayGamesPlatform.
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        // The assertions after sign-in expect this level result to show as week 1 at 100 and week
        // 2 at 50.
        gsm.saveData.SetLevelResult(4, true, false);

        // Centred in a square, the logo meets both edges in the same frame after one second.
        RectTransform screen = Scene.Rect("Screen", null, 200f, 200f), logo = Scene.Rect("Logo", screen, 100f, 100f);
        // Inactive while the component is filled, so DVDLogo's Awake and OnEnable run only after
        // rect, parentRect and speed are assigned.
        logo.gameObject.SetActive(false);
        DVDLogo dvd = logo.gameObject.AddComponent<DVDLogo>();
        dvd.rect = logo;
        dvd.parentRect = screen;
        dvd.speed = 50f;
        logo.gameObject.SetActive(true);
        // 1.1 s covers the one-second corner hit. The unlock is logged, but nothing has reached
        // the platform yet.
        Host.Run(1.1f);
        Assert.Contains(Host.Log, l => l.Contains("Corner Achieved"));
        Assert.Empty(OnPlatform());

        // The first sign-in finds nothing on the platform, logs the warning, then sends the
        // progress held locally.
        social.SignIn();
        Assert.Contains("Warning: SocialManager - No achievements found", Host.Log);
        // One eco increment shows as 10 percent, so ten would complete it; the second increment
        // makes 20.
        social.IncrementEcoAchievement();
        Dictionary<string, double> sent = OnPlatform();
        Assert.Equal(100d, sent["ACHIEVEMENT_ID_DVD_CORNER"]);
        Assert.Equal(100d, sent["ACHIEVEMENT_ID_FINISH_WEEK_1"]);
        Assert.Equal(50d, sent["ACHIEVEMENT_ID_FINISH_WEEK_2"]);
        Assert.Equal(10d, sent["ACHIEVEMENT_ID_ECO_FRIENDLY"], 3);
        // Achievements with no progress are not sent at all.
        Assert.False(sent.ContainsKey("ACHIEVEMENT_ID_FINISH_FULL_END") || sent.ContainsKey("ACHIEVEMENT_ID_PERSISTENT"));
        social.IncrementEcoAchievement();
        Assert.Equal(20d, OnPlatform()["ACHIEVEMENT_ID_ECO_FRIENDLY"], 3);

        // Signing in again takes the platform's achievements: the eco days reported count once,
        // and one made while signed out counts on top.
        social.SignIn();
        Assert.Equal(2, social.GetAchievement(Ach.EcoFriendly).GetProgressCount());
        // Signed out at the platform itself, so the next increment is made while SocialManager's
        // holders still exist.
        PlayGamesPlatform.Instance.SignOut();
        social.IncrementEcoAchievement();
        social.SignIn();
        Assert.Equal(3, social.GetAchievement(Ach.EcoFriendly).GetProgressCount());
        // Week 2's 50 percent reads back as 5 progress steps.
        Assert.Equal(5, social.GetAchievement(Ach.FinishWeek2).GetProgressCount());
        // Counts report lines first. DVD corner is already unlocked and AllThumbs is not a
        // trigger, so neither call reports anything, and AllThumbs is refused with an error.
        int reports = Host.Log.FindAll(l => l.StartsWith("Log: Reporting achievement")).Count;
        social.TriggerAchievement(Ach.DVDCorner);
        social.TriggerAchievement(Ach.AllThumbs);
        Assert.Equal(reports, Host.Log.FindAll(l => l.StartsWith("Log: Reporting achievement")).Count);
        Assert.Contains("Error: Could not trigger achievement AllThumbs: Not a trigger!", Host.Log);
    }

    [Fact]
    public void EveryArmSeenUnlocksThumbsAndTheFullEndShowsOnceTheOkayEndingIsUnlocked()
    {
        Host.Reset();
        GameStateManager gsm = Scene.Hub();
        Host.Step();
        SocialManager.AchievementHolder thumbs = gsm.social.GetAchievement(Ach.AllThumbs);
        SocialManager.AchievementHolder full = gsm.social.GetAchievement(Ach.FinishFullEnd);
        // The holder changes as soon as the save data unlocks the cutscene, without another frame.
        Assert.True(full.IsHidden());
        Assert.False(full.IsVisible());
        gsm.saveData.UnlockCutscene(GameStateManager.UnlockedCutscenesEnum.OkayEnding);
        Assert.False(full.IsHidden());
        Assert.True(full.IsVisible());

        RectTransform rt = Scene.Rect("Arm", Scene.Rect("Menu", null, 400f, 400f), 100f, 300f);
        rt.gameObject.SetActive(false);
        Arm arm = rt.gameObject.AddComponent<Arm>();
        arm.rect = rt;
        rt.gameObject.SetActive(true);
        // Each index from 0 to MAX_ARMS - 1 is shown once. Thumbs stays locked until the last one,
        // then its count equals MAX_ARMS.
        for (int i = 0; i < Arm.MAX_ARMS; i++)
        {
            Assert.False(thumbs.IsUnlocked());
            arm.armsIdx = i;
            arm.AnimateIn();
        }
        Assert.True(thumbs.IsUnlocked());
        Assert.Equal(Arm.MAX_ARMS, thumbs.GetProgressCount());
    }
}
