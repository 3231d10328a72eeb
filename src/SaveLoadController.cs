/*
 * Persistent controller that applies stored audio and language options, writes the autosave, and
 * loads scenes or save files behind a loading screen. Awake keeps the first instance across scene
 * loads and destroys later copies. Start applies the stored settings once. Save and load calls go
 * to SaveLoadManager and keep LoadScreen on until the load finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Audio;

public class SaveLoadController : MonoBehaviour
{
    public static SaveLoadController instance;

    public GameObject LoadScreen;
    public GameObject AutoSave;


    public AudioMixer SoundMixer;
    public AudioMixer EnvironmentMixer;
    public AudioMixer MusicMixer;

    private void Awake()
    {
        // Only the first controller survives; copies in scenes loaded later destroy themselves.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        ApplyGameSettings();
    }

    public void ApplyGameSettings()
    {
        SaveLoadManager.GameSettings.Load();

        // -100 marks a volume that was never stored, and the mixer then keeps its own value; a
        // stored value of exactly -100 is skipped the same way.
        float defaultValue = -100;
        float music_volume = SaveLoadManager.GameSettings.GetValue("music_volume", defaultValue);
        float sound_volume = SaveLoadManager.GameSettings.GetValue("sound_volume", defaultValue);
        float environment_volume = SaveLoadManager.GameSettings.GetValue("environment_volume", defaultValue);

        int localization = SaveLoadManager.GameSettings.GetValue("localization", -1);

        if (music_volume != defaultValue)
        {
            MusicMixer.SetFloat("Volume", music_volume);
        }

        if (sound_volume != defaultValue)
        {
            SoundMixer.SetFloat("Volume", sound_volume);
        }

        if (environment_volume != defaultValue)
        {
            EnvironmentMixer.SetFloat("Volume", environment_volume);
        }

        // -1 means no language was stored; other values are cast to SystemLanguage.
        if (localization > -1)
        {
            Localization.instance.ChangeLocalization((SystemLanguage)localization);
        }
    }

    public void Save()
    {
        SaveLoadManager.Save();
        // After the file is written, each Animator under AutoSave gets the play trigger.
        AutoSave.GetComponentsInChildren<Animator>().Modify( (a) => a.SetTrigger("play"));
    }

    public void NewGame()
    {
        LoadSceneAsync("cutscene");
    }

    public void LoadSceneAsync(string name)
    {
        StartCoroutine(LoadScene(name));
    }

    IEnumerator LoadScene(string name)
    {
        // The screen stays on until the async load reports done; this controller outlives the
        // scene change because of DontDestroyOnLoad.
        LoadScreen.SetActive(true);
        AsyncOperation res = SceneManager.LoadSceneAsync(name);
        while (!res.isDone)
        {
            yield return new YieldInstruction();
        }

        LoadScreen.SetActive(false);
    }

    public void LoadAutoSave()
    {
        LoadScreen.SetActive(true);
        // With the file missing the callback runs at once, so the menu stays as it was.
        StartCoroutine(SaveLoadManager.LoadAsyncAutosave(() =>
        {
            LoadScreen.SetActive(false);
        }));
    }

    public void Load(string path) 
    {
        LoadScreen.SetActive(true);
        StartCoroutine(SaveLoadManager.LoadAsync(path, () =>
        {
            LoadScreen.SetActive(false);
        }));

    }
}
