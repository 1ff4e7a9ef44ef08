/*
 * Animates one shared shutter panel that drops over the screen and lifts off it, along with a
 * black overlay whose alpha follows the shutter. Static LiftDoor and DropDoor set the direction
 * and optionally snap to the end. Update eases the panel each frame using unscaled time. Game
 * state changes tint the shutter to the current level world and add or remove a black crossfade
 * for front-end screens. Start registers the instance that the static calls use.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class EOGShutters : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectXform;

    [SerializeField]
    private AudioSource source;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Image logo;

    /// <summary>
    /// Shared by both directions. While lifting it counts down from upDuration to 0, and while
    /// dropping it counts up from 0 to duration. A direction change keeps the current value.
    /// </summary>
    [SerializeField]
    [ShowOnly]
    protected float timer = 0.0f;

    [SerializeField]
    [ShowOnly]
    protected bool goingUp = false;

    public RawImage darkness;

    public Color bakeryColors = new Color(0.8f, 0.65f, 0.26f);
    public Color groceryColors = new Color(0.8f, 0.65f, 0.26f);
    public Color breweryColors = new Color(0.8f, 0.65f, 0.26f);
    public Color convenienceColors = new Color(0.8f, 0.65f, 0.26f);


    public float duration = 1.0f;
    public float upDuration = 1.0f;

    protected static EOGShutters _instance = null;

    /// <summary>
    /// True while the shutter image is at its normal tint. It keeps each crossfade from being
    /// started more than once in a row.
    /// </summary>
    private bool crossfadeMutex = true;

    [SerializeField]
    private float EOGCrossFadeTime = 0.5f;

    private Color _cachedColor = default(Color);

    /// <summary>
    /// Up means the lift has finished counting down. Down means the drop has reached its full
    /// duration.
    /// </summary>
    public bool IsUp()
	{
        return goingUp && timer <= 0.0f;
	}

	public bool IsDown()
	{
		return !goingUp && timer >= duration;
	}

    /// <summary>
    /// Falls back to a scene search, logging an error, when the static calls arrive before Start
    /// has registered the instance.
    /// </summary>
    public static EOGShutters Get()
    {
        if (_instance == null)
        { 
            GameStateManager.LogError("EOGShutters instance not assigned!  Doing now...");
            _instance = FindObjectOfType<EOGShutters>();
        }
        return _instance;
    }

    public void OnStateChanged()
    {
        if (!GameStateManager.IsInGameState())
        {
            source.Stop();
        }

        // Before a level, the shutter takes the colour of the current world and shows that world's
        // logo. An unknown world gets black, and a world with no logo hides the logo image.
        if (GameStateManager.IsInPreGame())
        {
            Color shutterColor = Color.white;

            switch(GameStateManager.Get().LevelWorld)
            {
                case GameStateManager.LevelWorldEnum.Bakery:
                        shutterColor = bakeryColors;
                    break;
                case GameStateManager.LevelWorldEnum.Grocery:
                        shutterColor = groceryColors;
                    break;
                case GameStateManager.LevelWorldEnum.Brewery:
                        shutterColor = breweryColors;
                    break;
                case GameStateManager.LevelWorldEnum.Convenience:
                        shutterColor = convenienceColors;
                    break;
                default:
                    shutterColor = Color.black;
                    break;
            }

            image.color = shutterColor;
            logo.sprite = GameStateManager.Get().GetLevelWorldLogo();
            logo.enabled = logo.sprite != null;
        }

        if(GameStateManager.IsInFEState())
        {
            if(crossfadeMutex)
            {
                // CrossFadeColor tints on top of image.color. This fades the shutter to black on
                // front-end screens and back to white elsewhere without changing the world colour.
                image.CrossFadeColor(Color.black, EOGCrossFadeTime, true, false);
                crossfadeMutex = false;
            }
        }
        else
        {
			if (!crossfadeMutex)
			{
                image.CrossFadeColor(Color.white, EOGCrossFadeTime, true, false);
                crossfadeMutex = true;
            }
        }
    }

    public void Start()
    {
        _instance = this;

        timer = 0.0f;
        // The starting position is 100 units above a full-height drop below the origin.
        rectXform.anchoredPosition = new Vector2(0.0f, -rectXform.rect.height + 100.0f);

        GameStateManager.RegisterOnGameStateChangeCallback(OnStateChanged);
    }

    /// <summary>
    /// Without force, the lift sound plays and the timer jumps to upDuration only if the shutter
    /// was not already lifting and a game is in progress. With force, the timer is set to 0 and the
    /// up position is applied at once. In every case the direction becomes up.
    /// </summary>
    public static void LiftDoor(bool force = false)
	{
        if (Get() == null)
            return;

		if(force)
        {
            // Already raised?
            if(!Get().IsUp())
            {
                Get().timer = 0;
                Get().ForceUpdate();
            }
        }
        else
        {
            if(Get().goingUp == false && GameStateManager.IsInGameState())
            {
	            Get().source.volume = GameStateManager.GetGlobalSfxVolume();
                Get().source.pitch = 1.0f;
                Get().source.Play();
                Get().timer = Get().upDuration;
            }
        }

        Get().goingUp = true ;
	}

    /// <summary>
    /// The drop does not reset the timer. Update counts it up from wherever it is, so a drop that
    /// starts right after a finished lift runs for the full duration. The drop sound plays at
    /// double pitch.
    /// </summary>
    public static void DropDoor(bool force = false)
    {
        if (Get() == null)
            return;

        if(force)
        {
            // Already dropped?
            if(!Get().IsDown())
            {
                Get().timer = Get().duration;
                Get().ForceUpdate();
            }
        }
        else if(Get().goingUp && GameStateManager.IsInGameState())
        {
			Get().source.volume = GameStateManager.GetGlobalSfxVolume();
			Get().source.pitch = 2.0f;
			Get().source.Play();
        }

		Get().goingUp = false;
    }

    private void Update()
    {
        if(goingUp)
        {
            if(timer > 0.0f)
            {
                // Step runs from 1 at the start of a lift to 0 at the end, moving the panel from
                // the origin to one full height up while the overlay alpha fades the same way.
                float step = Ease.CubicEaseIn(timer / upDuration);
                rectXform.anchoredPosition = new Vector2(0.0f, Mathf.LerpUnclamped(rectXform.rect.height, 0.0f, step));

                _cachedColor = Color.black;
                _cachedColor.a = step;

                timer = Mathf.Clamp(timer - Time.unscaledDeltaTime, 0.0f, upDuration);

                // The clamp lands the timer exactly on the end value, so on the final frame the
                // panel, overlay and sound are set to their end state.
                if (Mathf.Approximately(timer, 0.0f))
                {
                    source.Stop();
                    rectXform.anchoredPosition = new Vector2(0.0f, rectXform.rect.height);
                    _cachedColor.a = 0.0f;
                }

				darkness.color = _cachedColor;
			}
        }
        else
        {
            if(timer < duration)
            {
                // Bounce easing on the way down makes the shutter rebound at the bottom. For
                // example, when timer/duration reaches 1 the panel sits at y = 0 and the overlay
                // becomes fully opaque.
                float step = Ease.BounceEaseOut(timer / duration);
                rectXform.anchoredPosition = new Vector2(0.0f, Mathf.LerpUnclamped(rectXform.rect.height, 0.0f, step));

				_cachedColor = Color.black;
				_cachedColor.a = step;

				timer = Mathf.Clamp(timer + Time.unscaledDeltaTime, 0.0f, duration);

                if (Mathf.Approximately(timer, duration))
                {
                    source.Stop();
                    rectXform.anchoredPosition = new Vector2(0.0f, 0.0f);
                    _cachedColor.a = 1.0f;

                }

                darkness.color = _cachedColor;
			}
        }
    }

    /// <summary>
    /// Snaps to an end position without animating. A step of 1 or more gives the down pose and a
    /// step of 0 or less gives the up pose. Only the overlay's alpha is changed, and its colour
    /// keeps whatever Update last set.
    /// </summary>
    private void ForceUpdate()
    {
        source.Stop();
        float step = Ease.BounceEaseOut(timer / duration);
        if(step >= 1.0f)
        {
            rectXform.anchoredPosition = new Vector2(0.0f, 0.0f);
            _cachedColor.a = 1.0f;
            darkness.color = _cachedColor;
        }
        else if(step <= 0.0f)
        {
            rectXform.anchoredPosition = new Vector2(0.0f, rectXform.rect.height);
            _cachedColor.a = 0.0f;
            darkness.color = _cachedColor;
        }
    }
}
