/*
 * Ties the level to the day cycle: each new day passes its number to QuestManager's
 * BeginDayCondition checks, and ApplicationQuit returns to the main_menu scene.
 */
using FullInspector;
using UnityEngine.SceneManagement;

public class Level : BehaviourSingleton<Level>
{
    public GameSettings GameSettings;


    void Awake()
    {
    }
    void Start()
    {
        TimeManager.instance.DayStartedEvent += OnDayStarted;
    }
    
    public void ApplicationQuit()
    {
        SceneManager.LoadScene("main_menu");
    }
    private void OnDayStarted(int day)
    {
        QuestManager.instance.InvokeCondition<BeginDayCondition>(day);
    }

    void CollectRentAndCosts()
    {
    }
}
