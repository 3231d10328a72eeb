/*
 * Saves and restores game state through every SaveLoadHandler found in loaded scenes. Save has
 * each handler fill its own queue, keys the queues by the handler's UniqueId string, writes them
 * as compressed JSON to the autosave file and captures a screenshot beside it. LoadAsync loads the
 * main_screen scene, reads a file back into that dictionary and hands each handler its queue, so a
 * handler must read values in the order it wrote them. Other methods list, back up and delete save
 * files, and the nested GameSettings keeps option values in its own file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Collections;

public static class SaveLoadManager
{
    /// <summary>
    /// Saves, screenshots and the settings file all live in this folder under the user's Personal
    /// folder.
    /// </summary>
    static string m_Path = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Example Studio/Beholder/Saves/";
    static string m_AutoSaveFile = m_Path + "Autosave.save";
    static string m_GameSettingsFile = m_Path + "GameSettings";

    static readonly fsSerializer m_Serializer = new fsSerializer();

    public static string GetUID(this GameObject _object)
    {
        // An object without a UniqueId fails the assert, and reading id.UID then throws.
        UniqueId id = _object.GetComponent<UniqueId>();
        Debug.Assert(id != null, _object + " have no UniqueId.");
        return id.UID;
    }

    public static void Handle(this SaveLoadHandler handler)
    {
        return;
    }

    static SaveLoadHandler[] GetHandlers()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so hidden objects are saved too; the
        // rootCount check drops behaviours on prefabs and assets, whose scene has no root objects.
        return (UnityEngine.Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)) as MonoBehaviour[])
            .Where((b) => b is SaveLoadHandler && b.gameObject.scene.rootCount > 0)
            .Select((b) => b as SaveLoadHandler)
            .ToArray();
    }

    public static void Save()
    {
        Dictionary<string, Queue<object>> values = new Dictionary<string, Queue<object>>();

        var handlers = GetHandlers();
        foreach (var handler in handlers)
        {
            Queue<object> handlerData = new Queue<object>();
            handler.OnSave(handlerData);
            // When two handlers share a UID, the first one's queue is kept and the later one is
            // logged and its data dropped.
            if (values.ContainsKey(handler.HandlerID()))
            {
                Debug.LogError("Handler " + handlers.FirstOrDefault((hh) => hh.HandlerID() == handler.HandlerID()) + " and handler " + handler + " has the same UID");
            }
            else
            {
                values.Add(handler.HandlerID(), handlerData);
            }
        }

        if (!Directory.Exists(m_Path))
        {
            Directory.CreateDirectory(m_Path);
        }

        // Each save overwrites the autosave file; named saves are copies made by
        // BackupLastAutoSave.
        StreamWriter file = new StreamWriter(m_AutoSaveFile);
        fsData data;
        m_Serializer.TrySerialize(values, out data);
        fsJsonPrinter.CompressedJson(data, file);
        file.Close();

        Application.CaptureScreenshot(m_AutoSaveFile + ".png");
    }

    public static string[] GetSaves()
    {
        // Returns full paths of the .save files, the autosave included, or an empty array when the
        // folder does not exist.
        if (Directory.Exists(m_Path))
        {
            return Directory.GetFileSystemEntries(m_Path, "*.save");
        }

        return new string[] { };
    }

    public static string BackupLastAutoSave()
    {
        // Backups are named after the last completed quest; an existing match adds a count suffix,
        // e.g. two files give "name (3)", and the count goes on past a name that is taken.
        string[] files = Directory.GetFileSystemEntries(m_Path, QuestManager.LastCompleteQuest + "*.save");
        string newName = QuestManager.LastCompleteQuest;
        for (int count = files.Length + 1; File.Exists(m_Path + newName + ".save"); count++)
        {
            newName = QuestManager.LastCompleteQuest + " (" + count + ")";
        }

        string path = m_Path + newName + ".save";

        // File.Copy throws if the autosave or its screenshot is missing.
        File.Copy(m_AutoSaveFile, path);
        File.Copy(m_AutoSaveFile + ".png", path + ".png");

        return path;
    }

    public static void RemoveSave(string path)
    {
        // The screenshot is deleted only when its save file exists.
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Delete(path + ".png");
        }
    }

    public static bool IsAutoSave(string path)
    {
        // An exact string comparison; paths from GetSaves match because both join m_Path and the
        // file name.
        return path.Equals(m_AutoSaveFile);
    }

    public static IEnumerator LoadAsyncAutosave(Action callback = null)
    {
        return LoadAsync(m_AutoSaveFile, callback);
    }

    /// <summary>
    /// Loads the main scene first so handlers exist, then feeds each one its queue by id; a missing
    /// file loads nothing and only calls back.
    /// </summary>
    public static IEnumerator LoadAsync(string path, Action callback = null)
    {
        if (File.Exists(path))
        {
            // Loading this scene replaces the current one, so handlers are collected only after it
            // is done.
            AsyncOperation res = SceneManager.LoadSceneAsync("main_screen");
            while (!res.isDone)
            {
                yield return new YieldInstruction();
            }

            Dictionary<string, Queue<object>> values = new Dictionary<string, Queue<object>>();

            StreamReader file = new StreamReader(path);
            fsData data = fsJsonParser.Parse(file.ReadToEnd());
            m_Serializer.TryDeserialize(data, ref values);
            file.Close();

            var handlers = GetHandlers();
            foreach (var handler in handlers)
            {
                // Saved entries without a matching handler are ignored; handlers without an entry
                // keep their scene state.
                if (values.ContainsKey(handler.HandlerID()))
                {
                    handler.OnLoad(values[handler.HandlerID()]);
                }
                else
                {
                    Debug.LogError("Handler " + handler + " have no save.");
                }
            }
        }

        if (callback != null)
        {
            callback();
        }
    }

    #region GameSettings
    public static class GameSettings
    {
        /// <summary>
        /// Values are stored as objects and GetValue casts them back, e.g. GetValue("localization",
        /// -1) gives -1 until a value is set or loaded.
        /// </summary>
        static Dictionary<string, object> gameSettings = new Dictionary<string, object>();

        public static void SetValue<T>(string name, T value)
        {
            gameSettings[name] = value;
        }

        public static T GetValue<T>(string name, T defaultValue = default(T))
        {
            object res;
            if (gameSettings.TryGetValue(name, out res))
            {
                return (T)res;
            }

            return defaultValue;
        }

        public static void Save()
        {
            if (!Directory.Exists(m_Path))
            {
                Directory.CreateDirectory(m_Path);
            }

            // Overwrites the settings file with every stored value.
            StreamWriter file = new StreamWriter(m_GameSettingsFile);
            fsData data;
            m_Serializer.TrySerialize(gameSettings, out data);
            fsJsonPrinter.CompressedJson(data, file);
            file.Close();
        }

        public static void Load()
        {
            // Without the file nothing changes, so callers receive their defaults.
            if (File.Exists(m_GameSettingsFile))
            {
                StreamReader file = new StreamReader(m_GameSettingsFile);
                fsData data = fsJsonParser.Parse(file.ReadToEnd());
                m_Serializer.TryDeserialize(data, ref gameSettings);
                file.Close();
            }
        }
    }

    #endregion

}
