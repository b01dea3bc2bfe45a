/*
 * Central loader for audio assets. InitForAndroid forwards a file limit to AndroidSEPlugin, and
 * LoadFormLocal reads a wav from streaming assets through WWW and emits the finished request once.
 * The BGM, SE, voice and ADV-voice loaders build a Sound/... path and load an AudioClip from
 * Resources or an asset bundle. They wait until its audio data is loaded, and they log and swallow
 * any error, so on failure subscribers see completion with no value.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Codex;

public class SoundLoader : SingletonBase<SoundLoader>
{
    public void InitForAndroid(int maxFileCount)
    {
        AndroidSEPlugin.Init(maxFileCount);
    }

    public IObservable<WWW> LoadFormLocal(string assetName)
    {
        string streamingPath = Application.streamingAssetsPath + "/" + assetName + ".wav";
        return Observable.FromCoroutine<WWW>(observer => GetFile(observer, streamingPath));
    }

    IEnumerator GetFile(IObserver<WWW> observer, string path)
    {
        var www = new WWW(path);
        // Yielding the WWW waits until the request finishes, and the request is emitted whether or
        // not it succeeded.
        yield return www;
        observer.OnNext(www);
        observer.OnCompleted();
    }

    /// <summary>
    /// Resources paths carry no extension, while bundle paths get ".wav" appended, e.g.
    /// Load("Sound/SE/", "x", false) asks for "Sound/SE/x.wav".
    /// </summary>
    IObservable<AudioClip> Load(string path, string assetName, bool isResource)
    {
        if (isResource)
        {
            return AssetLoader.fromRes<AudioClip>(path + assetName);
        }
        else
        {
            return AssetLoader.fromAB<AudioClip>(path + assetName + ".wav");
        }
    }

    /// <summary>
    /// Load the BGM;
    /// </summary>
    /// <param name="assetName">The Asset File Name</param>
    /// <param name="isResource">is Resource Folder</param>
    /// <returns></returns>
    public IObservable<AudioClip> LoadBGM(string assetName, bool isResource = false)
    {
        return Load("Sound/BGM/", assetName, isResource)
            .SelectMany(clip => clip.WaitLoadCompleteAsync())
            .CatchIgnore((System.Exception ex) => 
            {
                CodexUtil.ELog(string.Format("[assetName]:{0},{1}" ,assetName , ex.Message));
            });
    }

    /// <summary>
    /// Load the SE;
    /// </summary>
    /// <param name="assetName">The Asset File Name</param>
    /// <param name="isResource">is Resource Folder</param>
    /// <returns></returns>
    public IObservable<AudioClip> LoadSE(string assetName, bool isResource = false)
    {
        return Load("Sound/SE/", assetName, isResource)
            .SelectMany(clip => clip.WaitLoadCompleteAsync())
            .CatchIgnore((System.Exception ex) =>
            {          
                CodexUtil.ELog(string.Format("[assetName]:{0},{1}", assetName, ex.Message));
            });
    }

    /// <summary>
    /// Load the Voice;
    /// </summary>
    /// <param name="assetName">The Asset File Name</param>
    /// <param name="isResource">is Resource Folder</param>
    /// <returns></returns>
    public IObservable<AudioClip> LoadVoice(int dataId, string assetName, bool isResource = false)
    {
        // Voices are grouped per data id, e.g. dataId 12 gives "Sound/VOICE/12/".
        var path = "Sound/VOICE/" + dataId.ToString() + "/";
        return Load(path, assetName, isResource)
            .SelectMany(clip => clip.WaitLoadCompleteAsync())
            .CatchIgnore((System.Exception ex) =>
            {
                CodexUtil.ELog(string.Format("[assetName]:{0},{1}", assetName, ex.Message));
            });
    }

    /// <summary>
    /// Load the ADV_Voice;
    /// </summary>
    /// <param name="assetName">The Asset File Name</param>
    /// <param name="isResource">is Resource Folder</param>
    /// <returns></returns>
    public IObservable<AudioClip> LoadADVVoice(string assetName, bool isResource = false)
    {
        var path = "Sound/VOICE/ADV/";
        return Load(path, assetName, isResource)
            .SelectMany(clip => clip.WaitLoadCompleteAsync())
            .CatchIgnore((System.Exception ex) =>
            {
                CodexUtil.ELog(string.Format("[assetName]:{0},{1}", assetName, ex.Message));
            });
    }
}
