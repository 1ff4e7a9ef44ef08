/*
 * Runs a timed splash sequence after Play and then loads the Main scene. Each frame Passes tests
 * whether the coming time step crosses a mark, and only one mark fires per frame, checked from the
 * latest down: sound and outlines at 0, the sparkle half a second before the kick, the shape fling
 * and hidden faders half a second before the attack, and faders returning at clearedAtSecond. A
 * click or touch switches to a fade that reuses timer as a countdown over the time left after the
 * clear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashScreenDirector : MonoBehaviour
{
    bool isPlaying = false;
    bool isFading = false;
    public float durationInSeconds = 5.73f;
    public float kickAtSecond = 1.245f;
    public float attackAtSecond = 1.609f;
    public float clearedAtSecond = 4.5f;
    public float timer = 0f;
    public SparkleMask sparkle;
    public Graphic[] faders = new Graphic[0];
    public Fling[] shapes = new Fling[0];
    public GameObject outlinesGO;
    public Image brightness;
    public float maxBrightness = 0.5f;
    public Image logo;
    public Image textOverlap;
    public Image blackout;
    public AudioSource source;
    private float soundVolume;
    Color _cachedBlackoutColor = Color.black;
    public Text debugTimer;

    public void Play()
    {
        isPlaying = true;
    }

    void Start()
    {
        brightness.CrossFadeAlpha(0, 0f, false);
        textOverlap.color = new Color(0.25f, 0.25f, 0.25f, 0f);
        // Reads the SfxVolume key, defaulting to 0.5 and clamped to 0..1, and keeps it as the
        // fade's starting volume.
        soundVolume = Mathf.Clamp01(PlayerPrefs.GetFloat("SfxVolume", 0.5f));
        source.volume = soundVolume;
    }

    private bool Passes(float atSecond)
    {
        float nextTimer = timer + Time.deltaTime;
        // True on the frame whose step covers the mark: timer 1.2 with a 0.1 s step passes 1.245.
        // A mark at 0 fires on the first frame.
        return ((nextTimer > atSecond) && (timer <= atSecond));
    }

    void Update ()
    {
        if (isPlaying == false)
            return;
        if (isFading)
        {
            timer -= Time.deltaTime;
            if (timer > 0f)
            {
                // t runs from 1 to 0 over durationInSeconds - clearedAtSecond, 1.23 s with the
                // defaults, lowering the volume and raising the blackout.
                float t = (timer / (durationInSeconds - clearedAtSecond));
                source.volume = Mathf.Lerp(0f, soundVolume, t);
                _cachedBlackoutColor.a = 1f -t;
                blackout.color = _cachedBlackoutColor;
                return;
            }
            else
            {
                SceneManager.LoadScene("Main");
                return;
            }
        }

        if ((Input.GetMouseButtonUp(0) || (Input.touchCount > 0)))
        {
            isFading = true;
            // Skips the rest of the sequence; the fade branch above runs from the next frame on.
            timer = (durationInSeconds - clearedAtSecond);
            textOverlap.color = Color.clear;
            blackout.CrossFadeAlpha(1f, (durationInSeconds - clearedAtSecond), false);
            _cachedBlackoutColor.a = 0f;
            blackout.color = _cachedBlackoutColor;
            return;
        }

        if (Passes(durationInSeconds))
        {
            SceneManager.LoadScene("Main");
        }
        else if (Passes(clearedAtSecond))
        {
            textOverlap.color = Color.clear;
            for (int i = 0; i < faders.Length; ++i)
            {
                faders[i].CrossFadeAlpha(1f, (durationInSeconds - clearedAtSecond), false);
                faders[i].SendMessage("Hide");
            }
        }
        else if (Passes(attackAtSecond - 0.5f))
        {
            outlinesGO.SetActive(false);
            logo.color = Color.white;
            for (int i = 0; i < faders.Length; ++i)
            {
                faders[i].CrossFadeAlpha(0f, 0.2f, false);
            }
            for (int i = 0; i < shapes.Length; ++i)
            {
                shapes[i].StartAnimating();
            }
            brightness.CrossFadeAlpha(0f, 1f, false);
        }
        else if (Passes(kickAtSecond - 0.5f))
        {
            sparkle.Play();
            
        }
        // near 0 seconds
        else if (Passes(0f))
        {
            outlinesGO.SetActive(true);
            source.Play();
        }

        timer += Time.deltaTime;
        if (timer < clearedAtSecond)
        {
            // Overlap ramps in over kickAtSecond and stays full until attackAtSecond; Color.Lerp
            // clamps the negative values after the drop.
            float fadeT = Mathf.Clamp01(timer / kickAtSecond);
            if (timer >= attackAtSecond)
            {
                // Past the attack the overlap fades out over 0.1 s.
                fadeT = 1f - ((timer - attackAtSecond) / 0.1f);
            }
            textOverlap.color = Color.Lerp(Color.clear, Color.white, fadeT);
        }
        if (debugTimer)
            debugTimer.text = timer.ToString();

    }
}
