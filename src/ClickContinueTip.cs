/*
 * Fades a text label in once the cutscene is ready for the next page and no click or touch has
 * come for a while.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickContinueTip : MonoBehaviour {
    public GameStates.FECutscene cutsceneState;
    public Text target;
    public float delay = 2.5f;
    public float duration = 1.5f;

    private float timer;
    private Color cachedColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    private void OnEnable()
    {
        timer = 0.0f;
        cachedColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        target.color = cachedColor;
    }

    #region MONO BEHAVIOR
    private void Update()
    {
        if (null == target || null == cutsceneState || null == cutsceneState.CSM) {
            return;
        }

        if (cutsceneState.CSM.ReadyForNextPage() && !Input.GetMouseButtonDown(0) && Input.touchCount <= 0) {
            timer += Time.deltaTime;
        } else {
            timer = 0.0f;
        }

        // With delay 2.5 and duration 1.5, a timer of 3.25 gives alpha 0.75 / 1.5 = 0.5, and the
        // label is fully shown at 4.0 seconds.
        cachedColor.a = Mathf.Clamp01((timer - delay) / duration);
        target.color = cachedColor;
    }
    #endregion
}
