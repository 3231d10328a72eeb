/*
 * Registers a builder for each scene name and builds the logo, main menu and cutscene scenes in
 * code, creating the camera, event system, canvas and controllers each one needs. Register must
 * run before any of these scenes loads, because it creates the three shared mixers as well as
 * adding the builders. Each scene that needs Localization or a SaveLoadController calls the helper
 * below to add one, and every SaveLoadController built is handed those same mixer objects.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ActionUI;

namespace Host
{
    /// <summary>
    /// The scenes the code loads by name, each a builder creating what the scene file holds:
    /// logo, main_menu, cutscene and main_screen (MainScreen*.cs).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The mixers the settings, the endings and the save controller share.</summary>
        public static AudioMixer SoundMixer, EnvironmentMixer, MusicMixer;

        public static void Register()
        {
            // The mixers are created only here. Every later reference points to these same
            // objects.
            SoundMixer = new AudioMixer { name = "Sound" };
            EnvironmentMixer = new AudioMixer { name = "Environment" };
            MusicMixer = new AudioMixer { name = "Music" };
            SceneManager.AddBuilder("logo", Logo);
            SceneManager.AddBuilder("main_menu", MainMenu);
            SceneManager.AddBuilder("cutscene", Cutscene);
            SceneManager.AddBuilder("main_screen", MainScreen);
        }

        /// <summary>The studio logo: a movie that gives way to the main menu when it ends.</summary>
        static void Logo()
        {
            Build.MainCamera(new Vector3(0, 0, -10));
            var logo = Build.Obj("LogoVideo");
            // The renderer shows a MovieTexture named logo with a duration of 1.5, through an
            // unlit material.
            logo.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture")) { mainTexture = new MovieTexture { name = "logo", duration = 1.5f } };
            logo.AddComponent<AudioSource>();
            logo.AddComponent<LogoVideo>();
        }

        static void MainMenu()
        {
            Build.MainCamera(new Vector3(0, 0, -10));
            Build.EventSystem();
            Localization();
            var saveLoad = SaveLoadController();
            var canvas = Build.Canvas("MainMenu");
            // The buttons go through SaveLoadController.instance rather than the local saveLoad,
            // so they reach whichever controller is kept when later copies remove themselves.
            Build.Button(canvas.transform, "NewGame", () => global::SaveLoadController.instance.NewGame(), "$9000");
            Build.Button(canvas.transform, "Continue", () => global::SaveLoadController.instance.LoadAutoSave(), "$9001");
            // The main menu builds its own saves and settings windows under this canvas.
            Build.Button(canvas.transform, "Saves", SavesWindow(canvas.transform).Show, "$9900");
            Build.Button(canvas.transform, "Settings", SettingsWindow(canvas.transform).Show, "$9901");
            Build.Button(canvas.transform, "Exit", Application.Quit, "$9002");
            var feedback = Build.Button(canvas.transform, "Feedback", null, "$9005");
            // Feedback is created with no handler, then given the FormLink's OnClick once that
            // component exists on the button.
            feedback.onClick.AddListener(feedback.gameObject.AddComponent<FormLink>().OnClick);
            Build.Add<CloseableWindowsStack>("CloseableWindowsStack");
        }

        /// <summary>The intro: a key starts the letter animation, its end loads the main screen.</summary>
        static void Cutscene()
        {
            Build.MainCamera(new Vector3(0, 0, -10));
            Localization();
            SaveLoadController();
            var cutscene = Build.Obj("Cutscene");
            var animator = cutscene.AddComponent<Animator>();
            // AddPlaceholderClip is called with the clip name change, 4, and OnAnimationFinish.
            // One more event at time 1 calls UpdateLetterText.
            animator.AddPlaceholderClip("change", 4, "OnAnimationFinish").AddEvent(new AnimationEvent { time = 1, functionName = "UpdateLetterText" });
            var letter = Build.Obj("Letter", cutscene.transform).AddComponent<TextMesh>();
            letter.gameObject.AddComponent<WrappedTextMesh>();
            var canvas = Build.Canvas("CutsceneGui");
            var start = cutscene.AddComponent<CutsceneStart>();
            start.AnyKeyText = Build.Label(canvas.transform, "AnyKey", "$9003").gameObject;
            start.LetterText = letter;
            start.SkipDelay = 2;
            start.Skip = Build.Label(canvas.transform, "Skip", "$9004");
            start.SkipTimer = Build.Label(canvas.transform, "SkipTimer");
        }

        static global::Localization Localization()
        {
            var localization = Build.Add<global::Localization>("Localization");
            localization.m_Settings = Build.Asset<LanguageSettings>("LanguageSettings");
            return localization;
        }

        /// <summary>The persistent save controller; the first one kept, later copies remove themselves.</summary>
        static global::SaveLoadController SaveLoadController()
        {
            var controller = Build.Add<global::SaveLoadController>("SaveLoadController");
            // LoadScreen starts hidden. AutoSave holds an Indicator child that carries an
            // Animator.
            controller.LoadScreen = Build.Obj("LoadScreen", controller.transform);
            controller.LoadScreen.SetActive(false);
            controller.AutoSave = Build.Obj("AutoSave", controller.transform);
            Build.Obj("Indicator", controller.AutoSave.transform).AddComponent<Animator>();
            controller.SoundMixer = SoundMixer;
            controller.EnvironmentMixer = EnvironmentMixer;
            controller.MusicMixer = MusicMixer;
            return controller;
        }
    }
}
