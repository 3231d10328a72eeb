/*
 * Binds the active quests to quest log views on start and reports whether the other quest views
 * are collapsed.
 */
using System.Linq;
using UnityEngine;

public class Log : MonoBehaviour
{
    public ListView ActiveQuestsList;
    
	private void Start ()
	{
	    var viewsController = GetComponent<GroupedQuestViewsController>();
        ActiveQuestsList.SetDataSource<QuestViewLog, Quest>(QuestManager.instance.activeQuests,
            (questView, quest) => viewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInLog), true);
	}
	
	private void Update ()
	{
	}

    public bool AllViewsCollapsedExcept(QuestViewLog view)
    {
        var views = GetComponentsInChildren<QuestViewLog>();
        if (views.Length <= 1)
            return true;
        // Views in other groups are checked; for an ungrouped view, the other ungrouped views are
        // checked too. Same-group siblings of a grouped view are ignored, and one view or none
        // gives true.
        return views.Where(v => view.QuestsGroupId == string.Empty && !v.Equals(view) || v.QuestsGroupId != view.QuestsGroupId).All(v => v.Collapsed);
    }
}
