/*
 * Backs a debug panel and keeps an on-screen frame-rate readout. The public methods act on other
 * singletons: they reload the "main_screen" scene, start a global police search, toggle dark
 * zones, lock the basement camera, switch music, and grant items, money or state points. Update
 * counts frames over a window of unscaled time and turns the count into frames per second. OnGUI
 * draws that figure each GUI pass as a label, coloured by speed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class Cheats : BehaviourSingleton<Cheats> {
    
    /// <summary>
    /// Length of each FPS sampling window in unscaled seconds. Start and OnEnable both reset the
    /// countdown to this value.
    /// </summary>
    public float m_FpsMeasureInterval = 0.5f;

    public GameObject Music;

    /// <summary>
    /// Seconds left in the current window. The next two fields gather frames and elapsed time
    /// across the window, and m_Fps holds the last finished result.
    /// </summary>
    float m_FpsTimer;
    float m_FpsMeasureFrames;
    float m_DeltaTime;
    float m_Fps;

    void Start()
    {
        m_FpsTimer = m_FpsMeasureInterval;
    }
    public void RestartScene() {
        SceneManager.LoadScene("main_screen");
    }

    public void PoliceSearch() {
        BehaviourSingleton<Police>.instance.StartGlobalSearch();
    }

    public void OnFogWar(bool check)
    {
        DarkZoneGameplay[] darkZone = FindObjectsOfType<DarkZoneGameplay>();

        foreach (DarkZoneGameplay zone in darkZone)
        {
            if (check)
            {
                zone.enabled = true;
                zone.Show();
            }
            else
            {
                zone.Hide();
                zone.enabled = false;
            }
        }
    }

    public void OnBasementLock(bool _check)
    {
        if (_check)
        {
            RTSCameraController.instance.BasementLock();
        }
        else
        {
            RTSCameraController.instance.BasementUnlock();
        }
    }

    public void OnMusic(bool _value)
    {
        Music.SetActive(_value);
    }

    public void AddBomb()
    {
        BehaviourSingleton<Player>.instance.inventory.Add(InventoryItemBase.FindItem("bomb"));
        // Resources.FindObjectsOfTypeAll also searches loaded assets and inactive objects.
        // FirstOrDefault yields null when no furniture item is named exactly "picture".
        BehaviourSingleton<Player>.instance.inventory.Add(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>().FirstOrDefault(i => i.name.Equals("picture")));
        BehaviourSingleton<Player>.instance.inventory.Add(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>().FirstOrDefault(i => i.name.Equals("piano")));
    }

    public void AddMoney()
    {
        BehaviourSingleton<Funds>.instance.AddMoney(3000);
    }

    public void AddStatePoints()
    {
        BehaviourSingleton<Funds>.instance.AddStatePoints(100);
    }

    public void DeductionStatePoints()
    {
        // Deducts by passing a negative amount to the same AddStatePoints call.
        BehaviourSingleton<Funds>.instance.AddStatePoints(-100);
    }

    void Update()
    {
        if (m_FpsTimer != 0)
        {
            // Min clamps the timer to exactly zero instead of letting it go negative, so the == 0
            // check below fires. For example, 0.02 s left and a 0.033 s frame gives 0. The frame's
            // full delta is still added to m_DeltaTime.
            m_FpsTimer -= Mathf.Min(Time.unscaledDeltaTime, m_FpsTimer);
            m_DeltaTime += Time.unscaledDeltaTime;
            ++m_FpsMeasureFrames;
        }

        if (m_FpsTimer == 0)
        {
            // Example: 30 frames over 0.5 s gives 60 fps. The counters then restart for the next
            // window.
            m_Fps = m_FpsMeasureFrames / m_DeltaTime;
            m_DeltaTime = 0;
            m_FpsMeasureFrames = 0;
            m_FpsTimer = m_FpsMeasureInterval;
        }
    }

    void OnEnable()
    {
        m_FpsTimer = m_FpsMeasureInterval;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // The strip spans the full width and is 2% of the screen height, and the font uses the
        // same size. With integer division, a 1080-pixel screen gives 2160/100 = 21 px.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        // Milliseconds per frame. For example, 60 fps gives 16.7 ms.
        float msec = 1000 / m_Fps;

        // Red below 10 fps, yellow from 10 up to 30, white at 30 and above.
        if (m_Fps < 10)
            style.normal.textColor = Color.red;
        else if (m_Fps < 30)
            style.normal.textColor = Color.yellow;
        else
            style.normal.textColor = Color.white;

        // "0." rounds fps to a whole number and "0.0" keeps one decimal for ms, for example "60
        // fps 16.7 ms".
        string text = string.Format("{0:0.} fps {1:0.0} ms", m_Fps, msec);
        GUI.Label(rect, text, style);
    }
}
