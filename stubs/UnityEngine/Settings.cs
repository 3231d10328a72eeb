// Stand-in for UnityEngine.QualitySettings (a current level among named levels, nothing else
// changes) and UnityEngine.Assertions.Assert (a failed assertion is logged, as in a player build
// with assertions raising no exception).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static string[] names = { "Low", "Medium", "High", "Ultra" };
        static int s_Level = 3;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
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
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                Debug.LogError("Assertion failed. " + message);
        }
    }
}
