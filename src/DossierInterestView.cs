/*
 * Shows one NPC interest in a dossier and provides the pulse animation that new dossier entries
 * play. An interest can be dropped on another interest handler, or wrapped as a DossierItem and
 * dropped on a forbidden-items handler. Unlike forbidden items, the source entry is not removed
 * from the dossier.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DossierInterestView : DraggableDossierView<DossierInterest>{
	private DossierInterest m_Interest;
	public ToolTip m_Tooltip;

	/// <summary>
	/// Pulses a copy of the image laid over it as a child. The copy fades in over 0.6 s while its
	/// scale rises from 1 to 1.4 in 0.4 s and falls back in 0.2 s; then its scale resets to one and
	/// the callback runs. The lambdas treat their second argument as the end of a step, which
	/// starts the next step.
	/// </summary>
	public static void PulseImage(MonoBehaviour behaviour, Image _image, System.Action callback = null){
		var img = Instantiate(_image);
		img.transform.SetParent(_image.transform);
		img.rectTransform.anchoredPosition3D = Vector3.zero;
		img.rectTransform.sizeDelta = Vector3.zero;
		
		img.GetComponent<CanvasRenderer>().SetAlpha(0f);
		img.CrossFadeAlpha(1f, 1f, true);

		float speed1 = 0.4f;
		float speed2 = 0.2f;
		int koeff1 = 1;
		float koeff2 = 1.4f;
		
		img.GetComponent<CanvasRenderer>().SetAlpha(0f);
		img.CrossFadeAlpha(1f, speed1 + speed2, true);
		behaviour.StartCoroutine(Actions.Lerp(koeff1, koeff2, speed1, (v1, f1) => {
			if(f1){
				behaviour.StartCoroutine(Actions.Lerp(koeff2, koeff1, speed2, (v2, f2) => {
					if(f2){
						img.transform.localScale = Vector3.one;
						if(callback != null)
							callback();
					} else {
						img.transform.localScale = new Vector3(v2, v2, 1f);
					}
				}));
			} else {
				img.transform.localScale = new Vector3(v1, v1, 1f);
			}
		}));
	}
	
	public void Init(DossierInterest interest){
		m_Interest = interest;
		m_Image.sprite = interest.item != null ? interest.item.icon : interest.action.BubbleIcon;
		m_Tooltip.text = interest.interest.Desription;
		if(m_Interest.first_look) {
			m_Image.CrossFadeAlpha(0f, 0f, true);
		}
	}

	void Update(){
		if(!m_Interest.first_look)
			return;
		
		m_Interest.first_look = false;
		PulseImage(this, m_Image);
	}

	protected override void OnBeginDrag(PointerEventData eventData){
	}

	protected override void OnDrag(PointerEventData eventData){
		
	}

	protected override void OnEndDrag(PointerEventData eventData){
		if(eventData.pointerCurrentRaycast.gameObject != null){
			// Interest handlers are checked first, then a report window, which swallows the drop,
			// and only then forbidden-item handlers.
			var interestDrop = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DropHandler<DossierInterest>>();
			if(interestDrop != null){
				if(!interestDrop.Equals(GetComponentInParent<DropHandler<DossierInterest>>())){
					interestDrop.Drop(m_Interest);
				} else {
					interestDrop.Drop(null);
				}
				
				return;
			}

			var raportWindow = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<RaportWindow>();
			if(raportWindow){
				return;
			}

			var forbiddenDrop = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DropHandler<DossierItem>>();
			if(forbiddenDrop != null){
				if(!forbiddenDrop.Equals(GetComponentInParent<DropHandler<DossierItem>>())) {
					forbiddenDrop.Drop(new DossierItem(m_Interest));
				} else {
					forbiddenDrop.Drop(null);
				}
			}
		}		
	}
}
