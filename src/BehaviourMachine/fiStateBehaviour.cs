using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;


namespace BehaviourMachine {
    public abstract class fiStateBehaviour : StateBehaviour, ISerializationCallbackReceiver, ISerializedObject {
        /// <summary>
        /// Registers which serializer the Full Inspector base behaviour uses before any instance is
        /// handled.
        /// </summary>
        static fiStateBehaviour() {
            FullInspector.Internal.BehaviorTypeToSerializerTypeMap.Register(typeof(BaseBehavior<FullSerializerSerializer>), typeof(FullSerializerSerializer));
        }

        /// <summary>
        /// Stored by Unity for Full Inspector's own serialization, hidden from the inspector and
        /// skipped by Full Inspector itself.
        /// </summary>
        [SerializeField, HideInInspector, NotSerialized]
        List<Object> _objectReferences;
        List<Object> ISerializedObject.SerializedObjectReferences {
            get { return _objectReferences; }
            set { _objectReferences = value; }
        }

        [SerializeField, HideInInspector, NotSerialized]
        List<string> _serializedStateKeys;
        List<string> ISerializedObject.SerializedStateKeys {
            get { return _serializedStateKeys; }
            set { _serializedStateKeys = value; }
        }

        [SerializeField, HideInInspector, NotSerialized]
        List<string> _serializedStateValues;
        List<string> ISerializedObject.SerializedStateValues {
            get { return _serializedStateValues; }
            set { _serializedStateValues = value; }
        }

        /// <summary>
        /// Lets OnValidate tell whether Full Inspector has already restored this object's state.
        /// </summary>
        bool ISerializedObject.IsRestored { get; set; }

        void ISerializationCallbackReceiver.OnAfterDeserialize() {
            ((ISerializedObject)this).IsRestored = false;
            FullInspector.Internal.fiSerializationManager.OnUnityObjectDeserialize<FullSerializerSerializer>(this);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() {
            FullInspector.Internal.fiSerializationManager.OnUnityObjectSerialize<FullSerializerSerializer>(this);
        }

        /// <summary>
        /// Full Inspector restores state on Awake; subclasses overriding Awake must call this base.
        /// </summary>
        protected virtual void Awake() {
            FullInspector.Internal.fiSerializationManager.OnUnityObjectAwake<FullSerializerSerializer>(this);
        }

        public override void OnValidate() {
            base.OnValidate();

	        // OnAfterDeserialize runs in the UnityEditor at random, seemingly unrelated to any actions. The
	        // state will get restored when the user hits play, disabling the scripts until it is restored
	        // causes issues. We need to verify that it didn't actually restore while we were in the editor.

            if (UnityEngine.Application.isPlaying == false &&
                ((ISerializedObject)this).IsRestored == false) {
                RestoreState();
            }
        }

        /// <summary>
        /// Call to serialize edits to property/fields that may occur during runtime.
        /// </summary>
        [ContextMenu("Save Current State")]
        public void SaveState() {
            FullInspector.Internal.fiISerializedObjectUtility.SaveState<FullSerializerSerializer>(this);
        }

        /// <summary>
        /// Reset values to what they were when play started.
        /// </summary>
        [ContextMenu("Restore Saved State")]
        public void RestoreState() {
            FullInspector.Internal.fiISerializedObjectUtility.RestoreState<FullSerializerSerializer>(this);
        }
    }
}
