/*
 * Builds the developer panel and the debug console under the scene's GUI root, and stores both
 * GameObjects in s_SceneGui so other code can show or hide them. Each panel control is wired
 * directly to a Cheats method, and then all the panel's children are stacked downward. The console
 * gets a scroll view with a hidden Line label, plus a DebugSelectionController that holds the
 * selected tenant's stat labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The developer panel (Cheats: its buttons and toggles, the FPS readout) and the debug
        /// console (DebugConsole, shown and hidden by D) with the selected tenant's stats.
        /// </summary>
        static partial void BuildCheats()
        {
            var cheats = Build.Ui("Cheats", s_Gui.transform, new Vector2(70, 1040)).AddComponent<Cheats>();
            s_SceneGui.m_Cheats = cheats.gameObject;
            cheats.Music = Part<MusicPlayer>().gameObject;
            var panel = cheats.transform;
            Build.Button(panel, "AddMoney", cheats.AddMoney);
            Build.Button(panel, "AddStatePoints", cheats.AddStatePoints);
            Build.Button(panel, "DeductionStatePoints", cheats.DeductionStatePoints);
            Build.Button(panel, "AddBomb", cheats.AddBomb);
            Build.Button(panel, "RestartScene", cheats.RestartScene);
            Build.Button(panel, "PoliceSearch", cheats.PoliceSearch);
            // FogWar and Music start on and BasementLock starts off. The listeners are added only
            // after each toggle is created, so setting those starting values cannot reach them.
            Build.Toggle(panel, "FogWar", true).onValueChanged.AddListener(cheats.OnFogWar);
            Build.Toggle(panel, "BasementLock").onValueChanged.AddListener(cheats.OnBasementLock);
            Build.Toggle(panel, "Music", true).onValueChanged.AddListener(cheats.OnMusic);
            // Places every child 32 units below the one before, in creation order. The six buttons
            // land at y 0 through -160, then the three toggles at -192, -224 and -256.
            for (int i = 0; i < panel.childCount; i++)
                panel.GetChild(i).localPosition = new Vector3(0, -32 * i, 0);

            var console = Build.Ui("Debug", s_Gui.transform, new Vector2(1700, 540), new Vector2(400, 600)).AddComponent<Image>().gameObject.AddComponent<DebugConsole>();
            s_SceneGui.m_Debug = console.gameObject;
            console.Scroll = Build.Ui("Scroll", console.transform).AddComponent<ScrollRect>();
            console.Scroll.content = Build.Ui("Lines", console.Scroll.transform).GetComponent<RectTransform>();
            console.TextElement = Build.Label(console.Scroll.content, "Line");
            // Hidden, so the Line label itself never shows as an entry in the list.
            console.TextElement.gameObject.SetActive(false);

            var selection = Build.Ui("Selection", console.transform).AddComponent<DebugSelectionController>();
            var texts = selection.transform;
            selection.Name = Build.Label(texts, "Name");
            selection.Type = Build.Label(texts, "Type");
            // Unlike the other stats, Job is a LocalizedText rather than a plain label.
            selection.Job = Build.Ui("Job", texts).AddComponent<LocalizedText>();
            selection.MoodValue = Build.Label(texts, "Mood");
            selection.PatriotValue = Build.Label(texts, "Patriotism");
            selection.LoyaltyValue = Build.Label(texts, "Loyalty");
            selection.Event = Build.Label(texts, "Event");
            selection.Target = Build.Label(texts, "Target");
        }
    }
}
