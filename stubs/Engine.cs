// Stand-in for the Unity engine: the player loop that the host drives. Scene objects wake
// (Awake, then OnEnable) in the order they were made once the scene is built; objects made while
// the game runs wake at once; Start runs before an object's first update. Each Step is one frame:
// FixedUpdate, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, then the
// destroys of that frame. Messages are found by name, private ones too; an exception in one is
// logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public double next;
            public float rate;
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Timer> timers = new List<Timer>();
        internal static List<Routine> routines = new List<Routine>();
        static List<Object> pendingDestroy = new List<Object>();
        static List<MonoBehaviour> pendingWake = new List<MonoBehaviour>();
        static int batch;
        static int assetDepth;
        static Dictionary<(Type, string, bool), MethodInfo> messages = new Dictionary<(Type, string, bool), MethodInfo>();

        static int frameCount;

        /// <summary>Destroys everything and starts the clock, input, scenes and logs afresh.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            timers.Clear();
            routines.Clear();
            pendingDestroy.Clear();
            pendingWake.Clear();
            batch = 0;
            frameCount = 0;
            Input.Clear();
            SceneManager.Clear();
            Resources.Clear();
            Debug.logs.Clear();
            UnityEngine.UI.Selectable.current = null;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            Time.time = (float)(frameCount * (double)Time.deltaTime);
            Input.NextFrame();
            SceneManager.ProcessLoads();
            Phase(null);
            Phase("FixedUpdate");
            Phase("Update");
            RunTimers();
            RunRoutines(false);
            Phase("LateUpdate");
            RunRoutines(true);
            ProcessDestroys();
            frameCount++;
        }

        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.isOn)
                {
                    continue;
                }
                if (!mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
                if (message != null && mb.isOn)
                {
                    Send(mb, message);
                }
            }
        }

        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, arg != null);
            if (m == null && arg != null)
            {
                m = FindMessage(mb.GetType(), name, false);
            }
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            if (!messages.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                messages[key] = found;
            }
            return found;
        }

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.asset = true;
            }
            else
            {
                objects.Add(go);
            }
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.asset || !(c is MonoBehaviour mb))
            {
                return;
            }
            behaviours.Add(mb);
            if (batch > 0)
            {
                pendingWake.Add(mb);
            }
            else
            {
                Refresh(mb);
            }
        }

        /// <summary>Objects made inside the action wake together when it ends, as a loaded scene does.</summary>
        internal static void Build(Action build)
        {
            batch++;
            try
            {
                build();
            }
            finally
            {
                batch--;
            }
            if (batch == 0)
            {
                MonoBehaviour[] wake = pendingWake.ToArray();
                pendingWake.Clear();
                foreach (MonoBehaviour mb in wake)
                {
                    Refresh(mb);
                }
            }
        }

        /// <summary>Builds a prefab: its objects are assets that get no messages until instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                assetDepth--;
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.asset || batch > 0 && pendingWake.Contains(mb))
            {
                return;
            }
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool on = mb.gameObject.activeInHierarchy && mb.enabled && !mb.destroyed;
            if (on && !mb.isOn)
            {
                mb.isOn = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.isOn)
            {
                mb.isOn = false;
                Send(mb, "OnDisable");
            }
            if (!mb.gameObject.activeInHierarchy)
            {
                routines.RemoveAll(r => r.owner == mb);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.isOn)
                {
                    mb.isOn = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
                timers.RemoveAll(t => t.owner == mb);
                routines.RemoveAll(r => r.owner == mb);
            }
            c.destroyed = true;
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float time, float rate)
        {
            timers.Add(new Timer { owner = owner, method = method, next = Time.time + time, rate = rate });
        }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (!timers.Contains(t) || t.next > Time.time + 1e-4)
                {
                    continue;
                }
                if (t.rate > 0)
                {
                    t.next += t.rate;
                }
                else
                {
                    timers.Remove(t);
                }
                Send(t.owner, t.method);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            Routine r = new Routine { owner = owner, root = e };
            r.stack.Push(e);
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        static void Advance(Routine r)
        {
            r.frame = frameCount;
            r.wait = null;
            while (r.stack.Count > 0)
            {
                bool moved;
                try
                {
                    moved = r.stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                object current = r.stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = current is WaitForSeconds w ? (object)(Time.time + w.seconds) : current;
                return;
            }
            routines.Remove(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r) || (r.wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready;
                if (r.wait is float until)
                {
                    ready = r.frame < frameCount && Time.time + 1e-4 >= until;
                }
                else
                {
                    ready = endOfFrame || r.frame < frameCount;
                }
                if (ready)
                {
                    Advance(r);
                }
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, from.GetType(), map);
                    }
                }
            });
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            map[source] = go;
            go.layer = source.layer;
            go.tag = source.tag;
            go.activeSelfValue = source.activeSelfValue;
            Transform t = go.transform;
            map[source.transform] = t;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.owner = go;
                    go.components.Add(copy);
                    map[c] = copy;
                    Added(copy);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            }
            return go;
        }

        // Copies what Unity would serialize: public or [SerializeField] fields, Behaviour.enabled.
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabled = b.enabled;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value != null && !value.GetType().IsValueType && !(value is string))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, value.GetType(), map);
                return copy;
            }
            return value;
        }
    }
}
