// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// components whose settings are kept; nothing is drawn, so they only switch on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class Bloom : PostEffectsBase
    {
        public float bloomIntensity = 0.5f;
        public float bloomThreshold = 0.5f;
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
        public float blur;
    }

    public class Antialiasing : PostEffectsBase
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
        public float m_Radius = 0.4f;
        public float m_OcclusionIntensity = 1.5f;
    }

    public class ScreenSpaceAmbientObscurance : PostEffectsBase
    {
        public float intensity = 0.5f;
        public float radius = 0.2f;
    }
}
