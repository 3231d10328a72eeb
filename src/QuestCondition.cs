using System;

public abstract class QuestCondition : Condition
{
    public String Description;
    private event Action<String> m_UpdateDescription;

    public virtual void OnActivated()
    {
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// The new listener gets the current description at once, so the UI need not wait for the next
    /// change.
    /// </summary>
    public void ListenChanges(Action<String> _callback)
    {
        m_UpdateDescription += _callback;
        DescriptionChagend();
    }

    protected void DescriptionChagend()
    {
        if (Description == null || m_UpdateDescription == null)
            return;
        // The text passes through LC.T before DescriptionUpdater, so overrides receive the
        // localized text and can add progress to it.
        m_UpdateDescription(DescriptionUpdater(LC.T(Description)));
    }

    /// <summary>
    /// Обработчик событий отображающих прогресс выполнения условия
    /// </summary>
    /// <param name="_description"></param>
    /// <returns></returns>
    protected virtual String DescriptionUpdater(String _description)
    {
        return _description;
    }
}
