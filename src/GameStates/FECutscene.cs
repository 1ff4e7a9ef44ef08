using UnityEngine;

namespace GameStates
{
    /// <summary>
    /// The front end's cutscene state: on entry its CutsceneManager queues its pages and the
    /// cutscene is unlocked in save data; once every page is shown the front end returns.
    /// </summary>
    public class FECutscene : MonoBehaviour
    {
        public Cutscene.CutsceneManager CSM;
        public GameStateManager.UnlockedCutscenesEnum cutscene = GameStateManager.UnlockedCutscenesEnum.None;
        public Synthedestroyer.SongEnum song = Synthedestroyer.SongEnum.cutscene_armpits;

        private bool playing = false;

        private void Start()
        {
            GameStateManager.RegisterOnGameStateChangeCallback(OnGameStateChanged);
        }

        private void OnGameStateChanged()
        {
            if (GameStateManager.IsInCutscene() && !playing)
            {
                playing = true;
                CSM.AssignCutscenes(CSM.cutscenePackageName, CSM.cutscenePrefabNames);
                AnalyticEvents.CutsceneStart(CSM.cutscenePackageName);
                if (GameStateManager.HasSaveData())
                {
                    GameStateManager.Get().saveData.UnlockCutscene(cutscene);
                }
            }
            else if (!GameStateManager.IsInCutscene() && playing)
            {
                // Left before the end: the rest of the pages are dropped.
                playing = false;
                CSM.Skip();
                CSM.Reset();
            }
        }

        private void Update()
        {
            if (playing && CSM.IsComplete())
            {
                GameStateManager.Get().ChangeState(GameStateManager.GameState.FrontEnd);
            }
        }
    }
}
