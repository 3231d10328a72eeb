/*
 * Ctrl+Q raises and Shift+Q lowers Unity's quality level, and when the level changes the camera
 * effects on this object are switched to match it.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class QualityManager : MonoBehaviour
{
    int m_Current = 3;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                QualitySettings.IncreaseLevel();
            }
            else if (Input.GetKey(KeyCode.LeftShift))
            {
                QualitySettings.DecreaseLevel();
            }
        }

        int quality = QualitySettings.GetQualityLevel();
        // Effects are set only when the level changes, and m_Current starts at 3, so at level 3
        // they keep their inspector states. At level 2, only occlusion and antialiasing are
        // enabled.
        if (m_Current != quality)
        {
            GetComponent<ScreenSpaceAmbientObscurance>().enabled = quality == 3;

            GetComponent<ScreenSpaceAmbientOcclusion>().enabled = quality > 1;

            GetComponent<Bloom>().enabled = quality == 3;
            GetComponent<VignetteAndChromaticAberration>().enabled = quality == 3;

            GetComponent<Antialiasing>().enabled = quality > 0;

            m_Current = quality;
        }
    }
}
