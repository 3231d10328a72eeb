/*
 * Drives the window where the player drops dossier entries and picks a resident, apartment,
 * directive, date and payment object, then sends a blackmail check. Show creates the window and
 * calls Init. Init fills the dropdowns and hooks every dropdown and the dropped-entry list to
 * UpdateState. UpdateState rebuilds the payment options for the chosen resident and decides
 * whether Send is allowed. Send builds the check action, marks it correct or not through Check,
 * and closes without returning the entries, while Close(false) gives them back to the dossiers.
 * HasCompromat, shared by UpdateState and Check, lets a matching compromising item stand in for a
 * directive and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BlackmailWindow : DropHandler<DossierItem>
{
    public DropdownEx     m_NpcList;
    public DropdownEx     m_ApartmentsList;
    public DropdownEx     m_DirectivesList;
    public DropdownEx     m_DatesList;
    public ListView       m_ItemsList;
    public DropdownEx     m_ObjectsList;

    public Button         m_SendButton;
    public Outline        m_SelectEffect;

    public NPCCheckBlackmailAction m_CheckAction;
    public InventoryItemMoney[]    m_Money;

    /// <summary>
    /// Entries dropped so far, newest first; Init subscribes UpdateState to every change in this
    /// list.
    /// </summary>
    private ObservableList<DossierItem> m_Items    = new ObservableList<DossierItem>();
    /// <summary>
    /// Payment candidates. After UpdateState has run for a resident, entry i here matches option
    /// i+1 of m_ObjectsList, whose option 0 is kept as a placeholder.
    /// </summary>
    private List<InventoryItem>         m_Objects  = new List<InventoryItem>();

    /// <summary>
    /// Resident chosen in m_NpcList; set only in UpdateState, and only while a resident is
    /// selected.
    /// </summary>
    private Npc                         m_Npc;


    public static GameObject Show(Transform parent, GameObject prefab)
    {
        GameObject obj = Instantiate(prefab);
        obj.transform.parent        = parent;
        obj.transform.position      = prefab.transform.position;
        obj.transform.localScale    = Vector3.one;
        obj.SetActive(true);
        // Init runs before the window joins the close stack.
        obj.GetComponent<BlackmailWindow>().Init();
        // Gives the copy the prefab's sibling index, so it takes the prefab's place in the
        // parent's draw order.
        obj.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
        obj.GetComponent<CloseableWindow>().AddToStack();
        return obj;
    }

    private void Init()
    {
        // Each published directive adds its number to the directive list. Its date, formatted
        // dd.MM.yy, is added only when Contains finds no equal option, so directives that share a
        // date can share one entry.
        foreach (Directive directive in BehaviourSingleton<Directives>.instance.publishedDirectives)
        {
            m_DirectivesList.options.Add(new DropdownEx.OptionData(directive.number.ToString()));
            DropdownEx.OptionData date = new DropdownEx.OptionData(directive.Date.ToString("dd.MM.yy"));
            if (!m_DatesList.options.Contains(date))
            {
                m_DatesList.options.Add(date);
            }
        }

        // The dropped entries are bound to the list view, one DossierForbiddenItemView per entry.
        m_ItemsList.SetDataSource<DossierForbiddenItemView, DossierItem>(m_Items, (view, item) => view.Init(item), false);

        m_Objects.AddRange(m_Money);
       
        Npc[] npcsArr = Apartment.GetAllRoomers();
        // Residents are listed by name; UpdateState later finds the resident again by matching
        // that name.
        m_NpcList.options.AddRange(npcsArr.Select(npc => new DropdownEx.OptionData(npc.GetName())));

        m_NpcList.onValueChanged   .AddListener(UpdateState);
        m_ApartmentsList.onValueChanged.AddListener(UpdateState);
        m_DirectivesList.onValueChanged.AddListener(UpdateState);
        m_DatesList     .onValueChanged.AddListener(UpdateState);
        m_ObjectsList   .onValueChanged.AddListener(UpdateState);

        // Runs once so the send button starts in the right state; afterwards any change to the
        // dropped entries re-runs it.
        UpdateState(0);
        m_Items.ChangedEventT += (e, items) => UpdateState(0);
    }

    public void UpdateState(int val)
    {
        // Option 0 of each dropdown counts as no choice. While a resident is chosen, any dropdown
        // change rebuilds the payment list: money first, then the resident's job sale items. With
        // two money items and three sale items, the options become the placeholder plus five.
        if (m_NpcList.value > 0)
        {
            m_Npc = Npc.GetAllNpcs().First(npc => npc.GetName() == m_NpcList.options[m_NpcList.value].text);

            m_Objects.Clear();
            m_ObjectsList.options.RemoveRange(1, m_ObjectsList.options.Count - 1);

            m_Objects.AddRange(m_Money);

            foreach (var pair in m_Npc.Job.SaleItems)
            {
                m_Objects.Add(pair.Key as InventoryItem);
            }

            foreach (var item in m_Objects)
            {
                m_ObjectsList.options.Add(new DropdownEx.OptionData(item.Name));
            }
        }

        // Because && binds before ||, the directive-and-date pair may be skipped when compromat is
        // among the entries. HasCompromat is reached only after m_NpcList.value > 0 has passed,
        // which is when m_Npc has just been set.
        m_SendButton.interactable = m_NpcList.value > 0 && m_ApartmentsList.value > 0 && m_ObjectsList.value > 0 &&
                                    m_Objects.Count > 0 &&
                                    (m_DirectivesList.value > 0 && m_DatesList.value > 0 || HasCompromat()) &&
                                    m_Items.Count > 0;
    }

    public void Close(bool ok)
    {
        // On cancel, each dropped entry returns to its resident's dossier, as an item if it has
        // one, otherwise as an action. An entry made from an interest has no resident: the
        // interest never left the dossier.
        if (!ok)
        {
            foreach (var item in m_Items.Where(i => i.Npc != null))
            {
                if (item.Item != null)
                {
                    BehaviourSingleton<Dossier>.instance.GetDossier(item.Npc).AddItem(item.Item);
                }
                else
                {
                    BehaviourSingleton<Dossier>.instance.GetDossier(item.Npc).AddAction(item.Action);
                }
            }
        }
        
        GetComponent<CloseableWindow>().RemoveFromStack();
        Destroy(gameObject);
    }

    public void Send()
    {
        // The resident's apartment records the blackmail before the check action is built.
        m_Npc.apartment.AddBlackmail();

        // Option index minus one, matching the placeholder layout built in UpdateState.
        InventoryItem payItem = m_Objects[m_ObjectsList.value - 1];
        var action            = Instantiate(m_CheckAction);
        action.PayItem        = payItem;
        // The action walks to the first WayPoint under the apartment's blackmail object, inactive
        // ones included.
        action.WayPoints      = new[] { m_Npc.apartment.m_Blackmail.GetComponentsInChildren<WayPoint>(true)[0].gameObject };
        int directiveNumber;
        // A caption that does not parse leaves directiveNumber at 0.
        Int32.TryParse(m_DirectivesList.captionText.text, out directiveNumber);
        action.CorrectBlackmail = Check(m_ApartmentsList.value, directiveNumber, m_DatesList.captionText.text, m_Items.ToArray());

        m_Npc.ApplyAction(action);
        action.Letter = BehaviourSingleton<ReportChecker>.instance.AddBlackmail(m_Npc);

        // Close(true) keeps the dropped entries out of the dossiers, since they went with the
        // blackmail; the book then opens on the report results page.
        Close(true);
        BehaviourSingleton<Book>.instance.OpenReportResultsPage();
        BehaviourSingleton<Book>.instance.Show(true);
    }
    
    protected override void OnDrop(DossierItem item)
    {
        // The newest entry goes to the top of the list.
        m_Items.Insert(0, item);
    }
    
    protected override bool CanDrop(DossierItem item)
    {
        // An entry already dropped is refused, so each entry appears once.
        return m_Items.IndexOf(item) == -1;
    }

    protected override void OnDragEnter()
    {
        // The outline lights up only for an entry that CanDrop would accept.
        if (CanDrop(draggingItem))
            m_SelectEffect.enabled = true;
    }

    protected override void OnDragExit()
    {
        m_SelectEffect.enabled = false;
    }

    bool Check(int apartment, int directive, string date, DossierItem[] items)
    {
        // The apartment dropdown's index is compared with the resident's apartment number, so
        // option N is taken to mean apartment N.
        if (apartment != m_Npc.apartment.number)
        {
            return false;
        }

        // Once the apartment matches, compromat alone makes the blackmail correct. Without it, the
        // directive with the chosen number must exist and carry the chosen date, and at least one
        // entry, action or item, must be forbidden by it. For example, directive 4 chosen with its
        // own date and one forbidden item gives true; a wrong date gives false before any item is
        // looked at.
        if (!HasCompromat())
        {
            var d = BehaviourSingleton<Directives>.instance.publishedDirectives.
                                                   FirstOrDefault(dir => dir.number == directive);
            if (d == null || !d.Date.ToString("dd.MM.yy").Equals(date))
            {
                return false;
            }

            bool hasForbiddens = false;
            foreach (DossierItem item in items)
            {
                if (item.Action != null && d.IsForbidden(item.Action))
                {
                    hasForbiddens = true;
                    break;
                }

                if (item.Item != null && d.IsForbidden(item.Item))
                {
                    hasForbiddens = true;
                    break;
                }
            }

            return hasForbiddens;
        }
        else
        {
            return true;
        }
    }

    bool HasCompromat()
    {
        foreach (var item in m_Items)
        {
            // An entry counts as compromat when its item's name equals the name of any item in the
            // resident's compromising list.
            if (item.Item != null && m_Npc.Data.Сompromising.Count(i => i.name.Equals(item.Item.name)) > 0)
            {
                return true;
            }
        }

        return false;
    }
}
