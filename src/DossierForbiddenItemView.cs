/*
 * Shows one forbidden item or action on an NPC dossier page and lets the player drag it elsewhere.
 * A drop on another handler passes the item there and removes it from this dossier, while a drop
 * back on its own handler passes null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DossierForbiddenItemView : DraggableDossierView<DossierItem>{
	public ToolTip m_Tooltip;
	
	public void Init(DossierItem item){
		this.item = item;

		m_Image.sprite = item.Action ? item.Action.BubbleIcon : item.Item.icon;
		m_Tooltip.text = LC.T(item.Action ? item.Action.Name : item.Item.Name);
		// New entries start fully transparent, and the next Update clears the flag and plays the
		// pulse.
		if(item.first_look){
			m_Image.CrossFadeAlpha(0f, 0f, true);
		}
	}
	
	void Update(){
		if(!item.first_look)
		    return;
		
		item.first_look = false;
		DossierInterestView.PulseImage(this, m_Image);
	}


	protected override void OnEndDrag(PointerEventData eventData){
		if(eventData.pointerCurrentRaycast.gameObject != null){
			var drop = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DropHandler<DossierItem>>();
			if(drop != null){
				if(!drop.Equals(GetComponentInParent<DropHandler<DossierItem>>())){
					drop.Drop(item);

					var view = GetComponentInParent<DossierView>();
					if(view != null){
						// draggingItem still holds this item here, because the base class clears
						// it only after this method returns.
						view.RemoveItem(DropHandler<DossierItem>.draggingItem);
					}
				} else {
					drop.Drop(null);
				}
			}
		}	
	}


	protected override void OnDrag(PointerEventData eventData){
		
	}

	protected override void OnBeginDrag(PointerEventData eventData){
	}
}
