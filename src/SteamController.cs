/*
 * Opens the in-game menu when the Steam overlay is activated; the callback is registered only if
 * Steam was initialized when this component was enabled.
 */
using UnityEngine;
using Steamworks;

public class SteamController : MonoBehaviour 
{
    public InGameMenuWindow InGameMenu;

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    void Start () 
    {

    }

    void Update () {
    }

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // A nonzero m_bActive means the overlay opened; closing it does nothing here.
        if (pCallback.m_bActive != 0)
        {
            InGameMenu.Show();
        }
    }
}
