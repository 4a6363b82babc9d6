// Stand-in for Unity's player loop: messages, activation, destruction, coroutines, Invoke and Instantiate (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal double ResumeTime;
        internal int ResumeFrame;
        internal bool Done;
    }

    /// <summary>Finds and calls messages by name whatever their access, most-derived type first.</summary>
    internal static partial class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> sCache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg ? 1 : 0);
            if (sCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
            }
            sCache[key] = found;
            return found;
        }

        /// <summary>Calls the message; an exception in it is logged, like Unity.</summary>
        internal static object Call(object target, string name, object arg, out bool found)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            found = m != null;
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static object Call(object target, string name) => Call(target, name, null, out _);

        internal static bool Send(object target, string name, object arg = null)
        {
            Call(target, name, arg, out bool found);
            return found;
        }
    }

    internal static partial class Engine
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static int sAssetDepth;
        internal static int sDeferDepth;
        static readonly List<(Object obj, double time)> sPendingDestroy = new List<(Object, double)>();

        // ---- activation ----

        internal static void RefreshTree(GameObject go)
        {
            if (go.mIsAsset || go.mDestroyed)
            {
                return;
            }
            RefreshObject(go);
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void RefreshObject(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.mDestroyed)
                {
                    if (go.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        Deactivate(mb);
                    }
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (sDeferDepth > 0 || mb.gameObject.mIsAsset || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.mEnableSent && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
            {
                mb.mEnableSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.mEnableSent)
            {
                mb.mEnableSent = false;
                Messages.Send(mb, "OnDisable");
            }
            Coroutines.Stop(mb, c => true);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Activate(mb);
            }
        }

        /// <summary>After a builder or a clone: Awake/OnEnable for every active object, in creation order.</summary>
        internal static void ActivateAll()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.mDestroyed && go.activeInHierarchy)
                {
                    RefreshObject(go);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj != null)
            {
                sPendingDestroy.Add((obj, Time.sTime + t));
            }
        }

        internal static void ProcessDestroys(bool all)
        {
            foreach (var entry in sPendingDestroy.ToArray())
            {
                if (all || entry.time <= Time.sTime + 1e-5)
                {
                    sPendingDestroy.Remove(entry);
                    DestroyNow(entry.obj);
                }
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
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (MonoBehaviour mb in g.mComponents.OfType<MonoBehaviour>().ToArray())
                    {
                        if (mb.mEnableSent)
                        {
                            mb.mEnableSent = false;
                            Messages.Send(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (MonoBehaviour mb in g.mComponents.OfType<MonoBehaviour>().ToArray())
                    {
                        if (mb.mAwoken)
                        {
                            Messages.Send(mb, "OnDestroy");
                        }
                    }
                }
                go.transform.mParent?.mChildren.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.mDestroyed = true;
                    foreach (Component c in g.mComponents)
                    {
                        Forget(c);
                    }
                    sObjects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.mEnableSent)
                    {
                        mb.mEnableSent = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    if (mb.mAwoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
                c.gameObject?.mComponents.Remove(c);
                Forget(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                Collect(child.gameObject, tree);
            }
        }

        static void Forget(Component c)
        {
            c.mDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, r => true);
                Invokes.Cancel(mb);
            }
        }

        internal static IEnumerable<T> FindObjects<T>() where T : Object
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.mDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T t)
                {
                    yield return t;
                }
                foreach (T c in go.mComponents.OfType<T>().ToArray())
                {
                    yield return c;
                }
            }
        }

        // ---- the frame ----

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.mComponents.OfType<MonoBehaviour>().Where(IsLive));
                }
            }
            return list;
        }

        static bool IsLive(MonoBehaviour mb) => mb.mEnableSent && !mb.mDestroyed && mb.enabled;

        internal static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (IsLive(mb))
                {
                    Messages.Send(mb, message, arg);
                }
            }
        }

        internal static void Step()
        {
            Time.BeginFrame(EngineHost.FrameTime);
            UnityPlayer.Flush();
            Input.SendMouseEvents();

            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour mb in live)
            {
                if (IsLive(mb) && !mb.mStarted)
                {
                    mb.mStarted = true;
                    if (Messages.Call(mb, "Start") is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            // Each frame sends only Start, Update and OnGUI; Unity also sends FixedUpdate and
            // LateUpdate, which no MonoBehaviour receives from this loop.
            foreach (MonoBehaviour mb in live)
            {
                if (IsLive(mb) && mb.mStarted)
                {
                    Messages.Send(mb, "Update");
                }
            }
            Invokes.Run();
            Coroutines.Run();
            // OnGUI goes out once per frame here, while Unity calls it once per GUI event, so at
            // least once for layout and once for repaint.
            Broadcast("OnGUI");
            ProcessDestroys(false);
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        internal static void Reset()
        {
            ProcessDestroys(true);
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            sObjects.Clear();
            sPendingDestroy.Clear();
            sDeferDepth = 0;
            sAssetDepth = 0;
            Coroutines.Clear();
            Invokes.Clear();
        }
    }

    internal static partial class Coroutines
    {
        static readonly List<Coroutine> sAll = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            sAll.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.Waiting = null;
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    break;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        c.Done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Waiting = y;
                c.ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    c.ResumeTime = Time.sTime + w.mSeconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount < c.ResumeFrame)
            {
                return false;
            }
            if (c.Waiting is WaitForSeconds)
            {
                return Time.sTime + 1e-5 >= c.ResumeTime;
            }
            if (c.Waiting is Coroutine other)
            {
                return other.Done;
            }
            // Any yielded value that is not a WaitForSeconds, a Coroutine or an IEnumerator, null
            // included, resumes on the next frame with no other check, whereas Unity gives some
            // yield instructions, such as WaitForEndOfFrame, their own timing.
            return true;
        }

        internal static void Run()
        {
            foreach (Coroutine c in sAll.ToArray())
            {
                if (!c.Done && (c.Owner.mDestroyed || !c.Owner.gameObject.activeInHierarchy))
                {
                    c.Done = true;
                }
                if (!c.Done && Ready(c))
                {
                    Advance(c);
                }
            }
            sAll.RemoveAll(c => c.Done);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in sAll)
            {
                if (c.Owner == (object)owner && which(c))
                {
                    c.Done = true;
                }
            }
        }

        internal static void Clear()
        {
            sAll.Clear();
        }
    }

    internal static partial class Invokes
    {
        partial class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public double Due;
            public int Frame;
            public bool Cancelled;
        }

        static readonly List<Entry> sAll = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float delay)
        {
            sAll.Add(new Entry { Owner = owner, Name = name, Due = Time.sTime + Math.Max(0f, delay), Frame = Time.frameCount });
        }

        internal static void Run()
        {
            foreach (Entry e in sAll.ToArray())
            {
                if (e.Cancelled || e.Owner.mDestroyed || e.Frame >= Time.frameCount || Time.sTime + 1e-5 < e.Due)
                {
                    continue;
                }
                e.Cancelled = true;
                if (!Messages.Send(e.Owner, e.Name))
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                }
            }
            sAll.RemoveAll(e => e.Cancelled || e.Owner.mDestroyed);
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Entry e in sAll)
            {
                if (e.Owner == (object)owner)
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static void Clear()
        {
            sAll.Clear();
        }
    }

    /// <summary>Instantiate: deep clone of the hierarchy; references inside it are remapped to the clones.</summary>
    internal static partial class Cloner
    {
        static readonly Assembly sEngine = typeof(Object).Assembly;

        internal static Object Clone(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (src == null)
            {
                // An object that is neither a GameObject nor a component is made without running
                // its constructor, so fields that CopyFields skips lose their initializer values;
                // Unity's Instantiate constructs the copy normally.
                Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root;
            Engine.sDeferDepth++;
            try
            {
                List<(Component, Component)> pairs = new List<(Component, Component)>();
                root = CloneTree(src, map, pairs);
                foreach (var (from, to) in pairs)
                {
                    CopyFields(from, to, from.GetType(), map);
                }
                root.name = src.name + "(Clone)";
            }
            finally
            {
                Engine.sDeferDepth--;
            }
            Engine.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name);
            if (src.transform is RectTransform)
            {
                go.ReplaceTransform(new RectTransform());
            }
            go.layer = src.layer;
            go.tag = src.tag;
            go.SetActiveSilently(src.activeSelf);
            map[src] = go;
            foreach (Component c in src.mComponents)
            {
                if (c.mDestroyed)
                {
                    continue;
                }
                Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    go.Attach(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.mChildren)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.mParent = go.transform;
                go.transform.mChildren.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == sEngine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    // For types outside the engine assembly, only public non-delegate fields are
                    // copied, so a private field marked SerializeField keeps its default in the
                    // clone, whereas Unity copies it.
                    if (!engine && (!f.IsPublic || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            // Delegates reached through copied arrays, lists or objects carry over, with their
            // targets moved to the clones, so listeners added by code survive in the clone;
            // Unity's Instantiate keeps only serialized, persistent listeners.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate single in d.GetInvocationList())
                {
                    Delegate one = single.Target is Object target && map.TryGetValue(target, out Object newTarget) && !single.Method.IsStatic
                        ? Delegate.CreateDelegate(single.GetType(), newTarget, single.Method)
                        : single;
                    result = Delegate.Combine(result, one);
                }
                return result;
            }
            if (depth > 8)
            {
                return v;
            }
            Type type = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.Assembly == sEngine || type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, type, map);
                return copy;
            }
            // Any other reference, such as a Dictionary or an instance of a class without
            // Serializable, ends up shared by the original and the clone, whereas Unity leaves
            // such an unserialized field at its default in the clone.
            return v;
        }
    }
}
