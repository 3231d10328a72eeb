using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What a scene file holds, made in code: objects, components, UI elements and prefab
    /// templates. Scene builders (Scenes.*) use these.
    /// </summary>
    public static class Build
    {
        public const int UiLayer = 5;

        public static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Obj(string name, Transform parent, Vector3 position)
        {
            var go = Obj(name, parent);
            go.transform.position = position;
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        /// <summary>An inactive object built out of every scene: a prefab that Instantiate copies.</summary>
        public static GameObject Template(string name, Action<GameObject> build)
        {
            return Engine.CreateAssets(() =>
            {
                var go = new GameObject(name);
                build(go);
                return go;
            });
        }

        /// <summary>A box collider of the given size centred on the object.</summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        public static Canvas Canvas(string name, Transform parent = null)
        {
            var canvas = Ui(name, parent).AddComponent<Canvas>();
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        public static void EventSystem()
        {
            Obj("EventSystem").AddComponent<EventSystem>();
        }

        public static Camera MainCamera(Vector3 position)
        {
            var camera = Obj("Main Camera", null, position).AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<PhysicsRaycaster>();
            return camera;
        }

        public static GameObject Ui(string name, Transform parent, Vector2 position = default(Vector2), Vector2 size = default(Vector2))
        {
            var go = Obj(name, parent);
            var rect = go.AddComponent<RectTransform>();
            go.layer = UiLayer;
            rect.localPosition = position;
            rect.sizeDelta = size == default(Vector2) ? new Vector2(100, 30) : size;
            return go;
        }

        /// <summary>A text; a "$N" string id makes it a LocalizedText that follows the language.</summary>
        public static Text Label(Transform parent, string name, string text = "")
        {
            var go = Ui(name, parent);
            var label = text.StartsWith("$") ? go.AddComponent<LocalizedText>() : go.AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Image(Transform parent, string name)
        {
            return Ui(name, parent).AddComponent<Image>();
        }

        public static Button Button(Transform parent, string name, UnityAction onClick = null, string caption = null)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            if (caption != null)
                Label(go.transform, "Text", caption);
            return button;
        }

        public static Toggle Toggle(Transform parent, string name, bool isOn = false)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var toggle = go.AddComponent<Toggle>();
            toggle.isOn = isOn;
            return toggle;
        }

        public static Slider Slider(Transform parent, string name, float min, float max)
        {
            var slider = Ui(name, parent).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            return slider;
        }

        public static T Asset<T>(string path) where T : UnityEngine.Object
        {
            var asset = Resources.Load<T>(path);
            if (asset == null)
                throw new InvalidOperationException("missing asset Resources/" + path);
            return asset;
        }

        /// <summary>
        /// Fills an object's serialized fields (readonly ones too) from Resources/PATH.json, as a
        /// scene file holds a component's values (the stand-in engine's asset reading): another
        /// asset by its path, an object or component of the scene by its path there, an enum by its
        /// name, an object of a derived class with its class first as "$type".
        /// </summary>
        public static T Fill<T>(T target, string path)
        {
            Resources.Fill(target, path, CommandRunner.Resolve);
            return target;
        }
    }
}
