// Stand-in for UniRx.ObservableWWW: an engine WWW request as a stream that gives the reply once
// done, or a WWWErrorException when the request failed. Disposing it drops the request.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        /// <summary>
        /// None of these methods take a progress argument. UniRx's ObservableWWW methods have an
        /// optional IProgress&lt;float&gt; for download progress.
        /// </summary>
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, null, headers), www => www.text);

        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, null, headers), www => www.bytes);

        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, null, headers), www => www);

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, postData, headers), www => www.text);

        public static IObservable<string> Post(string url, WWWForm content, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, content.data, Merge(content.headers, headers)), www => www.text);

        public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, postData, headers), www => www);

        public static IObservable<WWW> PostWWW(string url, WWWForm content, Dictionary<string, string> headers = null)
            => Request(() => new WWW(url, content.data, Merge(content.headers, headers)), www => www);

        static IObservable<T> Request<T>(Func<WWW> start, Func<WWW, T> result)
        {
            return Observable.FromCoroutine<T>((observer, cancel) => Fetch(start(), result, observer, cancel));
        }

        static IEnumerator Fetch<T>(WWW www, Func<WWW, T> result, IObserver<T> observer, CancellationToken cancel)
        {
            using (www)
            {
                while (!www.isDone && !cancel.IsCancellationRequested) yield return null;
                if (cancel.IsCancellationRequested) yield break;
                if (!string.IsNullOrEmpty(www.error))
                {
                    observer.OnError(new WWWErrorException(www));
                    yield break;
                }
                observer.OnNext(result(www));
                observer.OnCompleted();
            }
        }

        static Dictionary<string, string> Merge(Dictionary<string, string> formHeaders, Dictionary<string, string> headers)
        {
            var all = new Dictionary<string, string>(formHeaders);
            if (headers != null) foreach (var pair in headers) all[pair.Key] = pair.Value;
            return all;
        }
    }

    /// <summary>
    /// Has no StatusCode, HasResponse or ResponseHeaders. UniRx's WWWErrorException reads these
    /// from the reply's headers.
    /// </summary>
    public class WWWErrorException : Exception
    {
        public WWWErrorException(WWW www) : base(www.error)
        {
            WWW = www;
            RawErrorMessage = www.error;
            Text = www.text;
        }

        public WWW WWW { get; }
        public string RawErrorMessage { get; }
        public string Text { get; }

        public override string ToString() => RawErrorMessage + (string.IsNullOrEmpty(Text) ? "" : " " + Text);
    }
}
