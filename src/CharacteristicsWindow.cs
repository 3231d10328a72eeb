/*
 * Builds a form window where the player picks a roomer, apartment, family relation, job and
 * dragged-in interests, then submits them as a Characteristic to the report checker. Show
 * instantiates the prefab and calls Init, which fills the job and roomer dropdowns and hooks every
 * dropdown and the interests list to UpdateState. UpdateState enables or disables the send button
 * and rebuilds the family dropdown from the chosen roomer, adding one m_Npcs entry per added
 * option. Send reads the chosen indices back through m_Npcs and m_JobsData, so those lists must
 * stay in step with their dropdowns.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CharacteristicsWindow : DropHandler<DossierInterest>
{
	public Text		     m_Department;
	public DropdownEx    m_NpcList;
	public DropdownEx    m_ApartmentList;
	public Toggle        m_Male;
	public Toggle        m_Female;
	public DropdownEx    m_FamilyList;
	public DropdownEx    m_JobsList;
	public ListView      m_InterestsList;
	public Button        m_SendButton;
	public Outline       m_SelectEffect;

	/// <summary>
	/// Interests dropped into the window; any change to it re-runs UpdateState, so the send button
	/// tracks whether at least one exists.
	/// </summary>
	ObservableList<DossierInterest> m_Interests = new ObservableList<DossierInterest>();
	Npc m_Npc;
	/// <summary>
	/// Roomers behind the family options, led by a null placeholder; Send indexes it with the
	/// family dropdown value minus one.
	/// </summary>
	List<Npc> m_Npcs = new List<Npc>();
	/// <summary>
	/// Jobs in the order they were added to the jobs dropdown, behind a leading null; Send reads it
	/// at the jobs dropdown value minus one.
	/// </summary>
	List<Job> m_JobsData   = new List<Job>();
	/// <summary>
	/// Family options from the prefab, captured once in Init so UpdateState can restore them before
	/// appending roomer entries.
	/// </summary>
	List<string> m_StartFamilyList = new List<string>();
	public static GameObject Show(Transform parent, GameObject prefab) {
		GameObject go = Instantiate(prefab);
		go.transform.parent = parent;
		go.transform.position = prefab.transform.position;
		go.transform.localScale = Vector3.one;
		go.SetActive(true);
		// Registering on the window stack lets the stack's top-window close reach this window;
		// Close removes it again.
		go.GetComponent<CloseableWindow>().AddToStack();
		go.GetComponent<CharacteristicsWindow>().Init();
		// Takes the prefab's sibling slot so the copy sits at the same depth among its siblings.
		go.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
		return go;
	}

	void Init() {
        // Null placeholders at the front of both lookup lists keep them aligned with the index
        // shift used in Send.
        m_Npcs.Add(null); 
        m_JobsData.Add(null);
        foreach(var f in BalanceSingleton<GameSettings>.instance.Jobs)
        {
            m_JobsList.options.Add(new DropdownEx.OptionData(LC.T(f.SreId)));
            m_JobsData.Add(f);
        }
		m_InterestsList.SetDataSource<DossierInterestView, DossierInterest>(m_Interests, (view, i) => view.Init(i), false);
		// Runs once before any listener is attached; with no interests yet, the send button starts
		// disabled.
		UpdateState(0);

		//Загружаем данные
		Npc[] roomers = Apartment.GetAllRoomers();
		m_NpcList.options.AddRange(roomers.Select(npc => new DropdownEx.OptionData(npc.GetName())));
		m_StartFamilyList.AddRange(m_FamilyList.options.Select(data => data.text));

		m_NpcList.onValueChanged.AddListener(UpdateState);
		// Both listeners fire on a roomer change, in the order added: UpdateState rebuilds the
		// family options, then the family choice returns to 0 because the old index may now point
		// at a different roomer.
		m_NpcList.onValueChanged.AddListener(ResetFamilyListValue);
		m_ApartmentList.onValueChanged.AddListener(UpdateState);
		m_FamilyList.onValueChanged.AddListener(UpdateState);
		m_JobsList.onValueChanged.AddListener(UpdateState);
		m_Interests.ChangedEventT += (e, objects) => UpdateState(0);
	}
	
	//проверяет валидность введённых данных и разрешает, или запрещает кнопку отправить
	public void UpdateState(int val) {
		// Index 0 of every dropdown counts as unselected, so all four must be above 0 and at least
		// one interest must be present.
		m_SendButton.interactable = m_NpcList.value > 0 && m_ApartmentList.value > 0 && m_FamilyList.value > 0 && m_JobsList.value > 0 && m_Interests.Count > 0;
		if (m_NpcList.value > 0) {
			// Finds the roomer by its displayed name, so equal names resolve to the first match,
			// and First throws if nothing matches.
			m_Npc = Npc.GetAllNpcs().First(npc => npc.GetName() == m_NpcList.options[m_NpcList.value].text);
			m_Npcs.Clear();
			m_FamilyList.options.Clear();
			m_FamilyList.options.AddRange(m_StartFamilyList.Select(text => new DropdownEx.OptionData(text)));
            m_Npcs.Add(null);
			foreach (var npc in Apartment.GetAllRoomers()) {
				// The chosen roomer is left out, so the family list offers only the other roomers.
				if (!m_Npc.Equals(npc)) {
					// The text key is picked by the chosen roomer's gender and wraps the other
					// roomer's name.
					m_FamilyList.options.Add(new DropdownEx.OptionData(string.Format(LC.T((m_Npc.Data.Gender == NPCData.NPCGender.Man) ? 584 : 585), LC.T(npc.GetName()))));
					m_Npcs.Add(npc);
				}
			}
		}
	}

	public void ResetFamilyListValue(int val) {
		m_FamilyList.value = 0;
	}

	public void Close() {
		GetComponent<CloseableWindow>().RemoveFromStack();
		Destroy(gameObject);
	}

	public void Send() {
		// Family and job indices are shifted down by one to match the lists built in Init and
		// UpdateState.
		Characteristic c = new Characteristic (m_Npc, m_Department.text, m_ApartmentList.value,
		                    m_Male.isOn ? NPCData.NPCGender.Man : NPCData.NPCGender.Woman,
		                    m_Npcs[m_FamilyList.value - 1], m_JobsData[m_JobsList.value - 1], m_Interests.ToArray());
		BehaviourSingleton<ReportChecker>.instance.AddCharacteristics(c);
		Close();
		BehaviourSingleton<Book>.instance.OpenReportResultsPage();
		BehaviourSingleton<Book>.instance.Show(true);
	}

	protected override void OnDrop(DossierInterest item) {
		// New interests go to the top of the list.
		m_Interests.Insert(0, item);
	}

	protected override bool CanDrop(DossierInterest item) {
		// Rejects an interest already in the list, so each appears at most once.
		return !m_Interests.Contains(item);
	}

	protected override void OnDragEnter() {
		// The highlight outline turns on only when the dragged item would be accepted.
		if (CanDrop(draggingItem))
			m_SelectEffect.enabled = true;
	}

	protected override void OnDragExit() {
		m_SelectEffect.enabled = false;
	}
}
