// Stand-in for Unity's UnityEngine.Events (UnityAction delegates and UnityEvent) (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public partial class UnityEvent
    {
        List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray())
            {
                a();
            }
        }
    }

    public partial class UnityEvent<T0>
    {
        List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray())
            {
                a(arg0);
            }
        }
    }
}
