/*
 * Draws a tooltip that fades in after a hover delay and fades out on exit, timed with unscaled
 * time so it still runs while the game is paused. OnPointerEnter arms a countdown. Update shows
 * the image when it ends and places it beside the cursor for several frames. The alpha is applied
 * to every CanvasRenderer under the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTipContent : MonoBehaviour {

    public float m_ShowHideTime = 0.5f;
    public float m_WaitAppearTime = 0.5f;
    public Image m_Image;
    public Text m_Text;
    public Vector2 m_CursorSize = new Vector2(10, 20);

    /// <summary>
    /// -1 means no countdown is running.
    /// </summary>
    float m_AppearTimer = -1;
    float m_AlphaTimer = 0;
    float m_StartAlpha;
    float m_EndAlpha;

    /// <summary>
    /// Frames left in which to recompute the position, so size changes that arrive after activation
    /// are still picked up.
    /// </summary>
    int m_LayoutUpdates = 0;

    RectTransform m_ImageTransform;

    void Start()
    {        
        m_Image.gameObject.SetActive(false);
        m_ImageTransform = m_Image.GetComponent<RectTransform>();
    }

    public void OnPointerEnter()
    {
        m_AppearTimer = m_WaitAppearTime;
    }

    public void OnPointerExit()
    {        
        // A fade-out starts only when the tooltip is visible, and always from full alpha.
        if (m_Image.gameObject.activeSelf)
        {   m_AlphaTimer = 0;
            m_StartAlpha = 1;
            m_EndAlpha = 0;
        }
        m_AppearTimer = -1;
    }

    void Update()
    {
        if (m_AppearTimer >= 0)
        {
            // Clamps so the timer reaches exactly 0 and the check below fires.
            m_AppearTimer -= Mathf.Min(m_AppearTimer, Time.unscaledDeltaTime);

            if (m_AppearTimer == 0)
            {
                m_Image.gameObject.SetActive(true);
                m_AlphaTimer = 0;
                m_StartAlpha = 0;
                m_EndAlpha = 1;                
                m_AppearTimer = -1;
                m_LayoutUpdates = 5;
                // Moves the tooltip to the last sibling so it draws above its siblings.
                transform.SetAsLastSibling();
            }
        }

        if (m_LayoutUpdates > 0)
        {
            m_LayoutUpdates--;
            m_Image.transform.position = ChoosePosition();
        }

        if (m_Image.gameObject.activeSelf)
        {
            // Lerp clamps its t value, so the alpha holds at the end value once the fade is over.
            // For example, 0.25 s into a 0.5 s fade-in gives 0.5.
            float a = Mathf.Lerp(m_StartAlpha, m_EndAlpha, m_AlphaTimer / m_ShowHideTime);

            // The image is deactivated only when a fade-out reaches exactly zero.
            if (m_EndAlpha == 0 && a == 0)
            {
                m_Image.gameObject.SetActive(false);
            }

            m_AlphaTimer += Time.unscaledDeltaTime;

            foreach (var rend in m_Image.GetComponentsInChildren<CanvasRenderer>())
            {
                rend.SetAlpha(a);
            }
        }
    }

    public string text
    {
        get { return m_Text.text; }
        set { m_Text.text = LC.T(value); }
    }

    Vector2 ChoosePosition()
    {
        Vector2 position = Input.mousePosition;
        Vector2 pivot = new Vector2();

        // Places the tooltip to the right of the cursor when it fits on screen, with its pivot on
        // the left edge. Otherwise the pivot moves to the right edge and the tooltip extends left.
        // For example, width 200 at x=900 on a 1024-pixel screen gives 1110 > 1024, so pivot.x is
        // 1.
        float imageWidth = m_ImageTransform.sizeDelta.x;

        // horisontal position
        if (position.x + imageWidth + m_CursorSize.x <= Camera.main.pixelWidth)
        {
            pivot.x = 0;
            position.x += m_CursorSize.x;
        }
        else
        {
            pivot.x = 1;
            position.x += m_CursorSize.x;
        }

        // vertical position
        float imageHeight = m_ImageTransform.sizeDelta.y;

        // Screen y grows upward. The tooltip hangs below the cursor from its top edge when it
        // fits; otherwise it grows upward from its bottom edge.
        if (position.y - imageHeight - m_CursorSize.y >= 0)
        {
            pivot.y = 1;
            position.y -= m_CursorSize.y;
        }
        else
        {
            pivot.y = 0;
        }

        m_ImageTransform.pivot = pivot;

        return position;
    }

}
