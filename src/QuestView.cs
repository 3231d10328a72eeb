/*
 * A quest panel that lists the completion conditions of its quests, strikes through completed
 * ones, shows time left for timed conditions and sums the rewards of every quest it holds. It
 * answers the controller's change notification with whether it no longer belongs in its list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class QuestView : GroupedQuestView {
	public Text m_Header;
	public Text m_Text;
	public GameObject m_ConditionsHeader;
	public ListView m_Conditions;
	public Color m_CompleteColor;

	public GameObject[] m_Circles = new GameObject[3];
	public float[] m_Thresholds = new float[]{1f, 0.6f, 0.2f, 0f};

	public Text m_TimeText;
	public Animator m_TimeAnimator;

	public Image m_CompletePrint;
	public Image m_ExpiredPrint;
	public Image m_GiverImage;

	public GameObject m_RewardTitle;
	public GameObject m_RewardPlate;
	public GameObject m_RewardMoney;
	public GameObject m_RewardState;

	public override void AddQuest(Quest quest){
		// The first quest clears rows left in the reused list, and later quests of a group append
		// to it. The header, text and giver come from the latest quest.
		if(Quests.Count == 0){
			m_Conditions.Clear();
		}

		Quests.Add(quest);

		m_Header.text = LC.T(quest.Header);
		m_Text.text = LC.T(quest.Description);

		if(quest.Giver)
			m_GiverImage.sprite = quest.Giver.Photo;

		foreach(var completion in quest.Completions){
			if(completion.Show){
				m_HasConditions = true;
				m_Conditions.Append<Transform, QuestCondition>(completion.CompleteConditions, (transform, condition) => {
					condition.ListenChanges(_description => {
						transform.FindChild("text").GetComponent<Text>().text = _description;
					});			
					condition.CompleteEvent += OnConditionCompleted;
				});

				// Panels in the inactive list mark conditions that are already complete when they
				// are added, instead of waiting for a completion event.
				if(!ActiveQuests){
					completion.CompleteConditions.Modify(condition => {
						if(condition.complete){
							OnConditionCompleted(condition);
						}
					});
				}
			}

			completion.CompleteConditions.Modify(condition => {
				if(condition is TimedOutCondition){
					m_HasTimedCondition = true;

					(condition as TimedOutCondition).Tick += (_remaining, _time) => {
						m_TimeText.text = Mathf.RoundToInt(_remaining / 3600).ToString();
						// The animator gets the elapsed share: 1800 s left of 3600 s gives 0.5. It
						// is fed only while initialized; an inactive animator object skips it.
						if(m_TimeAnimator.isInitialized)
							m_TimeAnimator.SetFloat("koeff", 1f - _remaining / _time);
					};
				}
			});
		}

		// Neither flag is ever reset, so once any added quest has shown or timed conditions, the
		// header or the timer stays visible.
		m_ConditionsHeader.SetActive(m_HasConditions);
		m_TimeAnimator.gameObject.SetActive(m_HasTimedCondition);

		// Rewards add up over the group: quests worth 100 and 50 money show 150. A zero total
		// hides its row, and two zero totals hide the title and plate too.
		var moneyReward = Quests.Sum(q => q.MoneyReward);
		var stateReward = Quests.Sum(q => q.StateReward);

		m_RewardMoney.GetComponentInChildren<Text>(true).text = moneyReward.ToString();
		m_RewardMoney.SetActive(moneyReward != 0);
		
		m_RewardState.GetComponentInChildren<Text>(true).text = stateReward.ToString();
		m_RewardState.SetActive(stateReward != 0);

		m_RewardTitle.SetActive(moneyReward != 0 || stateReward != 0);
		m_RewardPlate.SetActive(moneyReward != 0 || stateReward != 0);
	}

	private bool m_HasTimedCondition;
	private bool m_HasConditions;

	private void OnConditionCompleted(Condition _c){
		var item = m_Conditions.GetItem(_c);
		if(item){
			var text = item.GetComponentInChildren<Text>(true);
			text.color = m_CompleteColor;
			item.GetComponentInChildren<Animator>(true).enabled = true;
			item.FindChild("text/line").gameObject.SetActive(true);
		}
	}

	public override bool OnQuestsModified(Quest[] quests){
		if(quests == null || Quests == null)
			return false;

		Quests.Intersect(quests).Modify(quest => {
			quest.Completions.SelectMany(c => c.CompleteConditions)
				.Where(c => c.complete)
				.Modify(c => OnConditionCompleted(c));
		});

		if(Quests.Count == 0)
			return false;

		// Returns true when the panel belongs in the other list. For an ungrouped quest, that
		// means complete in the active list or incomplete in the inactive one. For a group, it
		// means all quests complete in the active list, or any quest incomplete in the inactive
		// list.
		if(string.IsNullOrEmpty(Quests[0].GroupId)){
			return ActiveQuests && Quests[0].complete || !ActiveQuests && !Quests[0].complete;
		}

		if(ActiveQuests && BehaviourSingleton<QuestManager>.instance.GetQuestsGroup(Quests[0].GroupId).All(q => q.complete)){
			return true;
		} else {
			return !ActiveQuests && BehaviourSingleton<QuestManager>.instance.GetQuestsGroup(Quests[0].GroupId).Any(q => !q.complete);
		}
	}

	void Update(){
	}
}
