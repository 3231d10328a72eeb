/*
 * Forwards pointer enter and exit to a separate tooltip content object. Start moves that object
 * under the SceneGui transform, taking it out of this hierarchy, so OnDestroy destroys it
 * explicitly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public ToolTipContent m_Content;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {    
        m_Content.OnPointerEnter();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        m_Content.OnPointerExit();
    }

    public string text
    {
        get { return m_Content.text; }
        set { m_Content.text = LC.T(value); }
    }

    void Start()
    {
        m_Content.transform.parent = SceneGui.instance.transform;
    }

    void OnDestroy()
    {
        Destroy(m_Content.gameObject);
    }
}
