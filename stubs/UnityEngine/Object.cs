// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour). Nothing is drawn: objects, components and their life cycle are
// plain data driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool dontDestroyOnLoad;
        string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return destroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, true);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Cloner.Instantiate(original, true);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Scene.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T)
                    {
                        return (T)(Object)c;
                    }
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        bool _activeSelf = true;
        readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            isAsset = asAsset;
            _transform = new RectTransform();
            _transform.gameObject = this;
            components.Add(_transform);
            if (!isAsset)
            {
                Scene.roots.Add(_transform);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return _activeSelf && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Lifecycle.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Lifecycle.Refresh(this);
            return c;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Lifecycle.FindMethod(c.GetType(), methodName);
                if (m == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                Lifecycle.Invoke(c, m, ps.Length == 0 ? null : new object[] { value });
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (Transform root in Scene.roots.ToArray())
            {
                if (!root.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (root.name == name)
                {
                    return root.gameObject;
                }
                Transform found = FindActive(root, name);
                if (found != null)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        static Transform FindActive(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                if (child.name == name)
                {
                    return child;
                }
                Transform found = FindActive(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public void SendMessage(string methodName)
        {
            _gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            _gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (gameObject != null)
                {
                    Lifecycle.Refresh(gameObject);
                }
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledCalled;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.ScheduleInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvoke(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
