/*
 * Fades a row of lights in time with a semiquaver Beat and the game ticker. Start creates the
 * Beat, so Play and Stop, which register it with the Metronome and unregister it, need Start to
 * have run first. Each frame Update sets every light's alpha from FrameFunc and keeps its colour
 * white.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimingLights : MonoBehaviour {

    private Metronome.Beat speedManagerTicker;

    public Image[] lights;

	void Start () {
	    if(speedManagerTicker == null)
            speedManagerTicker = new Metronome.Beat("TimingLights", Metronome.Rhythm.Semiquaver, Metronome.Rhythm.Semiquaver);
	}

    float FrameFunc(int i)
    {
        // Example: a normalized time of 0.5 gives timeLeft 4. Lights from index 2 up are bright,
        // and since 4 is even they get half the Beat's remaining time plus 0.5. Dim lights get a
        // tenth of half the remaining time.
        var timeLeft = GameStateManager.GetTicker().GetNormalizedTimeUntilTransition() * 8.0f;
        if (timeLeft > 0)
        {
            bool bright = (i >= Mathf.FloorToInt(timeLeft / 2) && Mathf.FloorToInt(timeLeft / 2) >= 0);
            return (bright ? 1.0f : 0.1f) * (Mathf.FloorToInt(timeLeft) % 2 == 1 ? speedManagerTicker.GetRemainingTime() / 2 : (speedManagerTicker.GetRemainingTime() / 2) + (bright ? 0.5f : 0));
        }
        // With no time left, every light gets the same dim value, lowered by 0.5 inside the
        // bracket on odd tick totals.
        return 0.100f * (GameStateManager.GetTicker().TicksTotal % 2 == 0 ? speedManagerTicker.GetRemainingTime() / 2 : speedManagerTicker.GetRemainingTime() / 2 - 0.5f);
    }

    public void Play()
    {
        speedManagerTicker.RegisterWithMetronome();
    }

    public void Stop()
    {
        speedManagerTicker.UnregisterWithMetronome();
    }

	// Update is called once per frame
	void Update () {
        // An empty lights array leaves nothing to update.
        if (lights.Length <= 0)
            return;

        Color color = Color.white;
        for (int i = 0; i < lights.Length; ++i)
        {
            color.a = FrameFunc(i);
            lights[i].color = color;
        }
	}
}
