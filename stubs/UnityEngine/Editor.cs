// Stand-in for the Unity editor's inspector API (UnityEditor): no window, drawing goes through GUILayout.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditor : Attribute
    {
        public Type inspectedType { get; }
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    public class Editor : ScriptableObject
    {
        public Object target;
        // The fields the default inspector would show: public, not [HideInInspector].
        public readonly List<string> defaultInspectorFields = new List<string>();

        public bool DrawDefaultInspector()
        {
            defaultInspectorFields.Clear();
            if (target is null) return false;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsDefined(typeof(HideInInspector), true)) defaultInspectorFields.Add(f.Name);
            return false;
        }

        public virtual void OnInspectorGUI() => DrawDefaultInspector();
    }
}
