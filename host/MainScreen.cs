using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// main_screen: the managers, the camera rig, the HUD (SceneGui) and its windows, the player
    /// and the house. Each part is built by a method of its own (MainScreen.*.cs); the references
    /// between parts go through the fields below.
    /// </summary>
    public static partial class Scenes
    {
        static Transform s_Managers;
        static Canvas s_Gui;
        static SceneGui s_SceneGui;

        static void MainScreen()
        {
            Build.EventSystem();
            Localization();
            SaveLoadController();
            Managers();
            CameraRig();
            Hud();
        }

        /// <summary>An object holding a save handler, keyed by its UniqueId.</summary>
        static T Handler<T>(string name, Transform parent) where T : Component
        {
            var component = Build.Add<T>(name, parent);
            component.gameObject.AddComponent<UniqueId>().UID = name;
            return component;
        }

        static void Managers()
        {
            s_Managers = Build.Obj("Managers").transform;
            Build.Add<Level>("Level", s_Managers).GameSettings = Build.Asset<GameSettings>("GameSettings");
            Handler<TimeManager>("TimeManager", s_Managers);
            Handler<Funds>("Funds", s_Managers);
            Build.Add<CloseableWindowsStack>("CloseableWindowsStack", s_Managers);
            var night = Build.Add<NightController>("NightController", s_Managers);
            night.m_Animator = night.gameObject.AddComponent<Animator>();

            var music = Build.Add<MusicPlayer>("MusicPlayer", s_Managers);
            music.gameObject.AddComponent<AudioSource>();
            music.TrackList = new[] { Track("track1", 120), Track("track2", 90), Track("track3", 150) };
            music.TrackSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Track", audioMixer = MusicMixer };
            music.PoliceSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Police", audioMixer = MusicMixer };
            music.WarningSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { name = "Warning", audioMixer = MusicMixer };
            music.PoliceTrack = Build.Add<AudioSource>("PoliceTrack", music.transform);
            music.PoliceTrack.clip = Track("police", 30);
            music.WarningTrack = Build.Add<AudioSource>("WarningTrack", music.transform);
            music.WarningTrack.clip = Track("warning", 30);
        }

        /// <summary>A blank clip standing in for a piece of music of the given length.</summary>
        static AudioClip Track(string name, float seconds)
        {
            return new AudioClip { name = name, length = seconds };
        }

        /// <summary>
        /// The camera rig: RTSCameraController with its two areas (the house, the basement lock) as
        /// BoxCollider2D, the main camera as its child looking at the house's front (z = 0).
        /// </summary>
        static void CameraRig()
        {
            var rig = Handler<RTSCameraController>("CameraRig", null);
            var area = rig.gameObject.AddComponent<BoxCollider2D>();
            area.size = new Vector2(40, 24);
            var basement = rig.gameObject.AddComponent<BoxCollider2D>();
            basement.size = new Vector2(24, 12);
            basement.offset = new Vector2(0, -6);
            var camera = Build.MainCamera(new Vector3(0, 0, -12));
            camera.transform.SetParent(rig.transform, false);
            rig.CameraObj = camera;
            rig.ZMin = -20;
            rig.ZMax = -6;
            rig.ZMinLock = -10;
            rig.SmoothTime = 0.2f;
            rig.DragSpeed = 10;
            rig.BlockingMask = 1 << Build.UiLayer;
            rig.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
            rig.CurveH = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
            rig.CurveHTreshold = 100;
            rig.LightZoneFocus = Build.Obj("LightZoneFocus");
            rig.LockAnchor = Build.Obj("BasementAnchor", null, new Vector3(0, -6, 0)).transform;
        }

        /// <summary>SceneGui: money and state points, the date and clock, pause and speed-up.</summary>
        static void Hud()
        {
            s_Gui = Build.Canvas("SceneGui");
            s_SceneGui = s_Gui.gameObject.AddComponent<SceneGui>();
            var gui = s_SceneGui;
            var hud = Build.Ui("Hud", s_Gui.transform).transform;

            gui.m_MoneyText = Build.Label(hud, "Money", "0");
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
        }
    }
}
