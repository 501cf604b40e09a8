// Stand-in for the engine's script life cycle: Awake, OnEnable, Start, OnDisable and OnDestroy
// are called on MonoBehaviours as their objects become live, inactive or destroyed, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<Transform> roots = new List<Transform>();

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (Transform root in roots.ToArray())
            {
                foreach (GameObject go in Walk(root))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.gameObject;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (GameObject go in Walk(child))
                {
                    yield return go;
                }
            }
        }
    }

    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            _methods[key] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                if (args == null && method.GetParameters().Length == 1)
                {
                    args = new object[] { null };
                }
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            return m == null ? null : Invoke(mb, m, null);
        }

        static bool IsLive(GameObject go)
        {
            return !go.isAsset && !go.destroyed && go.activeInHierarchy;
        }

        /// Brings every behaviour under go in step with its object's state.
        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed)
            {
                return;
            }
            foreach (GameObject each in Scene.Walk(go.transform))
            {
                bool isLive = IsLive(each);
                foreach (Component c in each.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed)
                    {
                        continue;
                    }
                    if (isLive && !mb.awoken)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    if (mb.destroyed || !IsLive(each))
                    {
                        isLive = false;
                    }
                    if (isLive && mb.enabled && !mb.enabledCalled)
                    {
                        mb.enabledCalled = true;
                        live.Add(mb);
                        if (!mb.started && !pendingStart.Contains(mb))
                        {
                            pendingStart.Add(mb);
                        }
                        Call(mb, "OnEnable");
                    }
                    else if ((!isLive || !mb.enabled) && mb.enabledCalled)
                    {
                        mb.enabledCalled = false;
                        live.Remove(mb);
                        Call(mb, "OnDisable");
                    }
                    if (!isLive)
                    {
                        EngineLoop.StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                Transform t = go.transform;
                if (t._parent != null)
                {
                    t._parent.children.Remove(t);
                }
                Scene.roots.Remove(t);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    DestroyNow(component.gameObject);
                    return;
                }
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.destroyed)
            {
                if (mb.enabledCalled)
                {
                    mb.enabledCalled = false;
                    live.Remove(mb);
                    Call(mb, "OnDisable");
                }
                EngineLoop.StopCoroutines(mb);
                EngineLoop.CancelInvoke(mb, null);
                pendingStart.Remove(mb);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }
}
