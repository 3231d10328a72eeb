// Stand-in for Steamworks.NET and its SteamManager (global namespace, as in its sample): Steam is
// not running here, so SteamManager.Initialized is false and no callback is ever dispatched:
// Callback<T>.Create takes the handler and never calls it.
using UnityEngine;

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }
}

public class SteamManager : MonoBehaviour
{
    /// <summary>Steam is not running.</summary>
    public static bool Initialized
    {
        get { return false; }
    }
}
