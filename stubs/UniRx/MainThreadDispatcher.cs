// Replacement for UniRx's MainThreadDispatcher (pre-5.0 API): Post queues an action from any
// thread and the frame loop runs it on the main thread; StartCoroutine runs a coroutine on the
// dispatcher's own object, made on first use and kept across scene loads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

namespace UniRx
{
    public class MainThreadDispatcher : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        static MainThreadDispatcher _instance;

        static MainThreadDispatcher()
        {
            EngineLoop.AddFrameHook(Drain);
        }

        static MainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MainThreadDispatcher>();
                }
                return _instance;
            }
        }

        public static void Post(Action action)
        {
            _queue.Enqueue(action);
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }

        static void Drain()
        {
            int count = _queue.Count;
            Action action;
            while (count-- > 0 && _queue.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
