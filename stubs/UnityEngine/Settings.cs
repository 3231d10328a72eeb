// Stand-in for UnityEngine.QualitySettings (a current level among named levels, nothing else
// changes, kept between starts like the engine's preferences) and UnityEngine.Assertions.Assert
// (empty: only its namespace is named).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The engine's own preferences (quality, screen size, full screen), kept between starts in a file under the user's home, "name=value" a line.</summary>
    static class EnginePrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "prefs"); }
        }

        public static int Get(string name, int fallback)
        {
            var line = File.Exists(FilePath) ? File.ReadAllLines(FilePath).FirstOrDefault(l => l.StartsWith(name + "=")) : null;
            return line != null ? int.Parse(line.Substring(name.Length + 1)) : fallback;
        }

        public static void Set(string name, int value)
        {
            var lines = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(l => !l.StartsWith(name + "=")).ToList() : new List<string>();
            lines.Add(name + "=" + value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public static class QualitySettings
    {
        public static string[] names = { "Low", "Medium", "High", "Ultra" };
        static int s_Level = EnginePrefs.Get("UnityGraphicsQuality", 3);

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
            EnginePrefs.Set("UnityGraphicsQuality", s_Level);
        }

        public static void IncreaseLevel(bool applyExpensiveChanges = false)
        {
            SetQualityLevel(s_Level + 1);
        }

        public static void DecreaseLevel(bool applyExpensiveChanges = false)
        {
            SetQualityLevel(s_Level - 1);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
