// Stand-in for UnityEngine.UI.Graphic, Text, Image and RawImage: what a UI element
// shows (text, sprite, texture, color, fill) kept as values, with raycastTarget for the
// GraphicRaycaster and CrossFadeAlpha fading the CanvasRenderer's alpha over time. Nothing is drawn.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] Coroutine m_Fade;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>Rebuilds the mesh in Unity; nothing is drawn here.</summary>
        protected virtual void UpdateGeometry()
        {
        }

        /// <summary>Fades the CanvasRenderer's alpha to the value over duration seconds (at once when inactive).</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_Fade != null)
                StopCoroutine(m_Fade);
            m_Fade = null;
            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null)
                return;
            if (duration <= 0 || !gameObject.IsLive)
                renderer.SetAlpha(alpha);
            else
                m_Fade = StartCoroutine(Fade(renderer, renderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer renderer, float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetAlpha(to);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1;
        public bool preserveAspect;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Shown instead of sprite while set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Sets sizeDelta to the shown sprite's rect size as it stands and leaves the anchors
        /// alone, unlike Unity, which divides that size by the image's pixelsPerUnit and first sets
        /// anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null)
                rectTransform.sizeDelta = shown.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>
        /// Sets sizeDelta to the texture's pixel size and leaves the anchors as they are, unlike
        /// Unity, which first sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize()
        {
            if (m_Texture != null)
                rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
