/*
 * Base for a quest panel that can hold several quests of one group, kept in Quests from Awake on.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GroupedQuestView : MonoBehaviour {

	public abstract void AddQuest(Quest quest);
	public abstract bool OnQuestsModified(Quest[] quests);
	
	public List<Quest> Quests{ get ; private set;}

	public bool ActiveQuests;

	void Awake(){
		Quests = new List<Quest>();
	}
}
