/*
 * Lists the current NPC rental ads for one apartment and lets the player rent one of them. Show
 * stores the apartment before it activates the window, because activation runs OnEnable, which
 * rebuilds the list from the respawn controller's ads. Each row gets the ad, the apartment and the
 * window, so its rent button can rent the apartment and close the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class RentWindow : MonoBehaviour
{
    public ListView m_NpcList;
    public GameObject ItemPrefabForOne;
    public GameObject ItemPrefabForTwo;

    private Apartment m_Apartment;

    public void Show(Apartment apartment)
    {
        // Must be set before SetActive(true), since OnEnable reads it while building the rows.
        m_Apartment = apartment;

        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
    }

    private void OnEnable()
    {
        m_NpcList.Clear();

        foreach(NpcAd ad in NPCRespawnController.instance.ads)
        {
            // A one-NPC ad uses ItemPrefabForOne and any other count uses ItemPrefabForTwo; the
            // shared list's prefab is swapped right before each row is created.
            m_NpcList.m_ItemPrefab = ad.Npc.Length == 1 ? ItemPrefabForOne : ItemPrefabForTwo;
            RentWindowItem item = m_NpcList.CreateItem<RentWindowItem>();
            item.Init(ad, m_Apartment, this);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
    }
}

public class RentWindowItem : MonoBehaviour
{
    public Text m_RentCost;
    public Text m_Timer;
    public Button m_RentButton;

    public ListView m_NpcInfoList;

    private NpcAd m_NpcAd;
    private Apartment m_Apartment;
    private RentWindow m_Window;

    public void Init(NpcAd ad, Apartment apartment, RentWindow window)
    {
        m_NpcAd = ad;
        m_Apartment = apartment;
        m_Window = window;

        // Only the first NPC's job sets the price, e.g. initial rent 100 × coefficient 1.5 gives
        // 150, shown as "$150" inside the localized format string.
        var price = apartment.m_Settings.m_InitialRentMoney * ad.Npc[0].Job.RentKoefficient;
        m_RentCost.text = string.Format(LC.T(904), "$" + price);

        m_NpcInfoList.Clear();
        foreach(Npc npc in ad.Npc)
        {
            NpcRentInfoView view = m_NpcInfoList.CreateItem<NpcRentInfoView>();
            view.Init(npc);
        }
    }

    public void OnRentButton()
    {
        // The ad leaves the respawn list, is flagged rented, its NPCs move into the apartment, and
        // the window closes.
        NPCRespawnController.instance.RemFromList(m_NpcAd);
        m_NpcAd.rented = true;
        m_Apartment.Rent(m_NpcAd.Npc);
        m_Window.Close();
    }

    private void Update()
    {
    }
}
