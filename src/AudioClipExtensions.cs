/*
 * Turns an AudioClip's asynchronous data load into a UniRx observable. It requests the data when
 * it was not preloaded, polls once per frame until it is Loaded, then emits the clip once and
 * completes, or stops without emitting if cancelled.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

public static class AudioClipExtensions
{
    public static IObservable<AudioClip> WaitLoadCompleteAsync(this AudioClip audioClip)
    {
        return Observable.FromCoroutine<AudioClip>((IObserver<AudioClip> observer, CancellationToken cancel) => WaitLoadCompleteAsyncCore(audioClip, observer, cancel));
    }

    private static IEnumerator WaitLoadCompleteAsyncCore(AudioClip audioClip, IObserver<AudioClip> observer, CancellationToken cancel)
    {
        if (!audioClip.preloadAudioData)
        {
            audioClip.LoadAudioData();
        }

        while (audioClip.loadState != AudioDataLoadState.Loaded)
        {
            if (cancel.IsCancellationRequested) yield break;
            yield return null;
        }

        if (cancel.IsCancellationRequested) yield break;
        observer.OnNext(audioClip);
        observer.OnCompleted();
    }
}
