/*
 * Shows the current level world's logo on the results screen and hides the image when the world
 * has none.
 */
using UnityEngine;
using UnityEngine.UI;

public class TruckLogo : MonoBehaviour
{
    public Image target;
    private void Start()
    {
        GameStateManager.RegisterOnGameStateChangeCallback(OnGameStateChanged);
        // Called once at start so the logo is right even if the results state was entered before
        // this component registered.
        OnGameStateChanged();
    }

    public void OnGameStateChanged()
    {
        if (GameStateManager.IsInGameResults())
        {
            target.sprite = GameStateManager.Get().GetLevelWorldLogo();
            target.enabled = target.sprite != null;
        }
    }
}
