// Stand-in for Unity's Android bridge (the engine is not available here): AndroidJavaClass calls C# stand-ins of the Java classes, UnityPlayer.UnitySendMessage answers back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>The C# type whose full name is the Java class name (e.g. com.dorriza.Admob.ConsentMgr); its public static methods.</summary>
    public partial class AndroidJavaClass
    {
        readonly Type mType;

        public AndroidJavaClass(string className)
        {
            mType = FindType(className);
            if (mType == null)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
        }

        static Type FindType(string className)
        {
            try
            {
                Assembly.Load("Plugins");
            }
            catch (Exception)
            {
            }
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
        }

        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            // Matching uses only the name and the argument count, and the first such method wins,
            // while Unity's AndroidJavaClass picks the Java method whose signature fits the
            // argument types.
            MethodInfo m = mType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName + " in " + mType.FullName);
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Convert.ChangeType brings each argument to the parameter type, so an int passed
                // where a double is declared still calls the method; in Unity the signature comes
                // from the argument types and would not match.
                converted[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], ps[i].ParameterType);
            }
            try
            {
                return m.Invoke(null, converted);
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException?.ToString() ?? e.Message);
            }
        }
    }

    /// <summary>com.unity3d.player.UnityPlayer: messages sent by plugins reach the named GameObject at the start of the next frame.</summary>
    public static partial class UnityPlayer
    {
        static readonly List<(string obj, string method, string message)> sQueue = new List<(string, string, string)>();

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            lock (sQueue)
            {
                sQueue.Add((gameObjectName, methodName, message));
            }
        }

        internal static void Flush()
        {
            (string obj, string method, string message)[] pending;
            lock (sQueue)
            {
                pending = sQueue.ToArray();
                sQueue.Clear();
            }
            foreach (var m in pending)
            {
                GameObject go = GameObject.Find(m.obj);
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: GameObject " + m.obj + " not found");
                    continue;
                }
                go.SendMessage(m.method, m.message);
            }
        }

        internal static void Reset()
        {
            lock (sQueue)
            {
                sQueue.Clear();
            }
        }
    }
}
