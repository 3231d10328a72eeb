// Stand-in for UnityEngine.SceneManagement: scenes are made by builders the host registers by
// name. Loading destroys every root not kept by DontDestroyOnLoad and runs the builder at the
// start of the next frame; LoadSceneAsync's operation is done once that has happened.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public readonly string name;
        public bool loaded = true;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data == null ? null : m_Data.name; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.loaded; }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public GameObject[] GetRootGameObjects()
        {
            var data = m_Data;
            // When the scene is not loaded, or is the default value with no data, this stub
            // returns an empty array, whereas Unity's GetRootGameObjects throws an
            // ArgumentException for a scene that is not loaded.
            if (data == null || !data.loaded)
                return new GameObject[0];
            return Engine.s_GameObjects.Where(g => g.m_Scene == data && g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static SceneData s_Active;
        static readonly SceneData s_DontDestroy = new SceneData("DontDestroyOnLoad");
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static string s_Pending;
        static AsyncOperation s_PendingOperation;

        /// <summary>Host: registers what a scene of this name holds.</summary>
        public static void AddBuilder(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            // Before the first load finishes, s_Active is null, so this gives a Scene with a null
            // name and isLoaded false. Unity always has a valid active scene while playing.
            return new Scene(s_Active);
        }

        public static void LoadScene(string sceneName)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_Pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            s_PendingOperation = new AsyncOperation();
            if (s_Pending == null)
                s_PendingOperation.isDone = true;
            return s_PendingOperation;
        }

        internal static void Clear()
        {
            s_Pending = null;
            s_PendingOperation = null;
            s_Active = null;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_Pending == null)
                return;
            string name = s_Pending;
            var operation = s_PendingOperation;
            s_Pending = null;
            s_PendingOperation = null;

            foreach (var go in Engine.s_GameObjects.Where(g => g.m_Scene != null && g.m_Scene != s_DontDestroy && g.transform.parent == null).ToList())
                Engine.DestroyNow(go);
            if (s_Active != null)
                s_Active.loaded = false;
            s_Active = new SceneData(name);
            Engine.Load(s_Builders[name]);
            if (operation != null)
                operation.isDone = true;
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            SetSceneRecursive(root, s_DontDestroy);
        }

        internal static void SetSceneRecursive(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (var child in go.transform.m_Children)
                SetSceneRecursive(child.gameObject, scene);
        }
    }
}
