/*
 * Wraps Unity's Resources loading in three forms: a callback-based async load with optional
 * progress reports and optional cloning, an observable that loads every asset under a path at
 * once, and an observable around a single async load. The single-asset observable reuses the
 * callback coroutine and turns a callback that never ran into OnError. A null or empty path is
 * logged and then thrown or sent as OnError, depending on the entry point.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace Codex {
    public class ResourceLoader : SingletonBase<ResourceLoader> {
        public ResourceLoader()
        {
        }
        /// <summary>
        /// Same load without progress reporting.
        /// </summary>
        public void LoadAsync<T>(string path, bool instantiate, Action<T> onLoad) where T : UnityEngine.Object
        {
            LoadAsync<T>(path, instantiate, onLoad, null);
        }

        public void LoadAsync<T>(string path, bool instantiate, Action<T> onLoad, Action<float> onUpdateProgress) where T : UnityEngine.Object
        {
            StartCoroutine(LoadAsyncCoroutine(path, instantiate, onLoad, onUpdateProgress));
        }

        IEnumerator LoadAsyncCoroutine<T>(string path, bool instantiate, Action<T> onLoad, Action<float> onUpdateProgress) where T : UnityEngine.Object
        {
            // A null or empty path is logged and thrown before any request starts, so neither
            // callback runs.
            if (string.IsNullOrEmpty(path)) {
                var pathError = "pathError";
                CodexUtil.ELog(pathError);
                throw new UnityException(pathError);
            }
            ResourceRequest request = Resources.LoadAsync<T>(path);
            // Reports the request's progress once per pass while loading; the call after the loop
            // sends 1 so listeners always end on completion.
            while (!request.isDone)
            {
                if (onUpdateProgress != null)
                {
                        onUpdateProgress(request.progress);
                }
                yield return null;
            }
            if (onUpdateProgress != null)
            {
                onUpdateProgress(1);
            }
            if (request.asset == null) {
                CodexUtil.ELog("request.asset Null "+path);
                // When no asset of type T exists at the path, onLoad is never called, so a caller
                // waiting on it waits forever.
                yield break;
            }

            T result = request.asset as T;
            if (result == null)
            {
                CodexUtil.ELog("LoadAsyncCoroutine Error " + path+ "AssetName " +request.asset.ToString());
            }
            // An asset that is not a T is logged and onLoad gets null; only a matching asset is cloned.
            if (result != null && instantiate)
            {
                // The caller receives the clone, not the loaded asset itself.
                result = MonoBehaviour.Instantiate(result) as T;
            }
            if (onLoad != null) {
                onLoad(result);
            }
        }

        public IObservable<T[]> loadListAsync<T>(string path) where T : UnityEngine.Object {
            return Observable.FromCoroutine<T[]>((observer) => {
                return loadCore(observer, path);
            });
        }

        /// <summary>
        /// LoadAll runs synchronously, so this emits one array and completes in the same step;
        /// unlike the single-asset path, an empty path is thrown rather than sent as OnError.
        /// </summary>
        IEnumerator loadCore<T>(IObserver<T[]> observer, string path) where T : UnityEngine.Object {
			if(string.IsNullOrEmpty(path))
            {
                var pathError = "pathError";
                CodexUtil.ELog(pathError);
                throw new UnityException(pathError);
            }
            T[] result = Resources.LoadAll<T>(path);
            observer.OnNext(result);
            observer.OnCompleted();
            yield break;
        }

        public IObservable<T> LoadAsyncAsObservable<T>(string path) where T : UnityEngine.Object {
            return Observable.FromCoroutine<T>((observer) => {
                return loadCoreSingle(observer, path);
            });
        }
        
        IEnumerator loadCoreSingle<T>(IObserver<T> observer, string path) where T : UnityEngine.Object {
            if (string.IsNullOrEmpty(path)) {
                var pathError = "pathError";
                CodexUtil.ELog(pathError);
                observer.OnError(new UnityException(pathError));
                yield break;
            }
            // The load runs in a separate coroutine, which this one waits for; a missing asset
            // sends OnError.
            bool loaded = false;
            // A wrong-type asset still reaches this callback with null, so subscribers get a null
            // value and completion, not an error.
            yield return StartCoroutine(LoadAsyncCoroutine<T>(path, false, (result) => {
                loaded = true;
                observer.OnNext(result);
                observer.OnCompleted();
            },null));
            // The flag stays false only when the asset was missing, because this callback is never
            // null.
            if (!loaded) {
                observer.OnError(new UnityException("request.asset Null " + path));
            }
        }
        
    }
}
