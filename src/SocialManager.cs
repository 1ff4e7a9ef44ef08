/*
 * Tracks progress toward a fixed set of achievements and reports it to Google Play Games through
 * Unity's Social API. Start builds one holder per enum value, stored at the enum's integer index,
 * then activates the Play Games platform. After SignIn succeeds, the platform's achievement
 * records replace the holders' local records, matched by id string. Game code triggers or
 * increments achievements, which calls Submit. Submit asks every holder to report, and a holder
 * sends progress only when a local rise has marked it dirty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SocialManager : MonoBehaviour {
	/// <summary>
	/// Values double as indices into enumMap and loaded, so their order must match enumMap. MAX
	/// equals the count of real achievements (ten) and sizes loaded. INVALID marks ids that match
	/// no entry.
	/// </summary>
	public enum AchievementEnum {
		INVALID = -1,
		FinishWeek1,
		FinishWeek2,
		FinishWeek3,
		FinishPartEnd,
		FinishFullEnd,
		AllThumbs,
        EcoFriendly,
		Persistent,
		DVDCorner,
        YaBlewIt,
		MAX
	}
    /// <summary>
    /// The string at index i is the platform id for enum value i. Adding an achievement needs an
    /// enum member before MAX and an entry here at the same position.
    /// </summary>
    public static readonly string[] enumMap = {
		"ACHIEVEMENT_ID_FINISH_WEEK_1",
		"ACHIEVEMENT_ID_FINISH_WEEK_2",
		"ACHIEVEMENT_ID_FINISH_WEEK_3",
		"ACHIEVEMENT_ID_FINISH_PART_END",
		"ACHIEVEMENT_ID_FINISH_FULL_END",
		"ACHIEVEMENT_ID_ALL_THUMBS",
		"ACHIEVEMENT_ID_ECO_FRIENDLY",
		"ACHIEVEMENT_ID_PERSISTENT",
		"ACHIEVEMENT_ID_DVD_CORNER",
		"ACHIEVEMENT_ID_YA_BLEW_IT"
	};

	/// <summary>
	/// Wraps one IAchievement with game rules. Subclasses treat percentCompleted as a 0 to 100
	/// value. AssignProgress scales to percent, and callers of UpdateProgress pass percentages.
	/// </summary>
	public abstract class AchievementHolder {
		public AchievementEnum enumID = AchievementEnum.INVALID;
		protected IAchievement achievement;
		/// <summary>
		/// Set when progress rose locally but has not been accepted by the platform. Report sends
		/// only while it is set, and only a successful callback clears it.
		/// </summary>
		protected bool isDirty;

		/// <summary>
		/// An unknown id is logged but still gets a record, with enumID left INVALID. The record
		/// starts at zero until ProcessLoadedAchievements swaps in the platform's copy through the
		/// Achievement setter.
		/// </summary>
		public AchievementHolder(string id) {
			enumID = StrToEnum(id);
			if (enumID == AchievementEnum.INVALID) {
				GameStateManager.LogError("Attempting to create unknown achievement, " + id + "!", null);
			}
			achievement = Social.CreateAchievement();
			achievement.id = id;
			achievement.percentCompleted = 0d;
		}
		public IAchievement Achievement {
			get { return achievement; }
			// OnAchievementChanged runs before the swap, so subclasses can reset state tied to the
			// old record.
			set { OnAchievementChanged(value); achievement = value; }
		}
		public virtual int GetProgressCount() {
			return achievement.percentCompleted >= 1d ? 1 : 0;
		}
		public virtual int GetMaxCount() {
			return 1;
		}
		public virtual bool IsStat() {
			return false;
		}
		public abstract bool IsHidden();
		public abstract bool IsUnlocked();
		/// <summary>
		/// Only raises progress, and only by more than 0.1 points. For example, 50 to 50.05 is
		/// ignored, 50 to 60 is stored and marks the holder dirty, and lower values never replace
		/// higher ones.
		/// </summary>
		protected void UpdateProgress(double newProgress) {
			if (newProgress - achievement.percentCompleted > 0.1d) {
				isDirty = true;
				achievement.percentCompleted = newProgress;
			}
		}
		/// <summary>
		/// Takes a 0 to 1 fraction (0.25 becomes 25) and clears dirty, because the value counts as
		/// already in sync.
		/// </summary>
		public virtual void AssignProgress(float percentComplete) {
			achievement.percentCompleted = (double)percentComplete * 100d;
			isDirty = false;
		}
		/// <summary>
		/// Converts a count to percent of GetMaxCount, so 3 of 10 becomes 30.
		/// </summary>
		public virtual void AssignProgress(int progress) {
			achievement.percentCompleted = (double)progress / (double)GetMaxCount() * 100d;
			isDirty = false;
		}
		public virtual void OnAchievementChanged(IAchievement newAchievement) {}
		public virtual void Report() {
			if (!isDirty || achievement == null) { return; }
			// ReportProgress is asynchronous. A failure leaves isDirty set so the next Submit
			// tries again, and the log line after this call runs before the result is known.
			achievement.ReportProgress(result => {
				if (result == false) {
					GameStateManager.LogWarning("Unable to report progress for achievement [" + achievement.id + ":" + achievement.percentCompleted + "].", null);
				} else {
					GameStateManager.Log("Reported progress for achievement [" + achievement.id + ":" + achievement.percentCompleted + "].", null);
					isDirty = false;
				}
			});
			GameStateManager.Log("Reporting achievement " + GetType().ToString(), null);
		}
		public virtual bool IsVisible() {
			return true;
		}
	}
	/// <summary>
	/// levelIdx is the number of levels needed. Progress comes from the save data's LevelProg, or
	/// from perfect progression for the BadEnding variant.
	/// </summary>
	protected class LevelUnlockedAchievement : AchievementHolder {
		protected int levelIdx = -1;
		protected GameStateManager.UnlockedCutscenesEnum cutsceneEnum;
		public LevelUnlockedAchievement(string id, int idx) : base(id) {
			levelIdx = idx;
			cutsceneEnum = GameStateManager.UnlockedCutscenesEnum.None;
		}
		public LevelUnlockedAchievement(string id, int idx, GameStateManager.UnlockedCutscenesEnum cutscene) : base(id) {
			levelIdx = idx;
			cutsceneEnum = cutscene;
		}
		public override bool IsStat() {
			return true;
		}
		public override int GetProgressCount() {
			if (levelIdx >= 0) {
				int levelsDone = GameStateManager.Get().saveData.LevelProg;
				if (enumID == AchievementEnum.FinishFullEnd) {
					levelsDone = GameStateManager.Get().saveData.GetPerfectProgression();
				}
				// Takes the larger of two counts: save-data levels clamped to levelIdx, and the
				// platform percent turned into levels. With levelIdx 10, LevelProg 4 and 60
				// percent, the result is max(4, 6) = 6.
				return Mathf.Max(Mathf.Clamp(levelsDone, 0, levelIdx), Mathf.RoundToInt(levelIdx * (float)(achievement.percentCompleted / 100d)));
			}
			return 0;
		}
		public override int GetMaxCount() {
			return Mathf.Max(levelIdx, 0);
		}
		public override void Report() {
			// The levelIdx > 0 check guards the division. For example, LevelProg 3 with levelIdx 5
			// gives a target of 60.
			if (GameStateManager.HasSaveData() && levelIdx > 0) {
				double targetProg = 0d;
				if (cutsceneEnum == GameStateManager.UnlockedCutscenesEnum.BadEnding) {
					targetProg = ((double)GameStateManager.Get().saveData.GetPerfectProgression() / (double)levelIdx) * 100d;
				} else {
					targetProg = ((double)GameStateManager.Get().saveData.LevelProg / (double)levelIdx) * 100d;
				}
				UpdateProgress(targetProg);
			}
			base.Report();
		}
		public override bool IsHidden() {
			// The full-ending achievement stays hidden until the OkayEnding cutscene is unlocked.
			if (cutsceneEnum == GameStateManager.UnlockedCutscenesEnum.BadEnding) {
				return !GameStateManager.Get().saveData.IsCutsceneUnlocked(GameStateManager.UnlockedCutscenesEnum.OkayEnding);
			}
			return false;
		}
		public override bool IsUnlocked() {
			return GetProgressCount() >= GetMaxCount();
		}
		public override bool IsVisible() {
			// Without save data nothing is visible. Unlocked and OkayEnding achievements show; the
			// BadEnding one shows once OkayEnding is unlocked. Others show within five levels of
			// current progress, so levelIdx 15 appears from LevelProg 10.
			if (GameStateManager.HasSaveData()) {
				if (IsUnlocked() || cutsceneEnum == GameStateManager.UnlockedCutscenesEnum.OkayEnding) {
					return true;
				} else {
					if (cutsceneEnum == GameStateManager.UnlockedCutscenesEnum.BadEnding) {
						return GameStateManager.Get().saveData.IsCutsceneUnlocked(GameStateManager.UnlockedCutscenesEnum.OkayEnding);
					} else {
						int lvlsFromCurrent = levelIdx - GameStateManager.Get().saveData.LevelProg;
						return lvlsFromCurrent <= 5;
					}
				}
			}
			return false;
		}
	}
    /// <summary>
    /// Needs DaysOfNoTrash increments, each worth a tenth. Increments made in this session are
    /// timed so they can be checked against the platform's last report date.
    /// </summary>
    protected class EcoFriendlyAchievement : AchievementHolder {
        /// <summary>
        /// Timestamps of streak increments made since launch; only those later than the platform's
        /// last report date and not yet folded into percentCompleted count, so progress already
        /// reported is not added twice.
        /// </summary>
        protected List<DateTime> unlocksThisSession = new List<DateTime>();
        // Unlocks that Increment has folded into this achievement's percentCompleted.
        int folded;
        const int DaysOfNoTrash = 10;

		public EcoFriendlyAchievement(string id) : base(id) {
            unlocksThisSession.Clear();
		}
		public override bool IsStat() {
            return true;
		}
		public override int GetProgressCount() {
			return (int)Math.Round(GetCurrentProgress() * DaysOfNoTrash);
		}
		public override int GetMaxCount() {
			return DaysOfNoTrash;
		}
        public void Increment() {
            // When a record exists, Increment folds pending unlocks into percentCompleted. It then
            // marks every recorded unlock as folded so GetCurrentProgress does not count them
            // again. From 30 percent, one new unlock gives 0.4, which stores 40.
            unlocksThisSession.Add(DateTime.Now);
            if (achievement != null) {
                UpdateProgress(GetCurrentProgress() * 100d);
                folded = unlocksThisSession.Count;
            }
        }
        public override void OnAchievementChanged(IAchievement newAchievement) {
            // The platform's achievement holds none of the folds made into the old one.
            folded = 0;
        }
        /// <summary>
        /// Returns a 0 to 1 fraction: the stored percent over 100, plus a tenth for each unfolded
        /// unlock newer than lastReportedDate, clamped to 1. For example, 90 percent with two such
        /// unlocks gives 1.1, clamped to 1.
        /// </summary>
        protected float GetCurrentProgress() {
            float additionalUnlocks = 0f;
            for (int a = folded; a < unlocksThisSession.Count; a++) {
                if (DateTime.Compare(achievement.lastReportedDate, unlocksThisSession[a]) < 0) {
                    additionalUnlocks++;
                }
            }
            return Mathf.Clamp01((float)achievement.percentCompleted / 100f + (additionalUnlocks / (float)DaysOfNoTrash));
        }
        public override bool IsHidden() {
            return false;
        }
        public override bool IsUnlocked() {
            return GetCurrentProgress() >= 1f;
        }
	}
	/// <summary>
	/// A one-shot flag, always hidden. Trigger returns true only the first time, so a caller
	/// submits once for the holder's lifetime.
	/// </summary>
	protected class TriggeredAchievement : AchievementHolder {
        private bool triggered = false;

		public TriggeredAchievement(string id) : base(id) { }
		public override int GetProgressCount() {
			return IsUnlocked() ? 1 : 0;
		}
        public bool Trigger() {
            if (triggered) { return false; }
            triggered = true;
            return true;
        }
		public override void Report() {
            // Pushes progress to 100 once triggered. UpdateProgress ignores this when the record
            // is already at 100.
            if (triggered) { UpdateProgress(100d); }
            base.Report();
		}
        public override bool IsHidden() {
            return true;
        }
        public override bool IsUnlocked() {
            return achievement.percentCompleted >= 100d || triggered;
        }
	}
	protected class ThumbsAchievement : AchievementHolder {
		public ThumbsAchievement(string id) : base(id) { }
		public override int GetProgressCount() {
			// Uses the larger of the platform fraction and the save data's arms progression,
			// scaled by Arm.MAX_ARMS. A fraction of 0.5 gives half of MAX_ARMS, rounded.
			var armsFraction = (float)(achievement.percentCompleted / 100d);
			if (GameStateManager.HasSaveData()) {
				armsFraction = Mathf.Max(armsFraction, GameStateManager.Get().saveData.GetArmsProgression());
			}
			return Mathf.RoundToInt(armsFraction * Arm.MAX_ARMS);
		}
		public override int GetMaxCount() {
			return Arm.MAX_ARMS;
		}
		public override void Report() {
			if (GameStateManager.Get() != null && GameStateManager.Get().saveData != null) {
				UpdateProgress(GameStateManager.Get().saveData.GetArmsProgression() * 100d);
			}
			base.Report();
		}
		public override bool IsUnlocked() {
			return GameStateManager.Get().saveData.GetArmsProgression() >= 1f || achievement.percentCompleted >= 100d;
		}
		public override bool IsHidden() {
			return false;
		}
	}

	/// <summary>
	/// Indexed by the enum's integer and filled in Start. Lookups before Start find no array.
	/// </summary>
	private AchievementHolder[] loaded = null;

	/// <summary>
	/// A linear search with string equality. An id that matches no entry returns INVALID.
	/// </summary>
	public static AchievementEnum StrToEnum(string id) {
		for (int a = 0; a < enumMap.Length; ++a) {
			if (enumMap[a].Equals(id)) { return (AchievementEnum)a;}
		}
		return AchievementEnum.INVALID;
	}
	public static string EnumToStr(AchievementEnum id) {
		// INVALID, MAX and any other out-of-range value give an empty string.
		if ((int)id > -1 && (int)id < enumMap.Length ) { return enumMap[((int)id)]; }
		return string.Empty;
	}
	/// <summary>
	/// The three week achievements and the part ending share the "levelDone" stat key. Achievements
	/// without a stat get an empty string.
	/// </summary>
	public static string EnumToStatStr(AchievementEnum id) {
		switch(id) {
		case AchievementEnum.FinishWeek1:
		case AchievementEnum.FinishWeek2:
		case AchievementEnum.FinishWeek3:
		case AchievementEnum.FinishPartEnd:
			return "levelDone";
		case AchievementEnum.FinishFullEnd:
			return "levelPerfect";
        case AchievementEnum.EcoFriendly:
			return "levelEco";
		default:
			return string.Empty;
		}
	}
	/// <summary>
	/// Level thresholds are 5, 10, 15 and 20. Both ending achievements need 20 levels and are told
	/// apart by their cutscene. Values with no case, such as INVALID or MAX, yield null.
	/// </summary>
	protected static AchievementHolder GetAchievementHolder(AchievementEnum id) {
		var strid = EnumToStr(id);
		AchievementHolder holder = null;
		switch (id) {
		case AchievementEnum.FinishWeek1:
			holder = new LevelUnlockedAchievement(strid, 5);
			break;
		case AchievementEnum.FinishWeek2:
			holder = new LevelUnlockedAchievement(strid, 10);
			break;
		case AchievementEnum.FinishWeek3:
			holder = new LevelUnlockedAchievement(strid, 15);
			break;
		case AchievementEnum.FinishPartEnd:
			holder = new LevelUnlockedAchievement(strid, 20, GameStateManager.UnlockedCutscenesEnum.OkayEnding);
			break;
		case AchievementEnum.FinishFullEnd:
			holder = new LevelUnlockedAchievement(strid, 20, GameStateManager.UnlockedCutscenesEnum.BadEnding);
			break;
		case AchievementEnum.EcoFriendly:
			holder = new EcoFriendlyAchievement(strid);
			break;
		case AchievementEnum.DVDCorner:
			holder = new TriggeredAchievement(strid);
			break;
		case AchievementEnum.Persistent:
			holder = new TriggeredAchievement(strid);
			break;
		case AchievementEnum.AllThumbs:
			holder = new ThumbsAchievement(strid);
			break;
        case AchievementEnum.YaBlewIt:
			holder = new TriggeredAchievement(strid);
		    break;
		default:
			break;
		}
		return holder;
	}
	private void Start() {
		loaded = new AchievementHolder[(int)AchievementEnum.MAX];
		for (int a = 0; a < (int)AchievementEnum.MAX; ++a) {
			if (loaded[a] == null) {
				loaded[a] = GetAchievementHolder((AchievementEnum)a);
			}
		}

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		// Plugin logging is on only in debug builds.
		PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
		PlayGamesPlatform.InitializeInstance(config);
		// Activate makes Play Games the active Social platform, so the later Social calls reach
		// it.
		PlayGamesPlatform.Activate();
	}
	/// <summary>
	/// Handles the user clicking the login button.
	/// </summary>
	public void SignIn() {
        // With no network reachability, sign-in is skipped without any message.
        if (Application.internetReachability != NetworkReachability.NotReachable) {
			Social.localUser.Authenticate(ProcessAuth);
		}
	}
	/// <summary>
	/// Handles signing out the user from the login panel.
	/// </summary>
	protected void SignOut() {
        PlayGamesPlatform.Instance.SignOut();
    }
	/// <summary>
	/// Handles showing the achievements.
	/// </summary>
	public void ShowAchievements() {
		Social.ShowAchievementsUI();
	}
	public AchievementHolder GetAchievement(AchievementEnum id) {
		if (id == AchievementEnum.INVALID) { return null; }
		return loaded[(int)id];
	}
	/// <summary>
	/// Submit the achievements to the social platform.
	/// </summary>
	public void Submit() {
		// Without an authenticated user, no holder reports or recomputes anything.
		if (!Social.localUser.authenticated) { return; }
		for (int a = 0; a < (int)AchievementEnum.MAX; ++a) {
			loaded[a].Report();
		}
	}

	/// <summary>
	/// Raises the process auth event.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private void ProcessAuth(bool success) {
        if (success) {
            GameStateManager.Log("SocialManager - User authenticated");
            // Authentication succeeded, so the platform's stored progress is loaded into the
            // holders.
            Social.LoadAchievements(ProcessLoadedAchievements);
        } else {
            GameStateManager.LogWarning("SocialManager - Failed to authenticate social platform.");
        }
    }
	/// <summary>
	/// Raises the processed loaded achievements event.
	/// </summary>
	/// <param name="achievements">Achievements.</param>
	private void ProcessLoadedAchievements(IAchievement[] achievements) {
		// An empty result is only logged; the loop below then does nothing.
		if (achievements.Length <= 0) {
            GameStateManager.LogWarning("SocialManager - No achievements found");
        }
		for (int a = 0; a < achievements.Length; a++) {
			var enumid = StrToEnum(achievements[a].id);
			if (enumid != AchievementEnum.INVALID) {
				GameStateManager.Log("Assigning achievement \"" + enumid.ToString() + "\" from value " + loaded[(int)enumid].Achievement.percentCompleted + " to " + achievements[a].percentCompleted);
				// The setter runs OnAchievementChanged for the holder; isDirty is left as it was.
				// Records whose ids are not in enumMap are ignored.
				loaded[(int)enumid].Achievement = achievements[a];
			}
		}
	}

    public void TriggerAchievement(AchievementEnum id) {
        // These three ids are the ones built as TriggeredAchievement, so the cast holds. A
        // repeated trigger returns false and skips Submit.
        if (id == AchievementEnum.DVDCorner || id == AchievementEnum.Persistent || id == AchievementEnum.YaBlewIt) {
            var holder = loaded[(int)id] as TriggeredAchievement;
            if (holder.Trigger()) {
                Submit();
            }
        } else {
            GameStateManager.LogError("Could not trigger achievement " + id.ToString() + ": Not a trigger!");
        }
    }

    /// <summary>
    /// Each call adds one increment and submits at once.
    /// </summary>
    public void IncrementEcoAchievement() {
        var holder = loaded[(int)AchievementEnum.EcoFriendly] as EcoFriendlyAchievement;
        if (holder != null) {
            holder.Increment();
            Submit();
        }
    }
}
