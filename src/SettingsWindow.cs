/*
 * Settings window that pauses time while open and mirrors quality, fullscreen, resolution and
 * audio mixers in its controls. Slider changes reach the mixers at once, but Close restores the
 * mixer volumes and language captured by Show or by the last ApplySettings. ApplySettings commits
 * graphics, stores the new defaults and writes them to GameSettings, then closes.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsWindow : MonoBehaviour
{
    /// <summary>
    /// Sliders run 80 above the mixers' "Volume" values: a mixer at −80 shows as 0 and a mixer at 0
    /// shows as 80.
    /// </summary>
    private const int soundValueCorrection = 80;

    public ValuesList Quality;
    public ValuesList Fullscreen;
    public ValuesList Resolution;

    public Slider MusicVolume;
    public Slider SoundVolume;

    public AudioMixer SoundMixer;
    public AudioMixer EnvironmentMixer;
    public AudioMixer MusicMixer;

    private float m_DefaultMusicValue;
    private float m_DefaultSoundValue;
    private float m_EnvironmentMultiplier;
    private SystemLanguage m_LocalizationIndex;

    void Start()
    {
        MusicVolume.onValueChanged.AddListener(OnMusicValueChanged);
        SoundVolume.onValueChanged.AddListener(OnSoundValueChanged);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();

        Quality.SetCurrentElement(QualitySettings.GetQualityLevel());
        Fullscreen.SetCurrentElement(Screen.fullScreen ? 1 : 0);

        Resolution.ClearValues();
        // Stays 0 when no listed resolution equals the current screen size, so the first entry is
        // selected.
        int ind = 0;
        Screen.resolutions.ModifyIndexed((res, i) =>
        {
            GameObject g = Resolution.AddPrefabElement();
            // The "WxH" text is parsed back in ApplySettings, so this format must match that
            // split.
            g.GetComponent<Text>().text = res.width + "x" + res.height;

            if (res.width == Screen.width && res.height == Screen.height)
                ind = i;
        });
        Resolution.SetCurrentElement(ind);

        float val = 0;
        MusicMixer.GetFloat("Volume", out val);
        MusicVolume.value = val + soundValueCorrection;
        m_DefaultMusicValue = val;

        SoundMixer.GetFloat("Volume", out val);
        SoundVolume.value = val + soundValueCorrection;
        m_DefaultSoundValue = val;

        EnvironmentMixer.GetFloat("Volume", out val);
        // Environment volume is kept as a ratio of the sound slider; a slider of 60 with
        // environment at 30 gives 0.5. With the sound slider at 0 the environment follows it 1:1.
        m_EnvironmentMultiplier = SoundVolume.value > 0 ? (val + soundValueCorrection) / SoundVolume.value : 1;

        // Kept so Close can undo language changes made while the window was open.
        m_LocalizationIndex = Localization.instance.currentLanguage;

        if (TimeManager.instance != null)
            TimeManager.instance.Pause(true);
    }

    public void Close()
    {
        MusicMixer.SetFloat("Volume", m_DefaultMusicValue);
        SoundMixer.SetFloat("Volume", m_DefaultSoundValue);
        // Recomputes the environment level from the stored sound default through the ratio
        // captured in Show.
        EnvironmentMixer.SetFloat("Volume", GetEnvironmentVolume(m_DefaultSoundValue));
        Localization.instance.ChangeLocalization(m_LocalizationIndex);

        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();

        if (TimeManager.instance != null)
            TimeManager.instance.Pause(false);
    }

    public void OnSoundValueChanged(float value)
    {
        float val = value - soundValueCorrection;
        // E.g. a slider at 60 sets the mixer to −20; with a ratio of 0.5 the environment becomes
        // 0.5 × 60 − 80 = −50.
        SoundMixer.SetFloat("Volume", val);
        EnvironmentMixer.SetFloat("Volume", GetEnvironmentVolume(val));
    }

    public void OnMusicValueChanged(float value)
    {
        MusicMixer.SetFloat("Volume", value - soundValueCorrection);
    }

    public void ApplySettings()
    {
        QualitySettings.SetQualityLevel(Quality.currentIndex);

        string[] resolution = Resolution.currentObject.GetComponent<Text>().text.Split('x');
        int width = int.Parse(resolution[0]);
        int height = int.Parse(resolution[1]);

        // Fullscreen is on only when the second entry (index 1) is selected.
        Screen.SetResolution(width, height, Fullscreen.currentIndex == 1);

        // Updating the defaults before Close means Close's restore keeps the applied values
        // instead of reverting them.
        m_DefaultMusicValue = MusicVolume.value - soundValueCorrection;
        m_DefaultSoundValue = SoundVolume.value - soundValueCorrection;
        m_LocalizationIndex = Localization.instance.currentLanguage;

        SaveLoadManager.GameSettings.SetValue("music_volume", m_DefaultMusicValue);
        SaveLoadManager.GameSettings.SetValue("sound_volume", m_DefaultSoundValue);
        SaveLoadManager.GameSettings.SetValue("environment_volume", GetEnvironmentVolume(m_DefaultSoundValue));
        SaveLoadManager.GameSettings.SetValue("localization", (int)m_LocalizationIndex);
        SaveLoadManager.GameSettings.Save();

        Close();
    }

    private float GetEnvironmentVolume(float soundVolume)
    {
        // Converts a sound mixer level to the environment level by scaling in slider units and
        // shifting back to mixer units.
        return m_EnvironmentMultiplier * (soundVolume + soundValueCorrection) - soundValueCorrection;
    }
}
