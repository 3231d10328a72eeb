/*
 * Drives the in-game HUD. It connects the pause and speed toggles to TimeManager, draws the date,
 * clock hand and day/night state each frame, and handles Space and Escape. On money or state-point
 * changes it plays a sound and animation, then after a delay rolls the displayed figure toward the
 * new total with a Lerp coroutine. Update writes those displayed values every frame, so they trail
 * the real funds during an effect.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SceneGui : BehaviourSingleton<SceneGui> {

    public float m_AddMoneyEffectTime = 1;
    public float m_AddStatePointsEffectTime = 1;

    public GameObject m_Cheats;
    public GameObject m_Debug;
    public Text m_MoneyText;
    public Text m_MoneyAddText;
    public Text m_MoneyRemoveText;
    public Animator m_MoneyAnimator;
    public Text m_StatePointsText;
    public Text m_StatePointsAddText;
    public Text m_StatePointsRemoveText;
    public Animator m_StatePointsAnimator;
    public Text m_DateText;
    public Transform m_ClockArrow;
    public Animator m_ClockAnimator;

    public Toggle m_AccelerationButton;
    public Toggle m_PauseButton;

    public InGameMenuWindow m_IngameMenu;
    public SavesWindow m_SavesWindow;
    public SettingsWindow m_SettingsWindow;

    public PropsInventoryWindow m_PropsInventoryWindow;

    public NpcShopWindow m_NpcShopWindow;

    public ApartmentWindow m_ApartmentWindow;
    
    public TelegramsController m_Telegram;

    public Worktable m_Worktable;

    public AudioSource m_MoneyAudio;
    public AudioSource m_ClockAudio;

    /// <summary>
    /// Displayed values and pending change totals. The effect flags let only one animation and roll
    /// run at a time for each counter.
    /// </summary>
    int m_MoneyValue, m_MoneyDiff;
    bool m_MoneyEffect;
    int m_StatePointsValue, m_StatePointsDiff;
    bool m_StatePointsEffect;

    void Start()
    {
        Application.runInBackground = false;

        // Pressing acceleration while paused first turns the pause toggle off, which fires the
        // pause listener and calls Pause(false), and only then calls SpeedUp. The UI selection is
        // cleared so the toggle is not left as the selected object.
        m_AccelerationButton.onValueChanged.AddListener(delegate(bool value)
        {
            m_AccelerationButton.GetComponent<Animator>().SetBool("Pressed", value);

            EventSystem.current.SetSelectedGameObject(null);

            if (TimeManager.instance.paused)
            {
                m_PauseButton.isOn = false;
            }

            TimeManager.instance.SpeedUp(value);
        });

        m_PauseButton.onValueChanged.AddListener(delegate(bool value)
        {
            m_PauseButton.GetComponent<Animator>().SetBool("Pressed", value);

            EventSystem.current.SetSelectedGameObject(null);

            TimeManager.instance.Pause(value);
        });

        // Changes add up while an effect is pending. For example, +100 then +50 within the delay
        // shows "150", and the roll runs from the old value to old+150. The sign picks the text
        // and timing: losses show longer (1.3 s) and roll faster (0.79).
        Funds.instance.ChangeMoneyEvent += (int diff) =>
        {
            m_MoneyDiff += diff;

            float showTime = 1.25f;
            float roll = 0.87f;

            if (m_MoneyDiff > 0)
            {
                m_MoneyAddText.text = m_MoneyDiff.ToString();
            }
            else
            {
                m_MoneyRemoveText.text = m_MoneyDiff.ToString();
                showTime = 1.3f;
                roll = 0.79f;
            }

            m_MoneyAudio.Play();

            // Only the first change in a burst starts the animation and the delayed roll. Later
            // changes just update the diff and its text.
            if (!m_MoneyEffect)
            {
                m_MoneyEffect = true;
                m_MoneyAnimator.SetTrigger(m_MoneyDiff > 0 ? "Add" : "Remove");

                Misc.DelayedAction(this, showTime, () =>
                {
                    // The start and end values are read when the delayed action runs, so changes
                    // made during the delay are included.
                    StartCoroutine(Actions.Lerp(m_MoneyValue, m_MoneyValue + m_MoneyDiff, roll,
                        (float val, bool complete) =>
                        {
                            m_MoneyValue = (int)val;

                            if (complete)
                            {
                                m_MoneyDiff = 0;
                                m_MoneyEffect = false;
                                // Snaps to the real balance on completion. This absorbs truncation
                                // from the (int) cast and any change that arrived after the roll
                                // began, whose diff is reset to zero here.
                                m_MoneyValue = Funds.instance.money;
                            }
                        }));
                }, true);
            }
        };

        // Same flow as money, with its own fields and animator, but it plays the money audio
        // source.
        Funds.instance.ChangeStatePointsEvent += (int diff) =>
        {
            m_StatePointsDiff += diff;

            float showTime = 1.25f;
            float roll = 0.87f;

            if (m_StatePointsDiff > 0)
            {
                m_StatePointsAddText.text = m_StatePointsDiff.ToString();
            }
            else
            {
                m_StatePointsRemoveText.text = m_StatePointsDiff.ToString();
                showTime = 1.3f;
                roll = 0.79f;
            }

            m_MoneyAudio.Play();

            if (!m_StatePointsEffect)
            {
                m_StatePointsEffect = true;
                m_StatePointsAnimator.SetTrigger(m_StatePointsDiff > 0 ? "Add" : "Remove");

                Misc.DelayedAction(this, showTime, () =>
                {
                    StartCoroutine(Actions.Lerp(m_StatePointsValue, m_StatePointsValue + m_StatePointsDiff, roll,
                        (float val, bool complete) =>
                        {
                            m_StatePointsValue = (int)val;

                            if (complete)
                            {
                                m_StatePointsDiff = 0;
                                m_StatePointsEffect = false;
                                m_StatePointsValue = Funds.instance.statePoints;
                            }
                        }));
                }, true);
            }
        };

        // Sets the starting display directly, with no animation.
        UpdateFunds(Funds.instance.money, Funds.instance.statePoints);
        m_Telegram.Init();
    }

    public void AccelerationOff()
    {
        m_AccelerationButton.isOn = false;
    }

    public GameObject FindChildObject(string path)
    {
        return transform.FindChild(path).gameObject;
    }

    public void ShowPropsInventory(SearchableProps o)
    {
        m_PropsInventoryWindow.Show(o);
    }

    public void ClosePropsInventory()
    {
        m_PropsInventoryWindow.Close();
    }

    void Update()
    {
        DateTime dateTime = TimeManager.instance.DateTime;

        // Shows the day number followed by the month name from Misc.MonthToString.
        m_DateText.text = string.Format("{0} {1}", dateTime.Day.ToString(), Misc.MonthToString(dateTime.Month));

        m_MoneyText.text = m_MoneyValue.ToString();
        m_StatePointsText.text = m_StatePointsValue.ToString();

        // clock
        float angle = -((dateTime.Hour % 12) + dateTime.Minute / 60.0f + dateTime.Second / 3600.0f) * 360 / 12;
        // The hour hand turns 30 degrees per hour on a 12-hour dial and is negated to run
        // clockwise. For example, 15:30 gives 3.5 × 30 = 105, so -105.
        m_ClockArrow.transform.localEulerAngles = new Vector3(0, 0, angle);

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Flipping the toggle fires its listener, which pauses or resumes. When time is now
            // running, the button's animator is also sent "Normal".
            m_PauseButton.isOn = !m_PauseButton.isOn;
            if (!TimeManager.instance.paused)
            {
                m_PauseButton.GetComponent<Animator>().SetTrigger("Normal");
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the topmost closeable window. The in-game menu opens only when nothing
            // was closed.
            if (!CloseableWindowsStack.instance.CloseTopWindow())
            {
                m_IngameMenu.Show();
            }
        }

        DateTime cur = TimeManager.instance.DateTime;
        // Day runs from the dawn hour inclusive to the sundown hour exclusive. The clock sound
        // plays only when this differs from the animator's stored bool, so once per transition.
        bool isDay = cur.Hour >= GameSettings.instance.m_DawnHour && cur.Hour < GameSettings.instance.m_SundownHour;
        if (m_ClockAnimator.GetBool("day") != isDay) {
            m_ClockAudio.Play();
        }
        m_ClockAnimator.SetBool("day", isDay);
    }

    /// <summary>
    /// Replaces both displayed values at once and bypasses the roll. Pending diffs are left
    /// untouched.
    /// </summary>
    public void UpdateFunds(int money, int state_points)
    {       
        m_MoneyValue = money;
        m_StatePointsValue = state_points;
    }

    public void ShowNpcShopWindow(Npc npc)
    {
        m_NpcShopWindow.Show(npc);
    }

    public void ShowApartmentWindow(Apartment apartment)
    {
        // Opens the apartment through the Book's dossier page and then shows the Book.
        Book.instance.OpenDossierPage(apartment);
        Book.instance.Show(true);
    }

    public void ShowWorktable()
    {
        m_Worktable.Show(true);
    }
}
