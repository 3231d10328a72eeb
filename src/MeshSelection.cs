/*
 * Adds this object to the selection effect while the pointer is over it and removes it when the
 * pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MeshSelection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        SelectionEffectCamera.SelectObject(gameObject);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        SelectionEffectCamera.UnselectObject(gameObject);
    }
}
