/*
 * Scrolls m_ScrollRect so that a given child of its content comes into view near the viewport
 * centre. Awake caches the content and viewport rects, so m_ScrollRect must be assigned before it
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

    public class MoveableScrollRect : MonoBehaviour
    {
        public ScrollRect m_ScrollRect;

        RectTransform m_Content;
        RectTransform m_MaskTransform;        

        void Awake()
        {
            m_Content = m_ScrollRect.content;
            m_MaskTransform = m_ScrollRect.GetComponent<RectTransform>();            
        }	

        void Update ()
        {	
        }

        public void CenterOnItem( RectTransform target )
        {
            Vector2 halfSize = m_MaskTransform.rect.size * 0.5f;
            Vector2 contentSize = m_Content.rect.size;

            var anchoredPos = m_Content.InverseTransformPoint( target.position );
            anchoredPos += new Vector3( target.rect.size.x, target.rect.size.y, 0 )*0.25f;

            // Turns the content-local point into 0 to 1 scroll values. x is divided by the content
            // width less half the viewport. y is divided by a negative span and flipped, since
            // normalizedPosition y of 1 is the top. For example, width 1000, half viewport 200 and
            // x 400 give 0.5.
            Vector2 viewportLocalPosition = new Vector2( Mathf.Clamp01( anchoredPos.x / ( contentSize.x - halfSize.x ) ), 1f - Mathf.Clamp01( anchoredPos.y / -( contentSize.y - halfSize.y ) ) );
            Vector2 normalizedOffset = new Vector2( halfSize.x / contentSize.x, halfSize.y / contentSize.y );

            // With the numbers above, the offset is 200/1000 = 0.2, so x becomes 0.5 - 0.5 × 0.2 =
            // 0.4.
            viewportLocalPosition.x -= ( 1 - viewportLocalPosition.x ) * normalizedOffset.x;
            viewportLocalPosition.y += viewportLocalPosition.y * normalizedOffset.y;

            viewportLocalPosition.x = Mathf.Clamp01( viewportLocalPosition.x );
            viewportLocalPosition.y = Mathf.Clamp01( viewportLocalPosition.y );

            m_ScrollRect.normalizedPosition = viewportLocalPosition;
        }
    }
