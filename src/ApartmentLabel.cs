/*
 * A clickable label that opens the info window of one apartment chosen by number, and highlights
 * itself while hovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class ApartmentLabel : BaseBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public int apartment;

	protected override void OnClick(Vector3 pos)
	{
		var apartments = transform.parent.parent.GetComponentsInChildren<Apartment>();
		// Only apartments under the label's grandparent are searched. The name is "apartment_0"
		// plus the number, so 3 looks for "apartment_03".
		var apt = apartments.FirstOrDefault(a => a.name.Equals("apartment_0" + apartment));
		apt.ShowInfo();
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		SelectionEffectCamera.SelectObject(gameObject);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		SelectionEffectCamera.UnselectObject(gameObject);
	}
}
