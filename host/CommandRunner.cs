/*
 * Drives the game from text commands, one line at a time, the way a user would. Start installs
 * sinks that collect warnings and opened URLs, resets the engine, registers and loads the first
 * scene, and runs one frame. Execute passes each line to Run, which splits it into a verb and an
 * argument and resolves PATH arguments to GameObjects through Resolve. The action methods then
 * fake input and advance the engine by frames. Objects under a Canvas get event-system events sent
 * straight to them, while world objects get simulated mouse input at their projected screen
 * position. Start is meant to run before any Execute, because it installs the sinks that fill both
 * buffers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the user's part: each command a line. click PATH, key KEYCODE[+KEYCODE] [SECONDS], drag PATH PATH,
    /// set PATH VALUE, scroll AMOUNT (the mouse wheel), wait SECONDS, show [PATH], quit. PATH is a hierarchy path such as
    /// SceneGui/ShopWindow/Buy, a unique object name, or what an object shows (its text, its image's sprite).
    /// Tests drive jobs through the same runner.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// The scene Start loads when the caller names none.
        /// </summary>
        public const string FirstScene = "logo";

        /// <summary>
        /// Holds every non-Log message since Start and is never cleared, so Log grows over the
        /// whole session.
        /// </summary>
        readonly StringBuilder m_Log = new StringBuilder();
        /// <summary>
        /// Holds only the URLs opened during the current command, because Execute clears it before
        /// each run.
        /// </summary>
        readonly StringBuilder m_Opened = new StringBuilder();

        /// <summary>
        /// Set by the quit command or by Application.Quitting, and nothing here sets it back to
        /// false.
        /// </summary>
        public bool Finished { get; private set; }

        /// <summary>Warnings, errors and exceptions the game logged since the start.</summary>
        public string Log
        {
            get { return m_Log.ToString(); }
        }

        /// <summary>Registers the scenes, loads the first one and runs its first frame.</summary>
        public void Start(string scene = FirstScene)
        {
            // Plain Log messages are dropped; every other log type goes both to m_Log and to
            // standard error.
            Debug.Sink = (type, message) =>
            {
                if (type == LogType.Log)
                    return;
                m_Log.AppendLine(type + ": " + message);
                Console.Error.WriteLine(type + ": " + message);
            };
            // Each URL the game opens becomes a "url ..." line, which Execute puts before the
            // running command's own output.
            Application.URLSink = url => m_Opened.AppendLine("url " + url);
            Engine.Reset();
            // Each call to Start adds another Quitting handler.
            Application.Quitting += () => Finished = true;
            Scenes.Register();
            SceneManager.LoadScene(scene);
            // Runs one frame after loading, so the scene has run its first frame before the first
            // command arrives.
            Engine.Frame();
        }

        /// <summary>Runs one command; returns what it printed, the addresses it opened first.</summary>
        public string Execute(string line)
        {
            // Cleared first so that only this command's URLs show up; the trim turns a command
            // that printed nothing into "".
            m_Opened.Clear();
            string output = Run(line);
            return (m_Opened.ToString() + output).TrimEnd();
        }

        string Run(string line)
        {
            // Splits into at most two parts: the verb and everything after it, so a click or show
            // PATH may contain spaces.
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            // Trimmed because the second part can keep leading spaces when the verb is followed by
            // several of them.
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "click":
                        return Click(Resolve(arg));
                    case "key":
                        var keyArgs = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        // The hold time is optional and parsed with the invariant culture, so
                        // "0.5" reads the same under any locale.
                        float held = keyArgs.Length > 1 ? float.Parse(keyArgs[1], CultureInfo.InvariantCulture) : 0;
                        // Key names are split on '+' and parsed into KeyCode ignoring case:
                        // "leftcontrol+q 2" holds LeftControl and Q together for 2 seconds.
                        return Key(keyArgs[0].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray(), held);
                    case "drag":
                        // The PATHs are split on single spaces, so neither may contain one. With
                        // fewer than two parts, ends[1] throws IndexOutOfRangeException, which is
                        // reported as an error line.
                        var ends = arg.Split(' ');
                        return Drag(Resolve(ends[0]), Resolve(ends[1]));
                    case "set":
                        // Only the first space separates PATH from VALUE, so the value may contain
                        // spaces. With no space, IndexOf returns -1 and Substring throws an
                        // ArgumentOutOfRangeException, which is reported as an error.
                        int space = arg.IndexOf(' ');
                        return Set(Resolve(arg.Substring(0, space)), arg.Substring(space + 1));
                    case "scroll":
                        // The amount goes on the wheel's y axis, and one frame runs so the game
                        // can read it.
                        Input.Scroll(new Vector2(0, float.Parse(arg, CultureInfo.InvariantCulture)));
                        Engine.Frame();
                        return "";
                    case "wait":
                        Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                        return "";
                    case "show":
                        // A show with no PATH lists every loaded scene root.
                        return Show(arg.Length > 0 ? Resolve(arg) : null);
                    case "quit":
                        // Quit only raises Finished; nothing else is stopped here.
                        Finished = true;
                        return "";
                    default:
                        return "error: unknown command " + parts[0];
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                return "error: " + e.Message;
            }
        }

        /// <summary>An object by hierarchy path or by unique name, active ones first; PATH#N is the Nth of same-named active ones.</summary>
        public static GameObject Resolve(string path)
        {
            // A "#N" suffix picks the Nth match: "Buy#2" gives nth 2 and path "Buy". Because hash
            // must be above 0, a leading '#' stays part of the name, and a suffix that is not a
            // number stays in the path.
            int nth = 1, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
                path = path.Substring(0, hash);
            // FindObjectsOfTypeAll also returns inactive objects, and the isLoaded filter keeps
            // only those that belong to loaded scenes.
            var all = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.scene.isLoaded).ToList();
            // A match is the full path, a path ending in "/"+path, or the bare name. Active
            // objects sort first, then shorter paths, and Skip counts over that whole ordering,
            // inactive ones included.
            var found = all.Where(g => PathOf(g) == path || PathOf(g).EndsWith("/" + path) || g.name == path)
                .OrderByDescending(g => g.activeInHierarchy)
                .ThenBy(g => PathOf(g).Length)
                .Skip(nth - 1)
                .FirstOrDefault();
            // The fallback compares the shown text or sprite name of active objects only. The #N
            // suffix has already been stripped here, so the first match always wins.
            if (found == null)
                found = all.FirstOrDefault(g => g.activeInHierarchy && Shown(g) == path);
            // Throws ArgumentException so that Run turns it into an error line.
            if (found == null)
                throw new ArgumentException("no object " + path);
            return found;
        }

        /// <summary>What an object shows: its text, else the name of its image's sprite.</summary>
        static string Shown(GameObject go)
        {
            // An enabled Text wins over an Image. Null means nothing is shown, and null never
            // equals a non-null path.
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled)
                return text.text;
            var image = go.GetComponent<Image>();
            return image != null && image.enabled && image.overrideSprite != null ? image.overrideSprite.name : null;
        }

        /// <summary>
        /// Joins names from the root down with '/'; the scene name is not part of the path.
        /// </summary>
        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            string path = go.name;
            for (var p = t.parent; p != null; p = p.parent)
                path = p.name + "/" + path;
            return path;
        }

        static bool IsUi(GameObject go)
        {
            return go.GetComponentInParent<Canvas>() != null;
        }

        string Click(GameObject go)
        {
            // Inactive objects are refused before any input is faked.
            if (!go.activeInHierarchy)
                return "error: " + PathOf(go) + " is not active";
            // A world object with a collider anywhere among its children is pressed at its bounds'
            // center projected through Camera.main. Press and release fall in separate frames, so
            // the game sees the button go down before it goes up.
            if (!IsUi(go) && go.GetComponentInChildren<Collider>() != null)
            {
                var collider = go.GetComponentInChildren<Collider>();
                Input.MoveMouse(Camera.main.WorldToScreenPoint(collider.bounds.center));
                Input.Hold(KeyCode.Mouse0);
                Engine.Frame();
                Input.Release(KeyCode.Mouse0);
                Engine.Frame();
                return "";
            }
            // UI objects get down, up and click events straight away, each bubbling up to the
            // first ancestor that handles it, and then a single frame runs.
            Vector3 position = go.transform.position;
            Input.MoveMouse(position);
            var data = Pointer(go, position);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            Engine.Frame();
            return "";
        }

        /// <summary>
        /// Builds a single left click whose current and press raycasts and press target are all the
        /// target, so handlers see a hit without a real raycast.
        /// </summary>
        static PointerEventData Pointer(GameObject target, Vector3 position)
        {
            var data = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = position,
                button = PointerEventData.InputButton.Left,
                clickCount = 1
            };
            var hit = new RaycastResult { gameObject = target, worldPosition = target.transform.position };
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            data.pointerPress = target;
            return data;
        }

        /// <summary>Holds the keys (e.g. LeftControl+Q) together for the seconds given, else for one frame.</summary>
        string Key(KeyCode[] keys, float seconds)
        {
            // All keys are held before the frame runs, so a combination registers at once.
            foreach (var key in keys)
                Input.Hold(key);
            if (seconds > 0)
                Engine.Run(seconds);
            else
                Engine.Frame();
            foreach (var key in keys)
                Input.Release(key);
            // One more frame runs so the game sees the release.
            Engine.Frame();
            return "";
        }

        /// <summary>A UI element is dragged through the event system; in the world the mouse is held and moved.</summary>
        string Drag(GameObject source, GameObject target)
        {
            if (!IsUi(source))
            {
                // The world drag presses at the source's screen point and moves to the target in
                // 10 equal steps, one frame each. From x 0 to x 100, the mouse passes 10, 20, …
                // 100 and is then released.
                Vector3 from = Camera.main.WorldToScreenPoint(source.transform.position);
                Vector3 to = Camera.main.WorldToScreenPoint(target.transform.position);
                Input.MoveMouse(from);
                Input.Hold(KeyCode.Mouse0);
                Engine.Frame();
                for (int i = 1; i <= 10; i++)
                {
                    Input.MoveMouse(Vector3.Lerp(from, to, i / 10f));
                    Engine.Frame();
                }
                Input.Release(KeyCode.Mouse0);
                Engine.Frame();
                return "";
            }
            // Climbs to the nearest object that handles drags, falling back to the source itself.
            source = ExecuteEvents.GetEventHandler<IDragHandler>(source) ?? source;
            var data = Pointer(source, source.transform.position);
            // Begin, drag, drop and end all happen before a single frame runs. Drop bubbles up
            // from the target, while the other events go only to the source.
            data.pointerDrag = source;
            ExecuteEvents.Execute(source, data, ExecuteEvents.beginDragHandler);
            Input.MoveMouse(target.transform.position);
            data.position = target.transform.position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, worldPosition = target.transform.position };
            ExecuteEvents.Execute(source, data, ExecuteEvents.dragHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(source, data, ExecuteEvents.endDragHandler);
            Engine.Frame();
            return "";
        }

        string Set(GameObject go, string value)
        {
            // When an object has more than one of these, Slider takes precedence over Toggle, and
            // Toggle over DropdownEx.
            var slider = go.GetComponent<Slider>();
            var toggle = go.GetComponent<Toggle>();
            var dropdownEx = go.GetComponent<DropdownEx>();
            if (slider != null)
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (toggle != null)
                toggle.isOn = bool.Parse(value);
            else if (dropdownEx != null)
                dropdownEx.value = OptionIndex(dropdownEx.options.Select(o => o.text).ToList(), value);
            else
                return "error: nothing to set on " + PathOf(go);
            // One frame runs so listeners react to the new value.
            Engine.Frame();
            return "";
        }

        /// <summary>An option by its shown text, else by its index.</summary>
        static int OptionIndex(List<string> options, string value)
        {
            // Matches the raw option text or its Localization.Get result, and otherwise reads
            // VALUE as an index. A non-numeric value makes int.Parse throw FormatException, which
            // Run reports as an error.
            int index = options.FindIndex(o => o == value || o != null && Localization.Get(o) == value);
            return index >= 0 ? index : int.Parse(value);
        }

        /// <summary>The screen: the active objects under PATH (or every scene root) with the texts they show.</summary>
        public string Show(GameObject root = null)
        {
            var sb = new StringBuilder();
            // Without a root, the listing starts with the active scene's name and then covers
            // every active root of every loaded scene.
            if (root == null)
            {
                sb.AppendLine("scene " + SceneManager.GetActiveScene().name);
                var roots = Resources.FindObjectsOfTypeAll<GameObject>()
                    .Where(g => g.scene.isLoaded && g.transform.parent == null && g.activeInHierarchy);
                foreach (var r in roots)
                    Show(r.transform, 0, sb);
            }
            else
                Show(root.transform, 0, sb);
            // After the object tree, each entry of GUI.labels adds a gui line.
            foreach (var label in GUI.labels)
                sb.AppendLine("gui \"" + label.text + "\"");
            return sb.ToString().TrimEnd();
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            // An inactive object ends the listing of its whole subtree; each level is indented by
            // two more spaces.
            if (!t.gameObject.activeInHierarchy)
                return;
            sb.Append(' ', depth * 2).Append(t.name);
            var text = t.GetComponent<Text>();
            var mesh = t.GetComponent<TextMesh>();
            var toggle = t.GetComponent<Toggle>();
            var image = t.GetComponent<Image>();
            // Text shows only when its canvas alpha is above 0, and otherwise the sprite name
            // appears in angle brackets. A line can read: '  Buy "Buy" [x] plays click'.
            if (text != null && text.enabled && text.canvasRenderer.GetAlpha() > 0)
                sb.Append(" \"").Append(text.text).Append('"');
            else if (image != null && image.enabled && image.overrideSprite != null)
                sb.Append(" <").Append(image.overrideSprite.name).Append('>');
            if (mesh != null)
                sb.Append(" \"").Append(mesh.text).Append('"');
            if (toggle != null)
                sb.Append(toggle.isOn ? " [x]" : " [ ]");
            var slider = t.GetComponent<Slider>();
            if (slider != null)
                sb.Append(" [").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(']');
            // Only the main camera's line gets its world position.
            if (Camera.main != null && t == Camera.main.transform)
                sb.Append(" at ").Append(t.position);
            foreach (var source in t.GetComponents<AudioSource>().Where(s => s.isPlaying))
                sb.Append(" plays ").Append(source.clip.name);
            sb.AppendLine();
            foreach (Transform child in t)
                Show(child, depth + 1, sb);
        }
    }
}
