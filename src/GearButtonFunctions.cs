/*
 * Drives a gear button that opens the settings overlay on front-end screens and the pause overlay
 * elsewhere. It ignores presses and dims itself while the game is paused, on results, on splash,
 * in credits, in a cutscene or under an overlay.
 */
using UnityEngine;

public class GearButtonFunctions : MonoBehaviour
{
    private CanvasGroup myCanvasGroup;

    private CanvasGroup MyCanvasGroup
    {
        get
        {
            if(myCanvasGroup == null)
            {
                myCanvasGroup = GetComponent<CanvasGroup>();
            }
            return myCanvasGroup;
        }
    }

    private bool GetIsInteractable()
    {
        // Any one of these states or an open overlay makes the button inactive.
        return !GameStateManager.IsInGamePaused() && !GameStateManager.IsInGameResults() && !GameStateManager.IsInSplash() && !GameStateManager.IsInCredits() && !GameStateManager.IsInCutscene() && !GameStateManager.Get().HasOverlay();
    }

    public void OnGearButtonPressed()
    {
        if (!GetIsInteractable())
            return;

        if (GameStateManager.IsInFEState())
        {
            DisplayOLSettings();
        }
        else
        {
            DisplayOLPaused();
        }
    }

    void Start()
    {
        GameStateManager.RegisterOnGameStateChangeCallback(OnGameStateChanged);
    }

    void OnGameStateChanged()
    {
        if(MyCanvasGroup)
        {
            MyCanvasGroup.interactable = GetIsInteractable();

            // Trailer mode, or no game state manager, hides the button completely. Otherwise an
            // inactive button is shown at half alpha.
            if (GameStateManager.Get() == null || GameStateManager.Get().IsTrailerMode)
            {
                MyCanvasGroup.alpha = 0.0f;
            }
            else
            {
                MyCanvasGroup.alpha = GetIsInteractable() ? 1.0f : 0.5f;
            }
        }
    }

    void DisplayOLSettings()
    {
         GameStateManager.Get().PushOverlay("OLSettings", new object[0]);
    }

    void DisplayOLPaused()
    {
        GameStateManager.Get().PushOverlay("OLPaused", new object[0]);
    }
}
