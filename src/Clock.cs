/*
 * Drives a clock hand from the game's normalized time through a PID controller and plays countdown
 * and end-of-game sounds. The PID reads the visible progression, aims at a target stepped in
 * sixtieths, and writes back through SetProgression; Update then turns that value into the hand's
 * angle about the chosen axis. OnEnable resets the progression and controller, Start subscribes to
 * game state changes, and Update also plays a tick for each of the last five whole seconds.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
    public enum Axis
    {
        XAxis,
        YAxis,
        ZAxis
    }

    public Transform hand;

    [SerializeField]
    [Range(0f, 360f)]
    protected float startingRotation = 180f;
    [SerializeField]
    protected PID.InitParams pidParams = new PID.InitParams();
    protected int prevSecondsRemaining = 0;
    [SerializeField]
    protected Axis axis = Axis.ZAxis;
    public bool flipDirection = false;
    PID _controller = null;
    float progression = 0f;

    public AudioClip countDownSound;
    public AudioClip endOfGameSound = null;
    public AudioClip earlyEndOfGameSound = null;
    public AudioSource source = null;

    /// <summary>
    /// Built lazily on first use with the three progression delegates; in debug builds each later
    /// access re-applies pidParams.
    /// </summary>
    PID Controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = new PID(pidParams, GetVisibleProgression, GetTargetProgression, SetProgression);
            }
            else if (Debug.isDebugBuild)
            {
                _controller.Reassign(pidParams, null, null, null);
            }
            return _controller;
        }
    }

    private Vector3 axisVec
    {
        get
        {
            switch (axis)
            {
                case Axis.XAxis: return Vector3.right;
                case Axis.YAxis: return Vector3.up;
                case Axis.ZAxis: default: return Vector3.forward;
            }
        }
    }

    public void OnGameStateChanged()
    {
        if (!isActiveAndEnabled || source == null || endOfGameSound == null || GameStateManager.Get() == null)
            return;
        if (GameStateManager.IsInGameResults() && source != null)
        {
            source.Stop();
            if ((GameStateManager.Get().HasTimeRanOut()) && (endOfGameSound != null))
            {
                source.volume = GameStateManager.GetGlobalSfxVolume();
                source.clip = endOfGameSound;
                source.Play();
            }
            // If time ran out and the terminals are also full, this clip replaces the one started
            // above.
            if ((GameStateManager.Get().AreTerminalsFull()) && (earlyEndOfGameSound != null))
            {
                source.volume = GameStateManager.GetGlobalSfxVolume();
                source.clip = earlyEndOfGameSound;
                source.Play();
            }
        }
    }

    private float GetVisibleProgression()
    {
        return progression;
    }

    private float GetTargetProgression()
    {
        // Steps in 6 degree ticks: TimeNormalized 0.5 gives floor(30) * 6 = 180, and 0.51 gives
        // floor(30.6) * 6 = 180 as well.
        return Mathf.FloorToInt(GameStateManager.Get().TimeNormalized * 60f) * 6f;
    }

    private void SetProgression(float value)
    {
        progression = value;
    }

    private void Start()
    {
        GameStateManager.RegisterOnGameStateChangeCallback(OnGameStateChanged);
    }

	private void OnEnable()
    {
        // int.MaxValue can't match a real count of seconds, so the first Update records the
        // current second.
        prevSecondsRemaining = int.MaxValue;
        progression = 0f;
        Controller.Reset();
	}

	private void Update()
    {
        if (GameStateManager.Get() == null)
            return;
        Controller.Compute();
        if (hand != null)
        {
            // Angle is progression, negated when flipDirection is set, plus startingRotation:
            // progression 90 flipped from 180 gives 90 degrees.
            hand.localEulerAngles = axisVec * ((GetVisibleProgression() * (flipDirection ? -1f : 1f)) + startingRotation);
        }

        if ( (source != null) && (GameStateManager.Get().IsOOBELevel == false) )
        {
            int secondsRemaining = Mathf.FloorToInt(GameStateManager.Get().TimeRemaining);
            if (prevSecondsRemaining != secondsRemaining)
            {
                prevSecondsRemaining = secondsRemaining;

                // Fires once per change of whole seconds, for 4 down to 0, so at most five ticks.
                if ((secondsRemaining >= 0) && (secondsRemaining < 5) && (countDownSound != null))
                {
                    source.volume = GameStateManager.GetGlobalSfxVolume();
                    source.clip = countDownSound;
                    source.Play();
                }
            }
        }
    }
}
