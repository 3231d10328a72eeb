/*
 * Telegram holds one day's localized text keys, requested money and requested items.
 * TelegramsController opens the telegram for each new day, accumulates unpaid money, and shows a
 * toggle for each requested item. Answer pays and hands over the chosen toggles, and ends the game
 * when the win item is given or the last telegram day is reached. Init must run first to subscribe
 * ShowNext to day starts. Save and load carry the debt, the pending day, the open text and the
 * item names.
 */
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

public class TelegramsController : MonoBehaviour, SaveLoadHandler
{
    public string Unit;
    public Text MainText;
    public Toggle MoneySample;
    public Toggle ItemSample;
    public InventoryItem WinItem;
    public GameOverWindow GameOver;
    
    public Telegram[] Telegrams;

    /// <summary>
    /// Unpaid total: each telegram adds its Money, and it drops to 0 only when the money toggle is
    /// on at Answer.
    /// </summary>
    private int m_Money;
    private int m_Day;
    /// <summary>
    /// Maps each spawned toggle to its requested item; saved by item name.
    /// </summary>
    private Dictionary<Toggle, InventoryItemBase> Items = new Dictionary<Toggle, InventoryItemBase>();

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_Money);
        data.Enqueue(m_Day);
        // A quest saving as the day starts saves before that day's telegram opens.
        data.Enqueue(m_Day < TimeManager.instance.day ? TimeManager.instance.day : 0);
        // Text is saved only while the window is open, so an unanswered telegram reopens with the
        // same text.
        data.Enqueue(gameObject.activeSelf ? MainText.text : "");
        data.Enqueue(Items.Values.Select(i => i.name).ToArray());
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // The loaded scene's first morning opened day 1's telegram before the save came in.
        if (gameObject.activeSelf)
        {
            Close();
            foreach (var i in Items.Keys)
            {
                Destroy(i.gameObject);
            }
            Items.Clear();
        }
        // Read order must match OnSave's write order: money, day, due day, text, item names.
        m_Money = (int)data.Dequeue();
        m_Day = (int)data.Dequeue();
        int due = (int)data.Dequeue();
        string text = (string)data.Dequeue();
        foreach (string name in (string[])data.Dequeue())
        {
            AddItem(InventoryItemBase.FindItem(name));
        }
        // A pending day rebuilds its telegram, adding that day's money and items as if the day had
        // just started.
        if (due > 0)
        {
            ShowNext(due);
        }
        else if (text != "")
        {
            MainText.text = text;
            Open();
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    public void Init()
    {
        ItemSample.gameObject.SetActive(false);
        TimeManager.instance.DayStartedEvent += ShowNext;

        gameObject.SetActive(false);
    }

    void Update()
    {
        // Paying needs funds strictly above the debt: funds 100 against a debt of 100 leaves the
        // toggle disabled.
        MoneySample.interactable = Funds.instance.money > m_Money;

        foreach(var i in Items)
        {
            // Each item toggle is usable only while the player holds an item of that name; the
            // "enable" child shows when it is missing.
            bool hasItem = Player.instance.inventory.Find(i.Value.name) != null;
            i.Key.interactable = hasItem;
            i.Key.transform.FindChild("enable").gameObject.SetActive(!hasItem);
        }
    }

    public void Answer()
    {
        Close();

        if (MoneySample.isOn)
        {
            Funds.instance.AddMoney(-m_Money);
            m_Money = 0;
        }

        // Iterates a copy because matched entries are removed from Items inside the loop.
        foreach(var i in Items.ToList())
        {
            if(i.Key.isOn)
            {
                Items.Remove(i.Key);
                Destroy(i.Key.gameObject);
                Player.instance.inventory.Remove(i.Value, false);

                // Handing over the win item ends the game at once and skips the last-day check.
                if(i.Value.name.Equals(WinItem.name))
                {
                    GameOver.Show("$750");
                    return;
                }
            }
        }

        // Once the current day reaches the telegram count, the game ends with the other result
        // key.
        if(TimeManager.instance.day >= Telegrams.Length)
        {
            GameOver.Show("$749");
        }
    }

    void Close()
    {
        gameObject.SetActive(false);
        TimeManager.instance.Pause(false);
        MusicPlayer.instance.PreventBackMusicUse(false);
    }

    public void ShowNext(int _day)
    {
        m_Day = _day;
        // Days are 1-based: day 1 reads Telegrams[0].
        Telegram tg = Telegrams[_day - 1];

        // The trouble text shows when money is still owed from earlier telegrams, checked before
        // this telegram's amount is added.
        MainText.text = LC.T(tg.MainText) + (m_Money > 0 ? LC.T(tg.TroubleText) : LC.T(tg.ThanksText));

        m_Money += tg.Money;
        foreach(var i in tg.Items)
        {
            AddItem(i);
        }
        Open();
    }

    void AddItem(InventoryItemBase i)
    {
        Toggle it = Instantiate(ItemSample);
        it.transform.FindChild("Image").GetComponent<Image>().sprite = i.icon;
        it.transform.FindChild("Label").GetComponent<Text>().text = LC.T(i.Name);
        // Toggles are spawned beside the hidden ItemSample template, under the same parent.
        it.transform.SetParent(ItemSample.transform.parent);
        it.transform.localScale = Vector3.one;
        it.gameObject.SetActive(true);
        Items.Add(it, i);
    }

    void Open()
    {
        gameObject.SetActive(true);
        TimeManager.instance.Pause(true);
        MusicPlayer.instance.PreventBackMusicUse(true);

        MoneySample.transform.FindChild("Label").GetComponent<Text>().text = m_Money.ToString() + Unit;
        MoneySample.isOn = false;
        // The money toggle is reset off and hidden when nothing is owed.
        MoneySample.gameObject.SetActive(m_Money > 0);
    }
}
