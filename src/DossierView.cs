/*
 * Fills the dossier page for one NPC and swaps it in for the index. It returns to the index by
 * itself once the NPC no longer lives in their apartment. Opening a page marks that dossier read,
 * and forbidden-item views call RemoveItem after a drag hands an item to another target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DossierView : MonoBehaviour {

	public GameObject m_Index;

	public Image m_Photo;
	public Text m_NameText;
	public Text m_Age;
	public Text m_Job;
	public Text m_Desription;
	public ListView m_ForbiddenList;
	public ListView m_Interests;
	public Button m_CheatButton;

	public Npc Npc{ get; private set;}

	private NpcDossier m_NpcDossier;

	public void UpdateState(Npc npc){
		if(npc == null)
			return;

		Npc = npc;
		gameObject.SetActive(true);
		m_Index.SetActive(false);
		m_Photo.sprite = npc.Data.Photo;
		m_NameText.text = npc.GetName();
		// A localized label followed by the age number.
		m_Age.text = LC.T(281) + npc.Data.Age;
		m_Job.text = npc.Job.SreId;
		m_Desription.text = npc.Data.Description;
		m_NpcDossier = BehaviourSingleton<Dossier>.instance.GetDossier(npc);

		m_ForbiddenList.SetDataSource<DossierForbiddenItemView, DossierItem>(m_NpcDossier.forbiddenItems, (view, item) => {
			view.Init(item);
		}, false);

		m_Interests.SetDataSource<DossierInterestView, DossierInterest>(m_NpcDossier.interests, (view, i) => {
			view.Init(i);
		}, false);

		m_NpcDossier.unread = false;

		// Each UpdateState replaces the listener of the last one, so one click runs the fill once.
		m_CheatButton.onClick.RemoveAllListeners();
		// Reads the Npc property at click time, so it fills whichever NPC the page shows. It adds
		// each forbidden object and action of the first directive, plus every item and action of
		// that NPC's interests.
		m_CheatButton.onClick.AddListener(() => {
			foreach(Directive.ForbiddenObject forbidden in BehaviourSingleton<Directives>.instance.directives[0].ForbiddenObjects){
				BehaviourSingleton<Dossier>.instance.AddItem(Npc, forbidden.Object);
			}
			foreach(Directive.ForbiddenAction forbidden in BehaviourSingleton<Directives>.instance.directives[0].ForbiddenActions){
				BehaviourSingleton<Dossier>.instance.AddAction(Npc, forbidden.Action);
			}
			foreach(NPCInterest interest in Npc.Data.Interests){
				foreach(InventoryItem item in interest.InventoryItems)
					BehaviourSingleton<Dossier>.instance.AddItem(Npc, item);
				foreach(NPCAction action in interest.Actions)
					BehaviourSingleton<Dossier>.instance.AddAction(Npc, action);
			}
		});
	}

	public void RemoveItem(DossierItem draggingItem){
		m_NpcDossier.Remove(draggingItem);
	}

	public void Back(){
		gameObject.SetActive(false);
		m_Index.SetActive(true);
	}

	void Update(){
		// The cheat button is shown only while a Cheats instance exists and its object is active.
		var cheats = BehaviourSingleton<Cheats>.instance != null && BehaviourSingleton<Cheats>.instance.gameObject.activeSelf;
		if(m_CheatButton.gameObject.activeSelf != cheats){
			m_CheatButton.gameObject.SetActive(cheats);
		}

		var apartment = Npc.apartment;
		if(apartment == null || !apartment.roomers.Contains(Npc)){
			Back();
		}
	}
}
