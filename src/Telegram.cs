using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Telegram : BalanceObject
{
    public string Id;
    public string MainText;
    public string ThanksText;
    public string TroubleText;
    public int Money;
    public InventoryItemBase[] Items;
}

/// <summary>
/// Daily telegram asking for money or items; unpaid money carries into the next day's demand.
/// </summary>
public class TelegramsController : MonoBehaviour
{
    public string Unit;
    public Text MainText;
    public Toggle MoneySample;
    public Toggle ItemSample;
    public InventoryItem WinItem;
    public GameOverWindow GameOver;
    
    public Telegram[] Telegrams;

    private int m_Money;
    private Dictionary<Toggle, InventoryItemBase> Items = new Dictionary<Toggle, InventoryItemBase>();

    public void Init()
    {
        ItemSample.gameObject.SetActive(false);
        // A telegram opens at the start of each day; day N uses entry N-1.
        TimeManager.instance.DayStartedEvent += ShowNext;

        gameObject.SetActive(false);
    }

    void Update()
    {
    }

    public void Answer()
    {
        gameObject.SetActive(false);
        TimeManager.instance.Pause(false);
        MusicPlayer.instance.PreventBackMusicUse(false);

        // Paying clears the whole accumulated debt.
        if (MoneySample.isOn)
        {
            Funds.instance.AddMoney(-m_Money);
            m_Money = 0;
        }

        foreach(var i in Items.ToList())
        {
            if(i.Key.isOn)
            {
                Items.Remove(i.Key);
                Destroy(i.Key.gameObject);
                Player.instance.inventory.Remove(i.Value, false);

                // Handing over the item named like WinItem ends the game at once and skips the
                // last-day check.
                if(i.Value.name.Equals(WinItem.name))
                {
                    GameOver.Show("$750");
                    return;
                }
            }
        }

        // Answering on or after the final telegram's day ends the game.
        if(TimeManager.instance.day >= Telegrams.Length)
        {
            GameOver.Show("$749");
        }
    }

    public void ShowNext(int _day)
    {
        gameObject.SetActive(true);
        TimeManager.instance.Pause(true);
        MusicPlayer.instance.PreventBackMusicUse(true);

        Telegram tg = Telegrams[_day - 1];

        // Trouble text appears while earlier money is unpaid, thanks text otherwise.
        MainText.text = LC.T(tg.MainText) + (m_Money > 0 ? LC.T(tg.TroubleText) : LC.T(tg.ThanksText));

        m_Money += tg.Money;
        MoneySample.transform.FindChild("Label").GetComponent<Text>().text = m_Money.ToString() + Unit;
        MoneySample.isOn = false;
        // Paying needs strictly more funds than the amount owed.
        MoneySample.interactable = Funds.instance.money > m_Money;
        MoneySample.gameObject.SetActive(m_Money > 0);

        foreach(var i in tg.Items)
        {
            Toggle it = Instantiate(ItemSample);
            it.transform.FindChild("Image").GetComponent<Image>().sprite = i.icon;
            it.transform.FindChild("Label").GetComponent<Text>().text = LC.T(i.Name);
            it.transform.SetParent(ItemSample.transform.parent);
            it.transform.localScale = Vector3.one;
            it.gameObject.SetActive(true);

            // Item toggles accumulate across days, so earlier requests stay on offer until given.
            Items.Add(it, i);
        }

        foreach(var i in Items)
        {
            // Toggles for items the player lacks are locked and marked.
            bool hasItem = Player.instance.inventory.Find(i.Value.name) != null;
            i.Key.interactable = hasItem;
            i.Key.transform.FindChild("enable").gameObject.SetActive(!hasItem);
        }
    }
}
