/*
 * Shows a trash can that fills up as things are thrown away. Each Shake plays a sound, gives a
 * short vertical jolt and advances a counter that picks progressively fuller sprites. Init resets
 * the counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrashCan : MonoBehaviour
{
    public RectTransform xform;
    public Image target;
    public Sprite[] progression = new Sprite[0];
    public float shakeDuration = 0.03f;
    public float shakeMagnitude = 5.0f;
    public int progressMod = 3;

    private float shakeTimer = 0.0f;
    private int progressionIter = 0;

    public AudioSource source;
    /// <summary>
    /// Each access stops the clip and reapplies the global volume, so a new shake restarts the
    /// sound instead of overlapping it.
    /// </summary>
    public AudioSource Source
    {
        get
        {
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }

            if (GameStateManager.Get() != null)
            {
                source.Stop();
                source.volume = GameStateManager.GetGlobalSfxVolume();
            }
            return source;
        }
    }

    public void Init()
    {
        progressionIter = 0;
        shakeTimer = 0.0f;

        UpdateProgression();
    }   

    private void UpdateProgression()
    {
        // Every progressMod shakes moves to the next sprite, and the last sprite is held after
        // that. With progressMod 3, shakes 0–2 show sprite 0 and shakes 3–5 show sprite 1.
        // progression must hold at least one sprite.
        target.sprite = progression[Mathf.Clamp(progressionIter / progressMod, 0, progression.Length - 1)];
    }

    public void Shake()
    {
        shakeTimer = shakeDuration;
        ++progressionIter;

		Source.Play();

		UpdateProgression();
    }

    private void Update()
    {
        if (shakeTimer > 0.0f)
        {
            // Maps a 0..1 eased value to an offset between -shakeMagnitude and +shakeMagnitude.
            // When the timer runs out the can snaps back to y = 0.
            float offset = (Ease.RandomEase(shakeTimer / shakeDuration) * 2.0f - 1.0f) * shakeMagnitude;
            xform.anchoredPosition = new Vector2(0.0f, offset);

            shakeTimer -= Time.unscaledDeltaTime;
            if(shakeTimer <= 0.0f)
            {
                xform.anchoredPosition = new Vector2(0.0f, 0.0f);
            }
        }
    }
}
