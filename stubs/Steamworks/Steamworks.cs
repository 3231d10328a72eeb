// Stand-in for Steamworks.NET and its SteamManager (global namespace, as in its sample): Steam is
// not running here, so SteamManager.Initialized is false and no callback is ever dispatched.
// Callback<T>.Create keeps the handler as the real one registers it.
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

        DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T> { m_Func = func };
        }

        /// <summary>What Steam would call; nothing does, since Steam is not running.</summary>
        internal void Dispatch(T param)
        {
            if (m_Func != null)
                m_Func(param);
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
