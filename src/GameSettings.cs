/*
 * Balance singleton of global tuning values edited in the inspector: calendar start, day and light
 * hours, costs, report rewards and penalties, shared NPC actions, the job list and the initial
 * player state. Other code reads it through BalanceSingleton<GameSettings>.instance;
 * ReportChecker, for instance, takes the report award and both penalties from here.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

public class GameSettings : BalanceSingleton<GameSettings>
{
	[InspectorHeader("Паметры")]
	[InspectorName("Год")]
	public int m_StartYear = 1984;
	[InspectorName("Месяц")]
	public int m_StartMonth = 1;
	[InspectorName("День")]
	public int m_StartDay = 1;
	                               
	/// <summary>
	/// The Range attribute limits the hour fields to 0–24 in the inspector.
	/// </summary>
	[Range(0, 24)]
	[InspectorName("Час начала дня")]
	public int m_DayStartHour = 6;
	
	/// <summary>
	/// Has no initializer, so it is 0 unless set in the inspector.
	/// </summary>
	[Range(0, 24)]
	[InspectorName("Час окончания дня")]
	public int m_DayEndHour;
	                                 
	[Range(0, 24)]
	[InspectorName("Час рассвета")]
	public int m_DawnHour = 6;
	                                
	[Range(0, 24)]
	[InspectorName("Час заката")]
	public int m_SundownHour = 18;
	
	[InspectorName("Плата за лечение")]
	public int m_HealthCost = 300;
	[InspectorName("Максимальный кредит")]
	public int m_MaxCredit = 500;
	[InspectorName("Задержка после выселения")]
	public GameTime m_DeadCountdown;
	[InspectorName("Иконка поломки")]
	public Image m_BrokeIcon;
	[InspectorName("Вероятность поломки")]
	public float m_BrokeKoeff = 0.5f;
	[InspectorName("Длительность отмены действия")]
	public int m_NPCActionCanceling = 1;
	[InspectorName("WTF иконка")]
	public Sprite m_WTFIcon;
	public float m_WTFDelay = 10f;
	[InspectorName("Время проверки характеристики и рапорта")]
	public GameTime ReportCheckTime = new GameTime { seconds = 3600};
	[InspectorName("Наказание за неверный рапорт")]
	public readonly int m_ReportPenalty = 10;
    [InspectorName("Награда за верный рапорт")]
    public readonly int m_ReportAward = 10;
	[InspectorName("Наказание за неверную характеристику")]
	public readonly int m_CharacteristicPenalty = 10;
	[InspectorName("Награда за собранную в досье информацию")]
	public readonly int InfoReward = 15;
	[InspectorName("Лимит краж")]
	public readonly int StealLimit = 10;
	[InspectorName("Скорость прятанья вещей")]
	public float m_PropsOutDelay = 2f;

	public readonly ShopItems m_ShopItems;
	public readonly NPCTypesSettings m_NpcTypes;

	public InventoryItemsList GeneratedAllItems;
	//------NPC-Actions-------
	[InspectorHeader("Глобальные NPCActions")]
	[InspectorName("Действие на починку")]
	[InspectorMargin(8)]
	public NPCAction m_RepairedAction;
	[InspectorName("Осмотреть")]
	public NPCAction m_SeeIt;
	[InspectorName("Открыть дверь")]
	public NPCAction m_OpenDoorAction;
	[InspectorName("Ругаться на игрока")]
	public NPCAction m_OffenceAction;
	[InspectorName("Ненависть на игрока")]
	public NPCAction m_HatePlayer;
	[InspectorName("Экшены для диалогов")]
	public NPCAction[] m_DialogueActions;
	[InspectorName("Выезд из квартиры")]
	public NPCAction m_MoveOutAction;
	[InspectorName("Скорбь по ушедшим")]
	public NPCAction m_CryAction;
	[InspectorName("Ждем полицейских")]
	public NPCAction m_WaitCops;
	[InspectorName("Обнаружил пропажу")]
	public NPCAction m_SearchSomething;
	[InspectorName("Что то случилось")]
	public NPCAction m_What;

	[InspectorHeader("Глобальные NPCActions")]
	[InspectorName("Перечень профессий")]
	[InspectorMargin(8)]
	public Job[] Jobs;

	//------Params-------
	public readonly int initalMoney = 1000;
	public readonly int initialStatePoints = 300;
	[InspectorName("Начальное доверие гос-ва")]
	[Range(0f, 100f)]
	public readonly float initalTrust = 30f;
	[InspectorName("Макс. доверие гос-ва")]
	[Range(0f, 100f)]
	public readonly float maxTrust = 100f;
	[InspectorName("Длительность суток(мин)")]
	public readonly float dayLenght = 3f; //минут


	/// <summary>
	/// Game seconds per real second: the 86400 seconds of a day over the day length in real
	/// seconds. With the default of 3 minutes, 86400 / 180 = 480, so one real second moves the
	/// clock by 8 game minutes.
	/// </summary>
	public float timeKoefficient
	{
		get { return 86400f / (dayLenght * 60f); }
	}

}
