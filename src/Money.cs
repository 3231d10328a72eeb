/*
 * Opens the book's economics page when the book is active and switches the toggle on to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class Money : MonoBehaviour
{
	public Toggle Toggle;
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
	
	}

	public void ShowEconomyTab(){
		if(Book.instance.gameObject.activeSelf){
			Book.instance.OpenEconomicsPage();
			if(!Toggle.isOn) Toggle.isOn = true;
		}
	}
}
