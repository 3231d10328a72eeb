/*
 * An index entry for one NPC. Clicking opens the NPC in the enclosing Book and marks their dossier
 * read, and each frame the exclamation mark mirrors the dossier's unread flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class DossierNpcInfo : MonoBehaviour {

	public Image m_Photo;

	public Npc Npc{ get; private set;}

	public GameObject m_Exclamation;
	
	public void Init(Npc npc){
		m_Photo.sprite = npc.Data.Photo;
		Npc = npc;
		m_Exclamation.SetActive(false);
	}

	public void OnClick(){
		GetComponentInParent<Book>().OnClickApartmentIndex(Npc);
		BehaviourSingleton<Dossier>.instance.GetDossier(Npc).unread = false;
	}

	void Update(){
		m_Exclamation.SetActive(BehaviourSingleton<Dossier>.instance.GetDossier(Npc).unread);
	}
}
