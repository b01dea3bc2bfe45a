// Stand-in for UniRx.MainThreadDispatcher: the hidden, always-active object whose coroutines carry
// FromCoroutine, StartAsCoroutine and the like (made on first use, again after a reset).
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);

        public static new void StopCoroutine(Coroutine coroutine)
        {
            if (instance != null && coroutine != null) ((MonoBehaviour)instance).StopCoroutine(coroutine);
        }
    }
}
