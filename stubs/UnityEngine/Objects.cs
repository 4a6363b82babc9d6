// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Object
    {
        [NonSerialized] internal bool mDestroyed;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && mDestroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Cloner.Clone(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Engine.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A non-root object marks its whole root hierarchy as kept here, unlike Unity,
                // which only warns and keeps nothing unless the object is a root.
                go.transform.root.gameObject.mDontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.FindObjects<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects<T>().ToArray();
    }

    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal Transform mTransform;
        [NonSerialized] internal bool mIsAsset;
        [NonSerialized] internal bool mDontDestroyOnLoad;
        bool mActiveSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mIsAsset = Engine.sAssetDepth > 0;
            mTransform = new Transform();
            Attach(mTransform);
            if (!mIsAsset)
            {
                Engine.sObjects.Add(this);
            }
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform => mTransform;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => !mDestroyed && mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            mActiveSelf = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveSilently(bool value) { mActiveSelf = value; }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (mTransform is RectTransform existing)
                {
                    return existing;
                }
                return ReplaceTransform(new RectTransform());
            }
            if (type == typeof(Transform))
            {
                return mTransform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.ActivateComponent(c);
            return c;
        }

        internal RectTransform ReplaceTransform(RectTransform rt)
        {
            Transform old = mTransform;
            rt.CopyLocalFrom(old);
            rt.mParent = old.mParent;
            if (rt.mParent != null)
            {
                rt.mParent.mChildren[rt.mParent.mChildren.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.mChildren)
            {
                child.mParent = rt;
                rt.mChildren.Add(child);
            }
            old.mChildren.Clear();
            old.mDestroyed = true;
            rt.mGameObject = this;
            mComponents[mComponents.IndexOf(old)] = rt;
            mTransform = rt;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => mComponents.Where(c => !c.mDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            CollectInChildren(mTransform, found);
            return found.FirstOrDefault();
        }

        static void CollectInChildren<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.mChildren.ToArray())
            {
                CollectInChildren(child, found);
            }
        }

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !c.mDestroyed)
                {
                    received |= Messages.Send(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name) => Engine.sObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.transform;
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public override string name { get { return mGameObject?.name; } set { mGameObject.name = value; } }
        public bool CompareTag(string t) => mGameObject.tag == t;

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
    }

    public partial class Behaviour : Component
    {
        bool mEnabled = true;

        /// <summary>
        /// enabled has no setter in this stub, so every Behaviour stays enabled, unlike Unity,
        /// where enabled can be set to false.
        /// </summary>
        public bool enabled
        {
            get { return mEnabled; }
        }

        public bool isActiveAndEnabled => mEnabled && mGameObject != null && mGameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnableSent;
        [NonSerialized] internal bool mStarted;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);
        public void CancelInvoke() => Invokes.Cancel(this);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
