/*
 * Holds the data of one action the player can pick in the action menu: icons, texts, activity
 * states, audio, an optional item and the callback that decides availability and runs it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using BehaviourMachine;

public class PlayerAction : BalanceObject
{
    public string Id;
    public Sprite Icon;
    public Sprite MarkIcon;
    public string Description;
    public Player.ActivityState Action;
    public Player.ActivityState State;
    public bool IsVisible { get; private set; }
    public bool Guilty = false;
    public float Duration = 1.0f;
    public ActionAudioSettings Audio;
    public ActionAudioSettings CompleteAudio;
    public InventoryItemBase Item;
    public Player.PlayerActionCallback Callback;
}
