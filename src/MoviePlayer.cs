/*
 * Holds two movie routines. PlayMovie fetches an mp4 from streaming assets with WWW, writes its
 * bytes to the temporary cache, and then waits two end-of-frame steps before emitting.
 * PlayMovie_Android passes the asset name to the MediaPlayer and waits for playback to begin. It
 * then ends either on a press of mouse button 0, which stops the player, or when playback finishes
 * on its own, and it turns the tips view on in both cases.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UniRx;

using Codex;

public class MoviePlayer : SingletonBase<MoviePlayer>
{
    public MoviePlayer() { }

    public IObservable<Unit> PlayMovie(string assetName, FullScreenMovieControlMode cMode = FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode sMode = FullScreenMovieScalingMode.AspectFit)
    {
        return this.LoadMovie(assetName)
        .SelectMany((WWW www) =>
        {
            return this.PlayMovieCore(www, assetName, cMode, sMode);
        });
        
    }

    IEnumerator PlayMovieCore(WWW www, string assetName, FullScreenMovieControlMode cMode, FullScreenMovieScalingMode sMode)
    {
        // A null request is logged and the sequence ends without writing any file.
        if (www == null)
        {
            CodexUtil.ELog(string.Format("www is Null :[{0}]", assetName));
            yield break;
        }
        var cachePath = Application.temporaryCachePath + "/" + assetName + ".mp4";
        System.IO.File.WriteAllBytes(cachePath, www.bytes);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }

    IObservable<WWW> LoadMovie(string assetName)
    {
        string streamingPath = Application.streamingAssetsPath + "/" + assetName + ".mp4";
        return ObservableWWW.GetWWW(streamingPath);
    }

    public IObservable<Unit> PlayMovie_Android(string assetName)
    {
        // With publishEveryYield false, the observable emits a single Unit only when the coroutine
        // finishes.
        return Observable.FromCoroutine(() => AndroidMovieCore(assetName), false);
    }

    void StopMovie_Android()
    {
        if (daltalor.MediaPlayer.IsPlaying())
        {
            daltalor.MediaPlayer.Stop();
        }
    }

    IEnumerator AndroidMovieCore(string assetName)
    {

        daltalor.MediaPlayer.Play(assetName);
        // Waits for playback to actually start; without this, the loop below could see IsPlaying
        // false and exit at once.
        while (daltalor.MediaPlayer.IsPlaying() == false)
        {
            yield return null;
        }

        bool isTouch = false;

        while (daltalor.MediaPlayer.IsPlaying())
        {
            if (Input.GetMouseButtonDown(0))
            {
                StopMovie_Android();
                isTouch = true;
                ScreenManager.Instance.SetTipsView(true);
                // The coroutine leaves here, so the check after the loop only runs when playback
                // ended on its own.
                yield break;

            }
            yield return null;
        }
        
        if (isTouch == false)
        {
            ScreenManager.Instance.SetTipsView(true);
        }
    }
}
