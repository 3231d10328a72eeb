/*
 * Builds the main scene in code: the event system, localization, saving, the manager objects, the
 * camera rig and the HUD canvas, then each partial Build method adds its part and each Wire method
 * links parts together. s_Managers, s_Gui and s_SceneGui are shared state that later builders
 * read, so Managers and Hud must run before any builder that parents to them. Part<T> lets a Wire
 * method reach a component another builder made without holding a reference to it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// main_screen: the managers, the camera rig, the HUD (SceneGui) and its windows, the player
    /// and the house. Each part is built by a method of its own (MainScreen.*.cs). A part finds
    /// what another part made by type (Part&lt;T&gt;), and wires such references in its Wire
    /// method, which runs once every part is built.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Parent of every manager object; set by Managers.
        /// </summary>
        static Transform s_Managers;
        /// <summary>
        /// The HUD canvas, null until Hud runs; the shop and other builders parent their windows to
        /// it.
        /// </summary>
        static Canvas s_Gui;
        static SceneGui s_SceneGui;

        static void MainScreen()
        {
            Build.EventSystem();
            Localization();
            SaveLoadController();
            Managers();
            CameraRig();
            // Hud runs before the Build calls because they parent to s_Gui and look up its "Hud"
            // child.
            Hud();
            BuildMenus();
            BuildBook();
            BuildDialogues();
            BuildCheats();
            BuildHouse();
            BuildShop();
            BuildWorktable();
            // The Wire calls come after every Build call because Part<T> only finds components
            // that already exist. A partial method that no file implements compiles to nothing, so
            // such a call has no effect.
            WireShop();
            WireWorktable();
            WireBook();
            WireDialogues();
        }

        static partial void BuildMenus();
        static partial void BuildBook();
        static partial void BuildDialogues();
        static partial void BuildCheats();
        static partial void BuildHouse();
        static partial void BuildShop();
        static partial void BuildWorktable();
        static partial void WireShop();
        static partial void WireWorktable();
        static partial void WireBook();
        static partial void WireDialogues();

        /// <summary>The component of a type somewhere in the scene being built, inactive ones too.</summary>
        static T Part<T>() where T : Component
        {
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as
            // prefabs; the isLoaded check keeps only objects in a loaded scene. Returns null when
            // none exists, and with several matches only the first one found is used.
            return Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(c => c.gameObject.scene.isLoaded);
        }

        /// <summary>An object holding a save handler, keyed by its UniqueId.</summary>
        static T Handler<T>(string name, Transform parent) where T : Component
        {
            var component = Build.Add<T>(name, parent);
            // The UID is the same string as the object's name, so each name passed here must
            // differ from the others to keep the save keys apart.
            component.gameObject.AddComponent<UniqueId>().UID = name;
            return component;
        }

        static void Managers()
        {
            s_Managers = Build.Obj("Managers").transform;
            Handler<TimeManager>("TimeManager", s_Managers);
            Handler<Funds>("Funds", s_Managers);
            // Level and CloseableWindowsStack are added without a UniqueId, unlike the handlers;
            // Level gets the GameSettings asset.
            Build.Add<Level>("Level", s_Managers).GameSettings = Build.Asset<GameSettings>("GameSettings");
            Build.Add<CloseableWindowsStack>("CloseableWindowsStack", s_Managers);
            Handler<QuestManager>("QuestManager", s_Managers);
            Handler<Directives>("Directives", s_Managers);
            Handler<Dossier>("Dossier", s_Managers);
            Handler<ReportChecker>("ReportChecker", s_Managers);
            Handler<Police>("Police", s_Managers);
            var night = Build.Add<NightController>("NightController", s_Managers);
            // The animator is added empty and only handed to the controller.
            night.m_Animator = night.gameObject.AddComponent<Animator>();

            var music = Build.Add<MusicPlayer>("MusicPlayer", s_Managers);
            music.gameObject.AddComponent<AudioSource>();
            // Three playlist clips of 5, 4 and 6 seconds.
            music.TrackList = new[] { Track("track1", 5), Track("track2", 4), Track("track3", 6) };
            // Each snapshot is only a name bound to MusicMixer.
            music.TrackSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Track", audioMixer = MusicMixer };
            music.PoliceSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Police", audioMixer = MusicMixer };
            music.WarningSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Warning", audioMixer = MusicMixer };
            // The police and warning clips sit on AudioSources of their own under the player, each
            // clip 30 seconds long.
            music.PoliceTrack = Build.Add<AudioSource>("PoliceTrack", music.transform);
            music.PoliceTrack.clip = Track("police", 30);
            music.WarningTrack = Build.Add<AudioSource>("WarningTrack", music.transform);
            music.WarningTrack.clip = Track("warning", 30);
        }

        /// <summary>A blank clip standing in for a piece of music of the given length.</summary>
        static AudioClip Track(string name, float seconds)
        {
            // The clip carries only a name and a length, no samples.
            return new AudioClip { name = name, length = seconds };
        }

        /// <summary>
        /// The camera rig: RTSCameraController with its two areas (the house, the basement lock) as
        /// BoxCollider2D, the main camera as its child looking at the house's front (z = 0).
        /// </summary>
        static void CameraRig()
        {
            var rig = Handler<RTSCameraController>("CameraRig", null);
            // The first collider is the house area, 40 by 24 units centred on the rig.
            var area = rig.gameObject.AddComponent<BoxCollider2D>();
            area.size = new Vector2(40, 24);
            var basement = rig.gameObject.AddComponent<BoxCollider2D>();
            // Shifted down 6, this 24 by 12 box spans y from -12 to 0 relative to the rig.
            basement.size = new Vector2(24, 12);
            basement.offset = new Vector2(0, -6);
            // The camera starts at z = -12, inside the zoom range ZMin -20 to ZMax -6.
            var camera = Build.MainCamera(new Vector3(0, 0, -12));
            camera.transform.SetParent(rig.transform, false);
            rig.CameraObj = camera;
            rig.ZMin = -20;
            rig.ZMax = -6;
            rig.ZMinLock = -10;
            rig.SmoothTime = 0.2f;
            rig.DragSpeed = 10;
            // A layer mask with only the UI layer's bit set; if UiLayer were 5, the mask would be
            // 32.
            rig.BlockingMask = 1 << Build.UiLayer;
            // Both curves are flat at zero from 0 to 1.
            rig.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
            rig.CurveH = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
            rig.CurveHTreshold = 100;
            rig.LightZoneFocus = Build.Obj("LightZoneFocus");
            // The anchor sits at the basement collider's centre, (0, -6).
            rig.LockAnchor = Build.Obj("BasementAnchor", null, new Vector3(0, -6, 0)).transform;
        }

        /// <summary>SceneGui: money and state points, the date and clock, pause and speed-up.</summary>
        static void Hud()
        {
            // BuildShop finds the "Hud" child below by that name, so renaming it breaks that
            // lookup.
            s_Gui = Build.Canvas("SceneGui");
            s_SceneGui = s_Gui.gameObject.AddComponent<SceneGui>();
            var gui = s_SceneGui;
            var hud = Build.Ui("Hud", s_Gui.transform).transform;

            gui.m_MoneyText = Build.Label(hud, "Money", "0");
            // The Add and Remove labels are children of the total so they move with it; only the
            // money display gets an AudioSource.
            gui.m_MoneyAddText = Build.Label(gui.m_MoneyText.transform, "Add");
            gui.m_MoneyRemoveText = Build.Label(gui.m_MoneyText.transform, "Remove");
            gui.m_MoneyAnimator = gui.m_MoneyText.gameObject.AddComponent<Animator>();
            gui.m_MoneyAudio = gui.m_MoneyText.gameObject.AddComponent<AudioSource>();

            gui.m_StatePointsText = Build.Label(hud, "StatePoints", "0");
            gui.m_StatePointsAddText = Build.Label(gui.m_StatePointsText.transform, "Add");
            gui.m_StatePointsRemoveText = Build.Label(gui.m_StatePointsText.transform, "Remove");
            gui.m_StatePointsAnimator = gui.m_StatePointsText.gameObject.AddComponent<Animator>();

            gui.m_DateText = Build.Label(hud, "Date");
            var clock = Build.Ui("Clock", hud);
            gui.m_ClockAnimator = clock.AddComponent<Animator>();
            gui.m_ClockAudio = clock.AddComponent<AudioSource>();
            gui.m_ClockArrow = Build.Ui("Arrow", clock.transform).transform;

            gui.m_PauseButton = Build.Toggle(hud, "Pause");
            gui.m_PauseButton.gameObject.AddComponent<Animator>();
            gui.m_AccelerationButton = Build.Toggle(hud, "SpeedUp");
            gui.m_AccelerationButton.gameObject.AddComponent<Animator>();
            // MessageBox and FinalScreen become children of the canvas after Hud, before the
            // windows of later builders.
            MessageBox();
            FinalScreen();
        }

        /// <summary>The message box: a panel with the text and OK/Cancel, on an always active holder.</summary>
        static void MessageBox()
        {
            var box = Build.Ui("MessageBox", s_Gui.transform).AddComponent<global::MessageBox>();
            // Only the Window child is hidden at the start; the holder with the MessageBox
            // component stays active.
            box.m_Window = Build.Ui("Window", box.transform);
            box.m_Window.AddComponent<CloseableWindow>();
            box.m_Text = Build.Label(box.m_Window.transform, "Text");
            box.m_OkButton = Build.Button(box.m_Window.transform, "Ok", null, "$9600");
            box.m_CancelButton = Build.Button(box.m_Window.transform, "Cancel", null, "$9601");
            box.m_Window.SetActive(false);
        }

        /// <summary>
        /// The endings: a fade (fade_in, fade_out clips raising OnFadedIn/OnFadedOut), then an
        /// ending's pictures step by step (its "step" clip raising OnAnimationStep), a key for each.
        /// </summary>
        static void FinalScreen()
        {
            var final = Build.Ui("FinalScreen", s_Gui.transform).AddComponent<global::FinalScreen>();
            var fade = final.gameObject.AddComponent<Animator>();
            // Unscaled time lets the fade play even when the game's time scale is zero.
            fade.updateMode = AnimatorUpdateMode.UnscaledTime;
            fade.AddPlaceholderClip("fade_in", 1, "OnFadedIn");
            fade.AddPlaceholderClip("fade_out", 1, "OnFadedOut");
            final.gameObject.AddComponent<AudioSource>().enabled = false;
            final.SoundMixer = SoundMixer;
            final.EnvironmentMixer = EnvironmentMixer;
            // types and texts are read by the same index, so Success pairs with the first text and
            // Death with the third; the loop counts over types, so texts needs at least as many
            // entries.
            var types = new[] { global::FinalScreen.FinalTypes.Success, global::FinalScreen.FinalTypes.Arrest, global::FinalScreen.FinalTypes.Death };
            var texts = new[] { "$9010", "$9011", "$9012" };
            final.Finals = new global::FinalScreen.Final[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                // Each ending's object is named after its type, such as "Arrest", and starts
                // hidden until chosen.
                var ending = Build.Ui(types[i].ToString(), final.transform);
                Build.Label(ending.transform, "Text", texts[i]);
                var steps = ending.AddComponent<Animator>();
                steps.updateMode = AnimatorUpdateMode.UnscaledTime;
                steps.AddPlaceholderClip("step", 2, "OnAnimationStep");
                ending.AddComponent<FinalAnimation>();
                ending.SetActive(false);
                final.Finals[i] = new global::FinalScreen.Final { Type = types[i], Object = ending, Steps = 2 };
            }
        }
    }
}
