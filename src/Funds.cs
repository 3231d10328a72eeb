/*
 * Tracks the player's money and state points, and how much of each was gained or spent today,
 * split by source. The private money and statePoints setters carry the changes from the Add, Buy
 * and penalty methods: they fire change events with the difference, and the money setter also
 * shows the debt and arrest messages. After changing a balance, most of these methods add the
 * amount to one daily counter, and the four daily properties sum those counters. The counters
 * reset when TimeManager starts a new day. Every field is written to and read from the save queue
 * in one fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Funds : BehaviourSingleton<Funds>, SaveLoadHandler
{
    /// <summary>
    /// Receives the signed difference, e.g. +20 when money goes from 100 to 120; it does not fire
    /// when the value is unchanged or when OnLoad restores the fields.
    /// </summary>
    public event Action<int> ChangeMoneyEvent;
    public event Action<int> ChangeStatePointsEvent;

    int m_Money;

    //flag for display warn message in game for ignor poor player
    bool m_PlayerWarned = false;

    //NEW SYSTEM 
    int m_StatePoints;

    //daily profit money
    private int m_DailyQuestsAward;
    /// <summary>
    /// Penalty and purchase counters hold negative sums, e.g. a -50 quest result adds -50 to the
    /// quest penalty counter; the cost properties negate their totals.
    /// </summary>
    private int m_DailyQuestsPenalties;
    private int m_DailyQuestsAwardSP;
    private int m_DailyQuestsPenaltiesSP;
    private int m_DailyDialoguesAward;
    private int m_DailyDialoguesPenalties;
    private int m_DailyDialoguesAwardSP;
    private int m_DailyDialoguesPenaltiesSP;
    private int m_DailySalesNpc;
    private int m_DailyPurchasesNpc;
    private int m_DailyReportsAward;
    private int m_DailyReportsPenalty;
    private int m_DailyCharacteristicsAward;
    private int m_DailyCharacteristicsPenalty;
    private int m_DailyBlackmailAward;
    private int m_DailyDossierAwardSP;

    /// <summary>
    /// OnLoad must dequeue the same values in the same order and types, so a new field has to be
    /// added at the same position in both methods.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_Money);
        data.Enqueue(m_PlayerWarned);
        data.Enqueue(m_StatePoints);
        data.Enqueue(m_DailyQuestsAward);
        data.Enqueue(m_DailyQuestsPenalties);
        data.Enqueue(m_DailyQuestsAwardSP);
        data.Enqueue(m_DailyQuestsPenaltiesSP);
        data.Enqueue(m_DailyDialoguesAward);
        data.Enqueue(m_DailyDialoguesPenalties);
        data.Enqueue(m_DailyDialoguesAwardSP);
        data.Enqueue(m_DailyDialoguesPenaltiesSP);
        data.Enqueue(m_DailySalesNpc);
        data.Enqueue(m_DailyPurchasesNpc);
        data.Enqueue(m_DailyReportsAward);
        data.Enqueue(m_DailyReportsPenalty);
        data.Enqueue(m_DailyCharacteristicsAward);
        data.Enqueue(m_DailyCharacteristicsPenalty);
        data.Enqueue(m_DailyBlackmailAward);
        data.Enqueue(m_DailyDossierAwardSP);
        data.Enqueue(m_DailyPurchases);
        data.Enqueue(m_DailyPurchasesSP);
        data.Enqueue(m_DailyApartmentsRepairs);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        m_Money = (int)data.Dequeue();
        m_PlayerWarned = (bool)data.Dequeue();
        m_StatePoints = (int)data.Dequeue();
        m_DailyQuestsAward = (int)data.Dequeue();
        m_DailyQuestsPenalties = (int)data.Dequeue();
        m_DailyQuestsAwardSP = (int)data.Dequeue();
        m_DailyQuestsPenaltiesSP = (int)data.Dequeue();
        m_DailyDialoguesAward = (int)data.Dequeue();
        m_DailyDialoguesPenalties = (int)data.Dequeue();
        m_DailyDialoguesAwardSP = (int)data.Dequeue();
        m_DailyDialoguesPenaltiesSP = (int)data.Dequeue();
        m_DailySalesNpc = (int)data.Dequeue();
        m_DailyPurchasesNpc = (int)data.Dequeue();
        m_DailyReportsAward = (int)data.Dequeue();
        m_DailyReportsPenalty = (int)data.Dequeue();
        m_DailyCharacteristicsAward = (int)data.Dequeue();
        m_DailyCharacteristicsPenalty = (int)data.Dequeue();
        m_DailyBlackmailAward = (int)data.Dequeue();
        m_DailyDossierAwardSP = (int)data.Dequeue();
        m_DailyPurchases = (int)data.Dequeue();
        m_DailyPurchasesSP = (int)data.Dequeue();
        m_DailyApartmentsRepairs = (int)data.Dequeue();
        // OnLoad writes the fields directly, so no change event fires and no debt message appears;
        // the GUI is refreshed here instead.
        BehaviourSingleton<SceneGui>.instance.UpdateFunds(m_Money, m_StatePoints);
    }

    string SaveLoadHandler.HandlerID()
    {
        return gameObject.GetUID();
    }

    public int dailyProfitMoney
    {
        get
        {
            // Sums the six money award counters, which hold non-negative amounts from the split
            // Add methods and whatever AddBlackmailMoney received.
            return m_DailyQuestsAward + m_DailyDialoguesAward + m_DailySalesNpc + m_DailyCharacteristicsAward + m_DailyReportsAward + m_DailyBlackmailAward;
        }
    }

    public int dailyProfitSP
    {
        get
        {
            return m_DailyQuestsAwardSP + m_DailyDialoguesAwardSP + m_DailyDossierAwardSP;
        }
    }
    //daily costs money
    private int m_DailyPurchases;
    private int m_DailyPurchasesSP;
    private int m_DailyApartmentsRepairs;

    public int dailyCostsMoney
    {
        get
        {
            // Negates the sum of the negative counters to give a positive cost, e.g. a -50 quest
            // penalty plus a furniture purchase of 30 gives -(-50 + -30) = 80.
            return -(m_DailyApartmentsRepairs + m_DailyQuestsPenalties + m_DailyDialoguesPenalties + m_DailyPurchases + m_DailyPurchasesNpc + m_DailyCharacteristicsPenalty + m_DailyReportsPenalty);
        }
    }

    public int dailyCostsSP
    {
        get
        {
            // Same sign rule as dailyCostsMoney, e.g. a -5 dialogue penalty and a 10 state point
            // purchase give 15.
            return -(m_DailyQuestsPenaltiesSP + m_DailyDialoguesPenaltiesSP + m_DailyPurchasesSP);
        }
    }

    public int Money
    {
        get { return m_Money; }
    }

    public int StatePoints
    {
        get { return m_StatePoints; }
    }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {
        // Starting balances come from the GameSettings balance asset, so its OnEnable must already
        // have set the static instance.
        m_Money = BalanceSingleton<GameSettings>.instance.initalMoney;
        m_StatePoints = BalanceSingleton<GameSettings>.instance.initialStatePoints;
        // Every day start clears the daily counters; the day number passed in is ignored.
        BehaviourSingleton<TimeManager>.instance.DayStartedEvent += (d) => { ResetDailyValues(); };
    }

    public void ResetDailyValues()
    {
        m_DailyQuestsAward = 0;
        m_DailyQuestsPenalties = 0;

        m_DailyQuestsAwardSP = 0;
        m_DailyQuestsPenaltiesSP = 0;

        m_DailyDialoguesAward = 0;
        m_DailyDialoguesPenalties = 0;

        m_DailyDialoguesAwardSP = 0;
        m_DailyDialoguesPenaltiesSP = 0;

        m_DailySalesNpc = 0;
        m_DailyPurchasesNpc = 0;
        m_DailyReportsAward = 0;
        m_DailyReportsPenalty = 0;

        m_DailyCharacteristicsAward = 0;
        m_DailyCharacteristicsPenalty = 0;

        m_DailyBlackmailAward = 0;

        m_DailyDossierAwardSP = 0;

        m_DailyPurchases = 0;
        m_DailyPurchasesSP = 0;

        m_DailyApartmentsRepairs = 0;
    }


    public int money
    {
        get
        {
            return m_Money;
        }

        // The Add, Buy and penalty methods all change money through this setter.
        private set
        {
            // The difference is taken before the store, so listeners get the change rather than
            // the new total.
            int diff = value - m_Money;
            m_Money = value;
            if (diff != 0 && ChangeMoneyEvent != null)
            {
                ChangeMoneyEvent(diff);
            }
            // The flag is set here and restored only by OnLoad, so the warning appears once, the
            // first time money drops below zero, until a load brings back a false flag.
            if (m_Money < 0 && !m_PlayerWarned)
            {
                m_PlayerWarned = true;
                MessageBox.Show(string.Format(LC.T(113), BalanceSingleton<GameSettings>.instance.m_MaxCredit));
            }

            // Each assignment that leaves money below minus the credit limit shows the message
            // again, and closing it starts the arrest ending. With a limit of 500, a balance of
            // -500 does not trigger it but -501 does, along with the first warning if that is not
            // yet shown.
            if (m_Money < -BalanceSingleton<GameSettings>.instance.m_MaxCredit)
            {
                MessageBox.Show("$112", (bool ok) =>
                {
                    BehaviourSingleton<FinalScreen>.instance.FinalArrest();
                });
            }
        }
    }

    //NEW STATE POINTS SYSTEM
    public int statePoints
    {
        get
        {
            return m_StatePoints;
        }

        private set
        {
            int diff = value - m_StatePoints;
            m_StatePoints = value;
            if (diff != 0 && ChangeStatePointsEvent != null)
            {
                ChangeStatePointsEvent(diff);
            }
        }
    }

    /// <summary>
    /// Any currency other than Money is checked against state points, and a price equal to the
    /// balance passes, e.g. 100 at a balance of 100.
    /// </summary>
    public bool CanBuy(int price, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        if (_currency == InventoryItemBase.CurrencyInShop.Money)
        {
            return price <= money;
        }
        else
        {
            return price <= statePoints;
        }
    }

    //call from quests
    public void AddQuestMoney(int value)
    {
        // The balance changes first; then a zero or positive amount goes to the award counter, and
        // a negative one goes to the penalty counter as a negative number.
        money += value;
        if (value >= 0)
            m_DailyQuestsAward += value;
        else
            m_DailyQuestsPenalties += value;
    }

    public void AddQuestSP(int value)
    {
        statePoints += value;
        if (value >= 0)
            m_DailyQuestsAwardSP += value;
        else
            m_DailyQuestsPenaltiesSP += value;
    }
    //call from dialgoues
    public void AddDialogueMoney(int value)
    {
        money += value;
        if (value >= 0)
            m_DailyDialoguesAward += value;
        else
            m_DailyDialoguesPenalties += value;
    }

    public void AddDialogueSP(int value)
    {
        statePoints += value;
        if (value >= 0)
            m_DailyDialoguesAwardSP += value;
        else
            m_DailyDialoguesPenaltiesSP += value;
    }

    public void AddNpcSaleMoney(int value)
    {
        // Negative amounts count as NPC purchases, which dailyCostsMoney includes.
        money += value;
        if (value >= 0)
            m_DailySalesNpc += value;
        else
            m_DailyPurchasesNpc += value;
    }

    public void AddReportMoney(int value)
    {
        money += value;
        if (value >= 0)
            m_DailyReportsAward += value;
        else
            m_DailyReportsPenalty += value;
    }

    public void AddCharacteristicMoney(int value)
    {
        money += value;
        if (value >= 0)
            m_DailyCharacteristicsAward += value;
        else
            m_DailyCharacteristicsPenalty += value;
    }

    public void AddBlackmailMoney(int value)
    {
        // The amount goes to the award counter whatever its sign.
        money += value;
        m_DailyBlackmailAward += value;
    }

    public void AddDossierSP(int value)
    {
        statePoints += value;
        m_DailyDossierAwardSP += value;
    }

    public void AddMoney(int val)
    {
        // Changes the balance but no daily counter, so this amount appears in none of the daily
        // totals.
        money += val;
    }

    public void AddStatePoints(int _value)
    {
        statePoints += _value;
    }

    public void BuyFurniture(int value, string furnitureName,
        InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        // The counter changes only when Buy reports success, and the price is subtracted so the
        // counter stays negative.
        Buy(value, (bool purchased) =>
        {
            if (purchased)
            {
                if (_currency == InventoryItemBase.CurrencyInShop.Money)
                    m_DailyPurchases -= value;
                else if (_currency == InventoryItemBase.CurrencyInShop.StatePoints)
                    m_DailyPurchasesSP -= value;
            }
        }, _currency);
    }

    public void BuyRepair(int value, int apartment, System.Action<bool> buyCallback)
    {
        // buyCallback receives the result whether or not the purchase succeeded.
        Buy(value, (bool purchased) =>
        {
            if (purchased)
            {
                m_DailyApartmentsRepairs -= value;
            }
            buyCallback(purchased);
        });
    }

    bool Buy(int price, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        // When the balance is too low this returns false and changes nothing; otherwise it deducts
        // through the setters, so the change events fire.
        bool success = false;
        if (CanBuy(price, _currency))
        {
            if (_currency == InventoryItemBase.CurrencyInShop.Money)
            {
                money -= price;
            }

            else
            {
                statePoints -= price;
            }
            success = true;
        }

        return success;
    }
    public void FightPenalty(int healthCost)
    {
        // Deducts without a CanBuy check, so money can go negative and reach the debt messages; no
        // daily counter records it.
        money -= healthCost;
    }

    void Buy(int price, System.Action<bool> buyCallback, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        // The callback runs before this method returns.
        buyCallback(Buy(price, _currency));
    }
}
