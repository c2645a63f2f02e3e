// Stand-in for the Unity editor (UnityEditor): asset loading, custom inspectors and serialized
// properties. Assets are missing art here: LoadAssetAtPath gives a blank placeholder mesh named by
// its path. PropertyField prints each field shown with its value.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            // Ignores type and always returns a new placeholder mesh named by the path, even where
            // no asset exists; the editor loads the asset of that type and gives null when there
            // is none.
            return new Mesh { name = assetPath };
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditor : Attribute
    {
        public readonly Type inspectedType;
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    public class Editor : Object
    {
        public Object target { get; private set; }
        public SerializedObject serializedObject { get; private set; }

        public virtual void OnInspectorGUI() { }

        public static Editor CreateEditor(Object targetObject, Type editorType)
        {
            Editor editor = (Editor)Activator.CreateInstance(editorType);
            editor.target = targetObject;
            editor.serializedObject = new SerializedObject(targetObject);
            return editor;
        }
    }

    /// <summary>Reads and writes the target's fields directly, so nothing waits to be applied.</summary>
    public class SerializedObject
    {
        readonly Object target;

        public SerializedObject(Object obj) { target = obj; }

        public SerializedProperty FindProperty(string propertyPath)
        {
            FieldInfo f = target.GetType().GetField(propertyPath, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return f == null ? null : new SerializedProperty(target, f);
        }

        /// <summary>
        /// Always returns false here, since writes have already reached the field; the editor
        /// applies pending changes at this point and returns true when any were applied.
        /// </summary>
        public bool ApplyModifiedProperties() { return false; }
    }

    public class SerializedProperty
    {
        readonly object owner;
        readonly FieldInfo info;

        internal SerializedProperty(object owner, FieldInfo info) { this.owner = owner; this.info = info; }

        public string name { get { return info.Name; } }
        internal object value { get { return info.GetValue(owner); } }

        public bool boolValue { get { return (bool)info.GetValue(owner); } set { info.SetValue(owner, value); } }

        public int enumValueIndex
        {
            get { return Array.IndexOf(Enum.GetValues(info.FieldType), info.GetValue(owner)); }
            set { info.SetValue(owner, Enum.GetValues(info.FieldType).GetValue(value)); }
        }
    }

    public static class EditorGUILayout
    {
        public static bool PropertyField(SerializedProperty property)
        {
            Debug.Log("inspector " + property.name + ": " + property.value);
            return false;
        }
    }
}
