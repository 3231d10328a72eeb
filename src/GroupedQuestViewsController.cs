/*
 * Keeps the list of quest panels and merges grouped quests into one panel per group and list.
 * Changes to either quest collection are passed to every panel, and any panel that answers true is
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GroupedQuestViewsController : MonoBehaviour {

	private List<GroupedQuestView> views = new List<GroupedQuestView>();

	public bool ActiveQuests;

	void Start(){
		BehaviourSingleton<QuestManager>.instance.activeQuests.ChangedEvent += OnQuestsModified;
		BehaviourSingleton<QuestManager>.instance.inactiveQuests.ChangedEvent += OnQuestsModified;
	}

	void OnQuestsModified (ObservableCollectionEvent operation, object[] objects){
		var quests = objects.Select(o => o as Quest).ToArray();

		// Iterates a copy because DestroyView removes panels from views during the loop.
		views.ToList().ForEach(v => {
			if(v.OnQuestsModified(quests))
				DestroyView(v);
		});
	}

	public void DestroyView(GroupedQuestView view){
		view.gameObject.SetActive(false);
		Destroy(view.gameObject);
		views.Remove(view);
	}

	private void AddView(GroupedQuestView view, Quest quest){
		view.AddQuest(quest);
		views.Add(view);
	}

	public void CreateOrUpdateQuestView(GroupedQuestView view, Quest quest, bool showQuest){
		view.ActiveQuests = ActiveQuests;
		if(!showQuest){
			DestroyView(view);
			return;
		}

		if(string.IsNullOrEmpty(quest.GroupId)){
			AddView(view, quest);
		} else {
			// A panel matches when it belongs to the same list and its first quest has this group
			// id. The new panel is then discarded and the quest joins the match.
			var presumedView = views.Where(v => v.ActiveQuests == ActiveQuests && quest.GroupId.Equals(v.Quests.Select(q => q.GroupId).FirstOrDefault()))
				.FirstOrDefault();

			if(presumedView != null){
				DestroyView(view);
				presumedView.AddQuest(quest);
			} else {
				AddView(view, quest);
			}
		}
	}
}
