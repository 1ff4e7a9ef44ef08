using UnityEngine;

public class CloudDrift : MonoBehaviour {
    public RectTransform target;
    public float rate = 1.0f;

    protected Vector2 _cachedPos = new Vector2();

    private void AddHorizontal(float widthFraction)
    {
        _cachedPos = target.anchoredPosition;
        // Wraps the offset within one target width so the cloud loops; the modulo keeps the sign,
        // so a negative start stays negative.
        _cachedPos.x = (_cachedPos.x + (widthFraction * target.rect.width)) % target.rect.width;
        target.anchoredPosition = _cachedPos;
    }

    #region MONO BEHAVIOR
    private void OnEnable()
    {
        // Random start offset of up to one full width so clouds do not line up.
        if (null != target) {
            AddHorizontal(Random.value);
        }
    }

    private void Update()
    {
        if (null == target) {
            return;
        }

        AddHorizontal(Time.unscaledDeltaTime * rate);
    }
    #endregion
}
