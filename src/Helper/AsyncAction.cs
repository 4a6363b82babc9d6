using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Helper
{
    /// <summary>
    /// Runs work on a worker thread, then its finish action on the main thread.
    /// </summary>
    public class AsyncAction
    {
        static MainThreadRunner mRunner = null;

        static List<Action> mFinishedActions = new List<Action>();

        /// <summary>
        /// When the work throws, the error is logged and the finish action is not run.
        /// </summary>
        public static void Start(Action work, Action finishAction)
        {
            // Created on first use, and again if it was destroyed.
            if (mRunner == null)
            {
                GameObject obj = new GameObject("AsyncActionRunner");
                UnityEngine.Object.DontDestroyOnLoad(obj);
                mRunner = obj.AddComponent<MainThreadRunner>();
            }

            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Debug.LogError("AsyncAction: " + e);
                    return;
                }
                lock (mFinishedActions)
                {
                    mFinishedActions.Add(finishAction);
                }
            });
        }

        /// <summary>
        /// A hidden object kept across scene loads that runs the finished actions in its Update.
        /// </summary>
        class MainThreadRunner : MonoBehaviour
        {
            void Update()
            {
                List<Action> actions;
                lock (mFinishedActions)
                {
                    if (mFinishedActions.Count == 0)
                    {
                        return;
                    }
                    actions = new List<Action>(mFinishedActions);
                    mFinishedActions.Clear();
                }
                foreach (Action action in actions)
                {
                    action();
                }
            }
        }
    }
}
