using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameStates
{
    /// <summary>
    /// The end-of-shift state. On entry it saves and reports the shift, shows the results screen,
    /// sends one crate per delivered widget down the belt, has the failed ones thrown away, then
    /// lets the boss stamp the result and the hero pose for it.
    /// </summary>
    public class IGResults : MonoBehaviour
    {
        [System.Serializable]
        public class WidgetRecord
        {
            public string widgetName;
            public bool success;

            public string WidgetName { get { return widgetName; } }

            public bool IsSuccess()
            {
                return success;
            }
        }

        // A terminal of the level: the widget it takes, how many crates it holds and how many of
        // them must be good.
        [System.Serializable]
        public class Terminal
        {
            public string widgetName;
            public int maxCount;
            public int quota;
        }

        private static IGResults _instance = null;

        public GameObject screen;
        public EOGBeltAnimator belt;
        public BossPoses boss;
        public WinLosePoses poses;
        public string cratePrefabName = "EOGCrate";
        // The crate prefab, set by the scene; registered under cratePrefabName.
        public GameObject cratePrefab;
        public Terminal[] terminals = new Terminal[0];
        public List<WidgetRecord> records = new List<WidgetRecord>();

        private int openedCount = 0;
        private int trashedCount = 0;

        public static IGResults Get()
        {
            return _instance;
        }

        private void Awake()
        {
            _instance = this;
            ResourceManager.Get().Add(cratePrefabName, "EOG", cratePrefab);
        }

        private void Start()
        {
            GameStateManager.RegisterOnGameStateChangeCallback(OnGameStateChanged);
        }

        private void OnGameStateChanged()
        {
            StopAllCoroutines();
            // A new shift starts with no records.
            if (GameStateManager.IsInPreGame())
            {
                records.Clear();
            }
            if (screen != null)
            {
                screen.SetActive(GameStateManager.IsInGameResults());
            }
            if (GameStateManager.IsInGameResults())
            {
                StartCoroutine(ResultsThread());
            }
        }

        public Terminal GetTerminalForWidgetIdx(int idx)
        {
            return idx >= 0 && idx < terminals.Length ? terminals[idx] : null;
        }

        public int GetMaxCountForWidget(int idx)
        {
            return terminals[idx].maxCount;
        }

        public int GetQuotaLimitForWidget(int idx)
        {
            return terminals[idx].quota;
        }

        // Crates delivered to a terminal, or only the good ones.
        public int CountRecords(int idx, bool successesOnly)
        {
            int count = 0;
            foreach (WidgetRecord record in records)
            {
                if (record.WidgetName == terminals[idx].widgetName && (record.IsSuccess() || !successesOnly))
                {
                    ++count;
                }
            }
            return count;
        }

        // Won when every terminal got its quota of good crates.
        public bool DidIWin()
        {
            for (int i = 0; i < terminals.Length; ++i)
            {
                if (CountRecords(i, true) < terminals[i].quota)
                {
                    return false;
                }
            }
            return true;
        }

        // Good crates over all the crates the terminals hold; 1 is a great (perfect) shift.
        public float HowWasMyPlaying()
        {
            int good = 0;
            int max = 0;
            for (int i = 0; i < terminals.Length; ++i)
            {
                good += CountRecords(i, true);
                max += terminals[i].maxCount;
            }
            return max > 0 ? good / (float)max : 0.0f;
        }

        public void OnCrateOpen(EOGCrate crate)
        {
            ++openedCount;
        }

        public void OnCough(EOGCrate crate)
        {
            ++trashedCount;
        }

        private IEnumerator ResultsThread()
        {
            GameStateManager gsm = GameStateManager.Get();
            bool won = DidIWin();
            float score = HowWasMyPlaying();
            int failures = records.FindAll(r => !r.IsSuccess()).Count;
            gsm.saveData.SetLevelResult(SaveDataV00.LevelNameToIdx(gsm.levelName), won, score >= 1.0f);
            AnalyticEvents.LevelEnd(gsm.levelName, won, score);
            if (gsm.social != null)
            {
                // A won shift with nothing in the trash is an eco day; either way the
                // achievements hear of the new progress.
                if (won && failures == 0)
                {
                    gsm.social.IncrementEcoAchievement();
                }
                else
                {
                    gsm.social.Submit();
                }
            }

            openedCount = 0;
            trashedCount = 0;
            List<EOGCrate> crates = new List<EOGCrate>();
            foreach (WidgetRecord record in records)
            {
                GameObject go = ResourceManager.Get().Spawn(cratePrefabName);
                EOGCrate crate = go.GetComponent<EOGCrate>();
                crate.Record = record;
                go.transform.SetParent(belt.beltTransform, false);
                // Hidden until the belt sends it out.
                go.SetActive(false);
                crates.Add(crate);
            }
            belt.ShowCrates(crates);

            yield return belt.StartCoroutine(belt.Fire());
            if (belt.HasBadCrates())
            {
                yield return belt.StartCoroutine(belt.CoughItUp());
            }
            // The stamp comes once every crate is open and every bad one is in the can.
            while (openedCount < records.Count || trashedCount < failures)
            {
                yield return null;
            }

            yield return boss.StartCoroutine(boss.StampSequenceThread());
            if (won)
            {
                poses.ShowSuccess(score);
            }
            else
            {
                poses.ShowFailure(score);
            }
        }
    }
}
