/*
 * Base for dossier entries that can be dragged. It shows a floating copy of the entry's sprite
 * under the pointer and publishes the dragged item through the static DropHandler<T>.draggingItem
 * for the length of the drag. Subclasses supply the begin, drag and end hooks, which run inside
 * the interface handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class DraggableDossierView<T> : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler{
	
	public T item{ get; protected set;}
	
	protected abstract void OnBeginDrag(PointerEventData eventData);
	protected abstract void OnDrag(PointerEventData eventData);
	protected abstract void OnEndDrag(PointerEventData eventData);
	
	public Image m_Image;

	private GameObject m_DragObject;
	
	void DestroyImage(){
		if(m_DragObject != null){
			Destroy(m_DragObject);
			m_DragObject = null;
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData){
		OnEndDrag(eventData);
		DestroyImage();
		// Cleared for the dragged item's own type, as OnBeginDrag set it.
		DropHandler<T>.draggingItem = default(T);
	}

	void IDragHandler.OnDrag(PointerEventData eventData){
		if(!m_DragObject)
			return;
		
		m_DragObject.transform.position = Input.mousePosition;
		OnDrag(eventData);
	}
	
	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData){
		if(m_DragObject)
			return;
		
		DestroyImage();
		m_DragObject = new GameObject();
		var image = m_DragObject.AddComponent<Image>();
		image.sprite = m_Image.sprite;
		// Without this, the drop raycast would hit the copy under the pointer instead of the
		// target below it.
		image.raycastTarget = false;
		m_DragObject.transform.parent = GetComponentInParent<Canvas>().transform;
		m_DragObject.transform.localScale = Vector3.one;
		m_DragObject.transform.SetAsLastSibling();
		image.SetNativeSize();
		
		DropHandler<T>.draggingItem = item;
		OnBeginDrag(eventData);
	}
	
	void OnDisable(){
		DestroyImage();
	}
}
