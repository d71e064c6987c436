// Stand-in for the Unity engine core (UnityEngine): not Unity. Objects, components, the transform tree and
// Instantiate/Destroy, with only the members that the reader app's scripts call. The player loop is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this Object has no overloaded == or bool conversion, so a destroyed object
    /// does not compare equal to null here.
    /// </summary>
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        public string name = "";
        internal bool destroyed;

        public int GetInstanceID() => id;

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.CloneTree(map, null);
            foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
            return copy;
        }

        /// <summary>
        /// Event fields of copies get a new empty event, so no listener carries over, whereas
        /// Unity's Instantiate keeps listeners set in the Inspector, though not those added by
        /// AddListener.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                    else if (v is Object[] arr)
                    {
                        var a = (Object[])arr.Clone();
                        for (int i = 0; i < a.Length; i++) if (a[i] != null && map.TryGetValue(a[i], out var m)) a[i] = m;
                        f.SetValue(c, a);
                    }
                }
        }

        /// <summary>
        /// Only GameObjects are destroyed, and at once; Unity also destroys a component passed here
        /// and defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            var go = o as GameObject;
            if (go == null) return;
            go.transform.SetParent(null);
            go.Destroyed();
        }

        internal Object Copy()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++lastId;
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool asset;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<RectTransform>();
            Player.scene.Add(this);
        }

        GameObject(string name, bool active) { this.name = name; this.active = active; Player.scene.Add(this); }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips inactive
        /// objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name + (parent == null ? "(Clone)" : ""), active);
            map[this] = copy;
            foreach (var c in components)
            {
                var cc = (Component)c.Copy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour mb) mb.started = false;
                if (cc is Transform t) { t.children = new List<Transform>(); t.parentTransform = null; }
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform.SetParent(parent);
            foreach (Transform child in transform) child.gameObject.CloneTree(map, copy.transform);
            return copy;
        }

        internal void Destroyed()
        {
            destroyed = true;
            foreach (var c in components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Player.Call(mb, "OnDestroy");
            }
            foreach (Transform child in transform) child.gameObject.Destroyed();
            Player.scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal bool done;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Transform parent => parentTransform;

        public void SetParent(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        // The canvas root (with its CanvasScaler) covers the screen; any other rect is its share of the parent's plus sizeDelta.
        public Rect rect
        {
            get
            {
                var scaler = GetComponent<UI.CanvasScaler>();
                if (scaler != null) return new Rect(0, 0, Screen.width / scaler.scaleFactor, Screen.height / scaler.scaleFactor);
                var p = parent as RectTransform;
                var size = sizeDelta + (p == null ? Vector2.zero : Vector2.Scale(new Vector2(p.rect.width, p.rect.height), anchorMax - anchorMin));
                return new Rect(0, 0, size.x, size.y);
            }
        }
    }
}
