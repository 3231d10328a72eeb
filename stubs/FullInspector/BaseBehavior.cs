// Stand-in for Full Inspector's base classes and serialized-object plumbing. Full Inspector keeps a
// second serialized copy of an object's state beside Unity's; here the state simply lives in the
// object's fields, so saving and restoring that copy has nothing to move.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FullInspector
{
    /// <summary>An object whose state Full Inspector serializes beside Unity's own data.</summary>
    public interface ISerializedObject
    {
        List<UnityEngine.Object> SerializedObjectReferences { get; set; }
        List<string> SerializedStateKeys { get; set; }
        List<string> SerializedStateValues { get; set; }
        bool IsRestored { get; set; }
    }

    /// <summary>The kind of serializer a Full Inspector object uses.</summary>
    public abstract class BaseSerializer
    {
    }

    /// <summary>The Full Inspector serializer backed by FullSerializer.</summary>
    public class FullSerializerSerializer : BaseSerializer
    {
    }

    /// <summary>A MonoBehaviour whose fields (dictionaries, interfaces...) Full Inspector serializes.</summary>
    public abstract class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
    {
    }

    public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer>
    {
    }

    /// <summary>A ScriptableObject whose fields Full Inspector serializes; subclasses extend OnEnable.</summary>
    public abstract class BaseScriptableObject : ScriptableObject
    {
        protected virtual void OnEnable()
        {
        }
    }
}

namespace FullInspector.Internal
{
    /// <summary>Which serializer each Full Inspector base behaviour type uses: nothing asks here.</summary>
    public static class BehaviorTypeToSerializerTypeMap
    {
        public static void Register(Type behaviorType, Type serializerType)
        {
        }
    }

    /// <summary>
    /// Unity's serialization callbacks for Full Inspector objects. The state is already in the
    /// object's fields, so restoring it only marks the object restored.
    /// </summary>
    public static class fiSerializationManager
    {
        public static void OnUnityObjectDeserialize<TSerializer>(ISerializedObject obj) where TSerializer : BaseSerializer
        {
        }

        public static void OnUnityObjectSerialize<TSerializer>(ISerializedObject obj) where TSerializer : BaseSerializer
        {
        }

        public static void OnUnityObjectAwake<TSerializer>(ISerializedObject obj) where TSerializer : BaseSerializer
        {
            fiISerializedObjectUtility.RestoreState<TSerializer>(obj);
        }
    }

    public static class fiISerializedObjectUtility
    {
        public static void SaveState<TSerializer>(ISerializedObject obj) where TSerializer : BaseSerializer
        {
        }

        public static void RestoreState<TSerializer>(ISerializedObject obj) where TSerializer : BaseSerializer
        {
            if (obj != null)
                obj.IsRestored = true;
        }
    }
}
