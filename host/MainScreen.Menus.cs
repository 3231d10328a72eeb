/*
 * Builds the main screen's in-game menu, saves window and settings window, and fits the main
 * camera with image effects and a QualityManager. The saves and settings windows are made first
 * because the menu's buttons are bound to their Show methods. The same two factory methods also
 * serve the main menu scene. Every window comes from Window<T> and closes on Escape through its
 * CloseableWindow. Label and button texts are given as "$" string ids.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
    /// <summary>
    /// The menus: the in-game menu (Escape), the saves window and the settings window (also in
    /// main_menu), the Steam overlay hook and the quality keys on the main camera.
    /// </summary>
    public static partial class Scenes
    {
        static partial void BuildMenus()
        {
            var gui = s_Gui.transform;
            var saves = s_SceneGui.m_SavesWindow = SavesWindow(gui);
            var settings = s_SceneGui.m_SettingsWindow = SettingsWindow(gui);
            var menu = Window<InGameMenuWindow>("InGameMenu", gui);
            // Escape runs the same handler as the Continue button, so both leave the menu the same
            // way.
            menu.GetComponent<CloseableWindow>().OnEscape.AddListener(menu.OnCloseButtonPressed);
            menu.m_ContinueButton = Build.Button(menu.transform, "Continue", menu.OnCloseButtonPressed, "$9001");
            menu.m_NewGameButton = Build.Button(menu.transform, "NewGame", menu.OnNewGameButtonPressed, "$9000");
            Build.Button(menu.transform, "Saves", saves.Show, "$9900");
            Build.Button(menu.transform, "Settings", settings.Show, "$9901");
            Build.Button(menu.transform, "Exit", menu.OnExitButtonPressed, "$9002");
            s_SceneGui.m_IngameMenu = menu;
            // The SteamController goes under s_Managers rather than the GUI, and it is handed the
            // menu it works with.
            Build.Add<SteamController>("SteamController", s_Managers).InGameMenu = menu;

            var camera = Part<RTSCameraController>().CameraObj.gameObject;
            // The effects are added in this order on purpose: Unity runs a camera's image effects
            // in component order, so reordering these lines changes the final picture.
            camera.AddComponent<ScreenSpaceAmbientObscurance>();
            camera.AddComponent<ScreenSpaceAmbientOcclusion>();
            camera.AddComponent<Bloom>();
            camera.AddComponent<VignetteAndChromaticAberration>();
            camera.AddComponent<Antialiasing>();
            camera.AddComponent<QualityManager>();
        }

        /// <summary>
        /// The saves: a row per save (picture, date, name, delete), a copy of the autosave, close. A
        /// copy is named after the last quest's header, a string id, so the name is localized.
        /// </summary>
        static SavesWindow SavesWindow(Transform parent)
        {
            var window = Window<SavesWindow>("SavesWindow", parent);
            window.GetComponent<CloseableWindow>().OnEscape.AddListener(window.Close);
            Build.Label(window.transform, "Title", "$9900");
            window.List = Build.Ui("List", window.transform).AddComponent<ListView>();
            // The row is built once as a template stored in m_ItemPrefab. Its Button, the delete
            // control, is created with a null click handler here.
            window.List.m_ItemPrefab = Build.Template("Save", row =>
            {
                row.AddComponent<RectTransform>();
                row.AddComponent<Image>();
                row.AddComponent<Button>();
                Build.Image(row.transform, "RawImage");
                Build.Label(row.transform, "Date");
                Build.Ui("Name", row.transform).AddComponent<LocalizedText>();
                Build.Button(row.transform, "Button", null, "$9903");
            });
            // Only the NewSave button is kept on the window. The Close button is not stored.
            window.NewSaveButton = Build.Button(window.transform, "NewSave", window.SaveGame, "$9902");
            Build.Button(window.transform, "Close", window.Close, "$9602");
            return window;
        }

        /// <summary>Volumes, quality, full screen, resolution and language; apply stores them.</summary>
        static SettingsWindow SettingsWindow(Transform parent)
        {
            var window = Window<SettingsWindow>("SettingsWindow", parent);
            window.GetComponent<CloseableWindow>().OnEscape.AddListener(window.Close);
            var t = window.transform;
            Build.Label(t, "Title", "$9901");
            // Both volume sliders run from 0 to 80. Each slider's Value label gets a
            // SliderValueLabel pointed back at that slider.
            window.MusicVolume = Build.Slider(t, "Music", 0, 80);
            Build.Label(window.MusicVolume.transform, "Text", "$9904");
            Build.Label(window.MusicVolume.transform, "Value").gameObject.AddComponent<SliderValueLabel>().Slider = window.MusicVolume;
            window.SoundVolume = Build.Slider(t, "Sound", 0, 80);
            Build.Label(window.SoundVolume.transform, "Text", "$9905");
            Build.Label(window.SoundVolume.transform, "Value").gameObject.AddComponent<SliderValueLabel>().Slider = window.SoundVolume;
            // Values takes its caption id followed by one id per choice. Quality gets four
            // choices, Fullscreen two, and Resolution none.
            window.Quality = Values(t, "Quality", "$9906", "$9910", "$9911", "$9912", "$9913");
            window.Fullscreen = Values(t, "Fullscreen", "$9907", "$9914", "$9915");
            window.Resolution = Values(t, "Resolution", "$9908");
            // Resolution has an empty Values array, so its hidden Value label is kept as
            // ValuePrefab instead, since its entries are not fixed here.
            window.Resolution.ValuePrefab = Build.Label(window.Resolution.transform, "Value").gameObject;
            window.Resolution.ValuePrefab.SetActive(false);
            var language = Build.Ui("Language", t).AddComponent<DropdownEx>();
            language.captionText = Build.Label(language.transform, "Caption");
            // The language dropdown is not stored on the window and gets no options here. It
            // carries a LocalizationChanger instead.
            language.gameObject.AddComponent<LocalizationChanger>();
            Build.Label(language.transform, "Text", "$9909");
            // These are the same mixer objects that Register created and that the save controller
            // receives, so all of them act on shared instances.
            window.SoundMixer = SoundMixer;
            window.EnvironmentMixer = EnvironmentMixer;
            window.MusicMixer = MusicMixer;
            Build.Button(t, "Apply", window.ApplySettings, "$9916");
            Build.Button(t, "Close", window.Close, "$9602");
            return window;
        }

        /// <summary>A carousel: previous and next, its caption, one label per value.</summary>
        static ValuesList Values(Transform parent, string name, string caption, params string[] values)
        {
            // Previous and Next get no click handlers here. Value labels are named Value0, Value1
            // and so on in argument order, so Quality's "$9910" becomes Value0.
            var list = Build.Ui(name, parent).AddComponent<ValuesList>();
            Build.Label(list.transform, "Text", caption);
            list.PreviousButton = Build.Button(list.transform, "Previous", null, "<");
            list.NextButton = Build.Button(list.transform, "Next", null, ">");
            // Sized from values, so with no values, as for Resolution, Values is an empty array
            // rather than null.
            list.Values = new GameObject[values.Length];
            for (int i = 0; i < values.Length; i++)
                list.Values[i] = Build.Label(list.transform, "Value" + i, values[i]).gameObject;
            return list;
        }
    }
}
