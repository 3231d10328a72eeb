// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// components; nothing is drawn, so they only switch on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
    }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }

    public class Antialiasing : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientObscurance : MonoBehaviour
    {
    }
}
