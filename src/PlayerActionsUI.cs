/*
 * Shows a fan of buttons for the given PlayerActions around the screen point of a raycast hit, and
 * lets them glide into place. Show builds one button per action through ShowItem, which sets its
 * icon or text, wires the click to the action's callback and marks unavailable actions. Sort then
 * computes an arc target for each button. Update moves the buttons toward their targets and closes
 * the menu on right click or scroll. Hide destroys every button and empties both lists, so each
 * Show starts from nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using Yarn.Unity.Example;
using System;
using System.Collections.Generic;
using BehaviourMachine;

public class PlayerActionsUI : MonoBehaviour
{
    public static PlayerActionsUI instance;
    public Button ActionButton;

    /// <summary>
    /// Backing image on this object; it takes pointer raycasts only while a menu is open.
    /// </summary>
    private Image m_Back;

    public int Radius = 100;
    public int MinAngle = 1;
    public float Speed = 0.1f;

    List<Button> m_Button = new List<Button>();
    List<Vector3> m_Targets = new List<Vector3>();

    private void Start()
    {
        instance = this;
        m_Back = GetComponent<Image>();
    }

    private void Update()
    {
        // The second condition keeps the index inside m_Button if the two lists ever differ in
        // length.
        for (int i = 0; i < m_Targets.Count && m_Targets.Count <= m_Button.Count; i++)
        {
            // Velocity starts at zero every frame, so no speed carries over between frames.
            Vector3 velocity = Vector3.zero;
            var body = (m_Button[i].transform as RectTransform);
            body.anchoredPosition3D = Vector3.SmoothDamp(body.anchoredPosition3D, m_Targets[i], ref velocity, Speed);
        }
        // Releasing the right mouse button or any scroll wheel movement closes the menu.
        if (Input.GetMouseButtonUp(1) || Input.mouseScrollDelta.magnitude != 0.0f) Hide();

    }

    public void Show(PlayerAction[] _actions, RaycastHit _hit, Player _player)
    {
        // Clears any earlier menu first, so buttons and targets from a previous call never mix
        // with the new ones.
        Hide();

        if (_actions.Length == 0) return;
        m_Back.raycastTarget = true;
        var v = Camera.main.WorldToScreenPoint(_hit.point);
        foreach (var i in _actions)
        {
            var button = Instantiate(ActionButton);
            button.transform.SetParent(transform);
            ShowItem(i, button, _player, _hit.transform);
            var _rect = button.transform as RectTransform;
            // Every button starts at the hit's screen point, and Sort takes that point as the
            // centre of the arc.
            _rect.anchoredPosition3D = new Vector3(v.x, v.y, 0.0f);
            _rect.localScale = Vector3.one;
            m_Button.Add(button);
        }
        Sort();
    }
    
    void ShowItem(PlayerAction _action, Button _button, Player _player, Transform _target)
    {
        var text = _button.GetComponentInChildren<Text>();
        var img = _button.transform.FindChild("image").GetComponent<Image>();
        // Icon order: the action's own Icon, then its item's icon, then text, which is the
        // localized Description or the Id when Description is empty.
        if (_action.Icon == null)
        {
            if(_action.Item != null)
            {
                _button.image.overrideSprite = _action.Item.icon;
                img.overrideSprite = _action.Item.icon;
            }
            else if (text)
                if (_action.Description.Length > 0)
                    text.text = LC.T(_action.Description);
                else
                    text.text = _action.Id;
        }
        else
        {
            _button.image.overrideSprite = _action.Icon;
            img.overrideSprite = _action.Icon;
        }
        // A click runs the action through its callback and then closes the menu, which destroys
        // this button.
        _button.onClick.AddListener(() => {
            _action.Callback.TryRun(_player, _target, _action);
            Hide();
        });
        _button.interactable = _action.Callback.Available(_player, _target, _action);
        _button.GetComponent<Outline>().enabled = false;
        // An unavailable button gets no hover handling and hides its icon image.
        if (!_button.interactable)
        {
            _button.GetComponent<PointerEnterHandler>().enabled = false;
            img.gameObject.SetActive(false);
        }

        GameObject markObject = _button.transform.FindChild("mark").gameObject;
        if (markObject != null)
        {
            // The mark image appears only when the action has a MarkIcon and the button is not
            // interactable.
            if (_action.MarkIcon != null)
            {
                Image markImage = markObject.GetComponent<Image>();
                markImage.overrideSprite = _action.MarkIcon;
                markObject.SetActive(!_button.interactable);
            }
            else
            {
                markObject.SetActive(false);
            }
        }

        _button.gameObject.SetActive(true);
    }

    private void Sort()
    {
        // Integer maths centres the fan on straight up; with 4 buttons and MinAngle 30 the start
        // is 120/2 - 30/2 = 45, giving angles 45, 15, -15, -45.
        int start_angle = (m_Button.Count * MinAngle / 2 - MinAngle / 2);
        int index = 0;
        foreach (var i in m_Button)
            m_Targets.Add((i.transform as RectTransform).anchoredPosition3D + Quaternion.Euler(0, 0, index++ * -MinAngle + start_angle) * new Vector3(0.0f, Radius, 0.0f));
    }

    /// <summary>
    /// Clearing m_Targets also stops Update from moving anything until the next Show.
    /// </summary>
    public void Hide()
    {
        m_Back.raycastTarget = false;
        foreach (var i in m_Button)
            Destroy(i.gameObject);
        m_Button.Clear();
        m_Targets.Clear();
    }
}
