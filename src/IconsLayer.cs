/*
 * Keeps UI icons and edge pointers on this canvas tied to world-space anchors, and exposes itself
 * through the static instance set in Awake. Each LateUpdate moves registered icons to their
 * anchor's screen position plus an offset. Each pointer shows only while its anchor is off the
 * canvas, clamped inside the border offsets and turned toward the anchor. Nothing is registered
 * while Enable is false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IconsLayer : MonoBehaviour {
    public static IconsLayer instance;

    public BubbleController Bubbles;
    public RectTransform QuestGiverIcon;
    public UnityEngine.UI.Image Pointer;
    public RectTransform Center;
    public RectOffset BorderOffset;

    Canvas m_Canvas;
    /// <summary>
    /// A world anchor and a world-space offset added before projection.
    /// </summary>
    struct Data {
        public Transform Anchor;
        public Vector3 Delta;

        public Data(Transform _a, Vector3 _d) {
            Anchor = _a;
            Delta = _d;
        }
    }

    public bool Enable = true;
    Dictionary<RectTransform, Data> m_Icons = new Dictionary<RectTransform, Data>();
    Dictionary<RectTransform, Data> m_Pointers = new Dictionary<RectTransform, Data>();

    void Awake() { instance = this; }

    void Start() {
        m_Canvas = GetComponent<Canvas>();
    }


    public BubbleController CreateBubbles() {
        return Instantiate(Bubbles).GetComponent<BubbleController>();
    }

    void OnDestroy() {
        instance = null;
        m_Icons.Clear();
        m_Pointers.Clear();
    }

    // Update is called once per frame
    void LateUpdate() {
        // LateUpdate runs after this frame's movement, so icons track final positions; the screen
        // pixel goes straight into anchoredPosition.
        foreach (var icon in m_Icons) {
            var screenPoint = Camera.main.WorldToScreenPoint(icon.Value.Anchor.position + icon.Value.Delta);

            icon.Key.anchoredPosition = new Vector2(screenPoint.x, screenPoint.y);
        }
        foreach (var pointer in m_Pointers) {
            var screenPoint = Camera.main.WorldToScreenPoint(pointer.Value.Anchor.position);

            // A point behind the camera projects mirrored through the screen's centre, so
            // mirroring it back makes the pointer face the side the anchor really is on.
            if (screenPoint.z < 0) {
                screenPoint = new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight) - screenPoint;
            }

            if (!m_Canvas.pixelRect.Contains(screenPoint)) {
                // Example: with left and right borders of 20 on an 800-pixel canvas, x = -100
                // clamps to 20 and x = 900 clamps to 780.
                float x = Mathf.Clamp(screenPoint.x, BorderOffset.left, m_Canvas.pixelRect.width - BorderOffset.right);
                float y = Mathf.Clamp(screenPoint.y, BorderOffset.bottom, m_Canvas.pixelRect.height - BorderOffset.top);

                pointer.Key.anchoredPosition = new Vector2(x, y);

                // Child 0 is turned to the angle from the pointer toward the projected point; a
                // target straight to the left gives 180 degrees.
                Vector3 lookat = screenPoint - pointer.Key.position;
                pointer.Key.GetChild(0).rotation = Quaternion.Euler(0, 0, Mathf.Atan2(lookat.y, lookat.x) * Mathf.Rad2Deg);

                pointer.Key.gameObject.SetActive(true);
            } else {
                pointer.Key.gameObject.SetActive(false);
            }
        }
    }

    public void AddIcon(RectTransform _icon) {
        // The default anchor is the icon's parent, read before AddIcon re-parents it to this
        // layer.
        AddIcon(_icon, _icon.parent);
    }
    public void AddIcon(RectTransform _icon, Transform _anchor) {
        AddIcon(_icon, _anchor, Vector3.zero);
    }
    public void AddIcon(RectTransform _icon, Transform _anchor, Vector3 _delta) {
		if (_icon == null) {
			return;
		}

        if (Enable) {
            // Dictionary.Add throws if the icon is already registered.
            m_Icons.Add(_icon, new Data(_anchor, _delta));
            _icon.SetParent(transform);
        }
    }

    public void AddPointer(Sprite _icon, Transform _anchor) {
        if (_icon == null) {
            return;
        }

        if (Enable) {
            // Each call makes a new copy of the Pointer template, so one anchor can get several
            // pointers.
            var pointer = Instantiate(Pointer);
            pointer.sprite = _icon;

            var rect = pointer.rectTransform;
            rect.SetParent(transform);
            rect.localPosition = Vector3.zero;
            rect.localRotation = Quaternion.identity;

            m_Pointers.Add(rect, new Data(_anchor, Vector3.zero));
        }
    }

    /// <summary>
    /// Unregisters the icon without destroying it, unlike the two-argument overload.
    /// </summary>
    public void RemoveIcon(RectTransform _icon) {
        m_Icons.Remove(_icon);
    }
    public void RemoveIcon(RectTransform _icon, Transform _anchor) {
        var icon = m_Icons.FirstOrDefault(p => p.Value.Anchor == _anchor && p.Key == _icon);
        // An icon never registered (added while Enable was false) is only destroyed.
        if (icon.Key != null) {
            m_Icons.Remove(icon.Key);
        }

        Destroy(_icon.gameObject);
    }

    public void RemovePointer(Transform _anchor) {
        // Removes only the first pointer for this anchor and leaves its object in place;
        // FirstOrDefault yields a null key when nothing matches.
        var pointer = m_Pointers.FirstOrDefault(p => p.Value.Anchor == _anchor);
        if (pointer.Key != null) {
            m_Pointers.Remove(pointer.Key);
        }
    }
    public GameObject GetPointer(Transform _anchor) {
        var pointer = m_Pointers.FirstOrDefault(p => p.Value.Anchor == _anchor);
        // No pointer (none added while Enable was false) gives null.
        return pointer.Key != null ? pointer.Key.gameObject : null;
    }
}
