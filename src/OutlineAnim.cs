/*
 * Plays a one-shot intro on a UI graphic: after Play, alpha follows alphaCurve while scale and
 * rotation ease from their values at Start to one and identity. Start records the starting
 * transform and colour, and begins playing if isPlaying was already set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class OutlineAnim : MonoBehaviour
{

    protected Vector3 startScale = Vector3.one;
    protected Quaternion startRotation = Quaternion.identity;
    protected Graphic myGraphic;

    public float duration = 0.75f;
    public AnimationCurve alphaCurve = new AnimationCurve();

    [SerializeField]
    protected bool isPlaying = false;
    public float offset = 0f;
    protected float timer = 0f;

    protected Color cachedColor = new Color();

    protected Graphic MyGraphic
    {
        get
        {
            if (myGraphic == null)
                myGraphic = GetComponent<Graphic>();
            return myGraphic;
        }
    }

    public void Play()
    {
        isPlaying = true;
        // Counting down from duration + offset holds t at 0 for the first offset seconds: duration
        // 0.75 and offset 0.25 wait 0.25 s, then animate for 0.75 s.
        timer = duration + offset;
        // Only the alpha is replaced; the graphic's RGB is kept, even before Start has cached it.
        cachedColor = MyGraphic.color;
        cachedColor.a = alphaCurve.Evaluate(0f);
        MyGraphic.color = cachedColor;
    }

    // Use this for initialization
    void Start()
    {
        startScale = transform.localScale;
        startRotation = transform.localRotation;
        cachedColor = MyGraphic.color;

        if (isPlaying)
            Play();
    }

    
    void Update()
    {
        // Stops on a non-positive duration or once the countdown ends; the last frame leaves t at
        // 1.
        if ((duration <= 0) || (timer <= 0) || !isPlaying)
        {
            isPlaying = false;
            return;
        }
        timer -= Time.deltaTime;

        float t = 1f - Mathf.Clamp01(timer / duration);
        cachedColor.a = alphaCurve.Evaluate(t);
        MyGraphic.color = cachedColor;

        transform.localScale = Vector3.Lerp(startScale, Vector3.one, t);
        transform.localRotation = Quaternion.Lerp(startRotation, Quaternion.identity, t);

    }

}
