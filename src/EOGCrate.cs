/*
 * Runs one pooled results crate from closed to open and back to its pool state. Assigning Record
 * looks up the widget prefab by name and copies its sprite into the reveal image. Open starts a
 * coroutine that squashes and stretches the crate and then hides the crate image. It then shows
 * the contents, tells listeners whether the record succeeded, plays matching sound and particles,
 * and notifies the results state. OnSpawn and OnRecycle return the visuals to the closed look.
 * RecycleWhenYouCan waits for the result particles to finish before returning the object to its
 * pool.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
public class EOGCrate : PooledMonoBehaviour
{
    [SerializeField]
    protected RectTransform rectXform;

    public enum CrateState { CLOSED = 0, OPENING = 1, OPEN = 2 }

    private GameStates.IGResults.WidgetRecord myRecord;

    private SpriteRenderer widgetSprite;

    [SerializeField]
    protected Image crateSprite;
    [SerializeField]
    protected Image spritePOI;

    [SerializeField]
    protected ParticleSystem posEmitter;

    [SerializeField]
    protected ParticleSystem negEmitter;

    [SerializeField]
    protected AudioClip successClip;

    [SerializeField]
    protected AudioClip failClip;

    /// <summary>
    /// Set to OPENING and OPEN by the opening coroutine and back to CLOSED by OnSpawn.
    /// </summary>
    protected CrateState state;

    public TrailRenderer trail;

    public ParticleSystem sparksEmitter;

    public float openingAnimationTime = 1.0f;
    public float maxBounce = 1.25f;
    public float squashCoeff = 0.25f;

    public RectTransform RectXform
    {
        get
        {
            if (rectXform == null)
            {
                rectXform = GetComponent<RectTransform>();
            }
            return rectXform;
        }
    }

    public GameStates.IGResults.WidgetRecord Record
    {
        get
        {
            return myRecord;
        }
        // Resolves the record's WidgetName to a prefab, takes the SpriteRenderer exposed by its
        // Conveyable component and copies that sprite into spritePOI. If the record is null, the
        // prefab is missing or there is no sprite or POI image, the cached widgetSprite and the
        // POI sprite are both cleared. OpeningThread then treats the crate as having no contents.
        set
        {
            myRecord = value;
            bool assigned = false;
            if (myRecord != null)
            {
                GameObject widgetPrefab = ResourceManager.Get().FindPrefab<GameObject>(myRecord.WidgetName);
                if (widgetPrefab != null)
                {
                    Conveyable widget = widgetPrefab.GetComponent<Conveyable>();
                    widgetSprite = widget.MySprite;
                    if (widgetSprite != null && spritePOI != null)
                    {
                        spritePOI.sprite = widgetSprite.sprite;
                        assigned = true;
                    }
                }
            }

            if (!assigned)
            {
                widgetSprite = null;
                if (spritePOI != null)
                {
                    spritePOI.sprite = null;
                }
            }
        }
    }

    // The Opening thread
    private IEnumerator OpeningThread(float mult = 1.0f)
    {
        state = CrateState.OPENING;
        float timer = 0.0f;
        Vector3 scale = new Vector3();
        float widthBulge;
        // The first phase runs for openingAnimationTime scaled seconds, divided by mult. The width
        // bulge is zero at both ends and peaks at the midpoint, so with T = 1 and squashCoeff 0.25
        // the x scale reaches 1.25 at t = 0.5. The height is eased with QuintBackIn between 1 and
        // maxBounce.
        while (timer <= openingAnimationTime)
        {
            widthBulge = Mathf.Sin(Mathf.PI * timer / openingAnimationTime) * squashCoeff;
            scale.Set(1.0f + widthBulge,
                        Ease.QuintBackIn(timer, 1.0f, maxBounce, openingAnimationTime),
                        1.0f);
            transform.localScale = scale;
            yield return null;
            // The timer advances after the yield, so the first frame is drawn at t = 0. A larger
            // mult shortens both phases; mult 2 halves them.
            timer += Time.deltaTime * mult;
        }
        transform.localScale.Set(1.0f, 1.5f, 1.0f);

        // Show the content inside
        Screenshake.ShakeMain(Screenshake.ShakeDir.RAND, 0.2f, 0.01f);
        crateSprite.enabled = false;
        // Contents are shown only when both a record and its sprite resolved. Otherwise
        // development builds pick a random outcome, so the animation can still be checked, and
        // release builds report failure.
        if (Record != null && widgetSprite != null)
        {
            if (spritePOI != null)
            {
                spritePOI.enabled = true;
            }
            else
            {
                Debug.LogWarning("No SpritePOI assigned!  Not showing contents of crate...", gameObject);
            }
            gameObject.BroadcastMessage("AssignCrateStateListener", Record.IsSuccess(), SendMessageOptions.DontRequireReceiver);
            PlaySoundAndEffects(Record.IsSuccess());
        }
        else if (Debug.isDebugBuild)
        {
            Debug.LogWarning("No " + (Record == null ? "Record" : "widgetSprite") + " assigned!  Just using a random value.", gameObject);

            bool isSuccess = UnityEngine.Random.value > 0.5f;
            gameObject.BroadcastMessage("AssignCrateStateListener", isSuccess, SendMessageOptions.DontRequireReceiver);

            PlaySoundAndEffects(isSuccess);
        }
        else
        {
            gameObject.BroadcastMessage("AssignCrateStateListener", false, SendMessageOptions.DontRequireReceiver);

            PlaySoundAndEffects(false);
        }

        // Runs after the outcome has been broadcast and the effects started, so the results state
        // sees the crate already revealed.
        GameStates.IGResults.Get().OnCrateOpen(this);

        // The settle phase lasts a third of the opening time, for example 0.333 s when T = 1, and
        // eases the height from 1.5 back to 1.
        float fraction = openingAnimationTime / 3.0f;
        timer = 0.0f;
        while (timer <= fraction)
        {
            scale.Set(1.0f, Mathf.Lerp(1.5f, 1.0f, timer / fraction), 1.0f);
            transform.localScale = scale;
            yield return null;
            timer += Time.deltaTime * mult;
        }

        transform.localScale = Vector3.one;
        state = CrateState.OPEN;
    }

    public void TriggerSparks()
    {
        if (sparksEmitter != null)
        {
            sparksEmitter.Play();
        }
    }

    public void SetTrailEnabled(bool value)
    {
        if (trail && value != trail.enabled)
        {
            trail.enabled = value;
        }
    }

    /// <summary>
    /// An unassigned emitter counts as finished, so a crate with no emitters can be recycled at
    /// once.
    /// </summary>
    public bool CanRecycle()
    {
        return (posEmitter != null ? !posEmitter.isPlaying : true) && (negEmitter != null ? !negEmitter.isPlaying : true);
    }

    public void PlaySoundAndEffects(bool isSuccess)
    {
        // A missing success or failure clip only skips the sound; the particles still play, as they
        // do without an AudioSource.
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.Stop();
            source.volume = GameStateManager.GetGlobalSfxVolume();

            AudioClip toPlay = null;
            if (isSuccess && successClip != null)
            {
                toPlay = successClip;
            }
            else if (!isSuccess && failClip != null)
            {
                toPlay = failClip;
            }
            else
            {
                Debug.LogWarning("Crate is missing a sound for " + (isSuccess ? "Success" : "Failure") + "!");
            }

            if (toPlay != null)
            {
                source.clip = toPlay;
                source.Play();
            }
        }

        if (isSuccess)
        {
            if (posEmitter)
            {
                posEmitter.Play();
            }
        }
        else
        {
            if (negEmitter)
            {
                negEmitter.Play();
            }
        }
    }

    /// <summary>
    /// Stopping all coroutines first means a second Open restarts the animation from the beginning.
    /// It also cancels a pending RecycleWhenYouCan wait.
    /// </summary>
    public void Open(float mult)
    {
        StopAllCoroutines();
        StartCoroutine(OpeningThread(mult));
    }

    /// <summary>
    /// Puts a reused crate back into the closed look. It stops and clears leftover result
    /// particles, tells child listeners to reset, restores unit scale, shows the crate image and
    /// hides the contents.
    /// </summary>
    public override void OnSpawn()
    {
        state = CrateState.CLOSED;

        if (posEmitter && posEmitter.isPlaying)
        {
            posEmitter.Clear();
            posEmitter.Stop();
        }

        if (negEmitter && negEmitter.isPlaying)
        {
            negEmitter.Clear();
            negEmitter.Stop();
        }

        gameObject.BroadcastMessage("ResetCrateStateListener", SendMessageOptions.DontRequireReceiver);

        crateSprite.enabled = true;
        transform.localScale = Vector3.one;
        if (crateSprite)
        {
            crateSprite.enabled = true;
        }

        if (spritePOI)
        {
            spritePOI.enabled = false;
        }
    }

    /// <summary>
    /// Like OnSpawn, an emitter may be left unassigned.
    /// </summary>
    public override void OnRecycle()
    {
        // Stops any opening animation still running so it cannot keep changing a pooled object.
        // Setting Record to null goes through the setter, which also clears the POI sprite.
        StopAllCoroutines();

        if (posEmitter && posEmitter.isPlaying)
        {
            posEmitter.Clear();
            posEmitter.Stop();
        }

        if (negEmitter && negEmitter.isPlaying)
        {
            negEmitter.Clear();
            negEmitter.Stop();
        }

        Record = null;
    }

    /// <summary>
    /// Cancels any running opening animation and then polls CanRecycle once per frame, recycling
    /// only after both result emitters have stopped.
    /// </summary>
    public void RecycleWhenYouCan()
    {
        StopAllCoroutines();
        StartCoroutine(RecycleWhenYouCanThread());
    }

    protected IEnumerator RecycleWhenYouCanThread()
    {
        while (!CanRecycle())
        {
            yield return null;
        }

        this.Recycle();
    }
}
