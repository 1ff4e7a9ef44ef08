using UnityEngine;

/// <summary>
/// Slides a cutscene item from an offset to where it rests, over duration seconds of unscaled
/// time; the item may continue once the slide has ended.
/// </summary>
public class BaseCutsceneTween : MonoBehaviour {
    public Vector3 fromOffset = new Vector3();
    public float duration = 0.5f;
    public Ease.EaseTypes easeType;

    private Vector3 restPosition;
    private float startTime;

    private void Awake()
    {
        this.restPosition = this.transform.localPosition;
    }

    public void InitTween()
    {
        this.startTime = Time.realtimeSinceStartup;
        this.transform.localPosition = this.restPosition + this.fromOffset;
    }

    /// <summary>
    /// Measured from the start time, so calling it more than once a frame does not move it further.
    /// </summary>
    protected float Progress()
    {
        return this.duration <= 0.0f ? 1.0f : Mathf.Clamp01((Time.realtimeSinceStartup - this.startTime) / this.duration);
    }

    public bool Update()
    {
        float t = Ease.EnumToFunc(this.easeType)(this.Progress(), 0.0f, 1.0f, 1.0f);
        this.transform.localPosition = this.restPosition + this.fromOffset * (1.0f - t);
        return this.CanContinue();
    }

    public bool CanContinue()
    {
        return this.Progress() >= 1.0f;
    }
}
