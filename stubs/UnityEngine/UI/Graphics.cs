// Stand-in for the Unity engine: UI graphics. Cross fades tint the canvas renderer frame by frame,
// leaving color as it was set, as the engine does.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        internal Color tint = Color.white;

        public float GetAlpha() { return tint.a; }
    }

    /// <summary>
    /// Unity's CanvasGroup also has blocksRaycasts and ignoreParentGroups, which this one lacks.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// Unity's color is a property whose setter marks the graphic's vertices dirty when the
        /// value changes; here it is a plain field, and writing it only stores the value.
        /// </summary>
        public Color color = Color.white;
        private CanvasRenderer cr;
        private bool fading, fadeUnscaled;
        private Color fadeFrom, fadeTo;
        private float fadeDuration, fadeElapsed;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (cr == null) cr = GetComponent<CanvasRenderer>();
                return cr;
            }
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFade(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFade(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private void CrossFade(Color target, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            Color from = canvasRenderer.tint;
            if (!useRGB) { target.r = from.r; target.g = from.g; target.b = from.b; }
            if (!useAlpha) target.a = from.a;
            fading = false;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                canvasRenderer.tint = target;
                return;
            }
            fading = true;
            fadeFrom = from;
            fadeTo = target;
            fadeDuration = duration;
            fadeElapsed = 0f;
            fadeUnscaled = ignoreTimeScale;
        }

        // Advances a running cross fade; called each frame by the engine.
        protected void Update()
        {
            if (!fading) return;
            fadeElapsed += fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = Mathf.Clamp01(fadeElapsed / fadeDuration);
            canvasRenderer.tint = Color.Lerp(fadeFrom, fadeTo, t);
            if (t >= 1f) fading = false;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
