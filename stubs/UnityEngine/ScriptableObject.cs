// Stand-in for UnityEngine.ScriptableObject: a data asset; it gets OnEnable when created or loaded.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedFields(asset, 0);
            asset.name = "";
            Enable(asset);
            return asset;
        }

        /// <summary>Registers a created or loaded asset and sends it OnEnable.</summary>
        internal static void Enable(ScriptableObject asset)
        {
            Engine.RegisterAsset(asset);
            Engine.Send(asset, "OnEnable");
        }
    }
}
