/*
 * Keeps a table of loaded sound effects keyed by SE id and plays them either through pooled Unity
 * AudioSources or through AndroidSEPlugin sound ids. LoadAsync resolves the static Se record,
 * fetching the Se table synchronously on first use, and adds a SeData entry. It then fills that
 * entry with an AudioClip from an asset bundle, or with a plugin id after copying the streamed wav
 * into the temporary cache. Play picks the path by whether the entry has a Clip. UnLoad,
 * ClearSeTable and OnDestroy release plugin ids and drop entries, and Awake initialises the plugin
 * with the maxFiles limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using System.Linq;
using System;



namespace Codex
{

    public class SePlayer : SingletonBase<SePlayer>
    {
        /// <summary>
        /// One entry per loaded SE; IsAndroidSoudPoolSe records which of SetAudioClip or SetSoundID
        /// ran last.
        /// </summary>
        [System.Serializable]
        public class SeData
        {
            public int SoundId;
            public AudioClip Clip;
            public string AssetName = string.Empty;
            public int SeId;
            public bool IsAndroidSoudPoolSe = false;

            public SeData(int seId, string assetName)
            {
                SeId = seId;
                AssetName = assetName;
            }
            public void SetAudioClip(AudioClip clip)
            {
                Clip = clip;
                IsAndroidSoudPoolSe = false;
            }
            public void SetSoundID(int soundId)
            {
                SoundId = soundId;
                IsAndroidSoudPoolSe = true;
            }

            public override string ToString()
            {
                return string.Format("[SeData SeId = {0}, AssetName = {1}, SoundId = {2}, IsAndroidSoundPoolSe = {3}, Clip= {4}]"
                , SeId, AssetName, SoundId, IsAndroidSoudPoolSe, Clip);
            }

        }

        /// <summary>
        /// Passed to SoundLoader.InitForAndroid in Awake as the plugin's file limit.
        /// </summary>
        private const int maxFiles = 255;

        /// <summary>
        /// Scales the user's SE option volume, e.g. an option value of 1.0 gives 0.8.
        /// </summary>
        public const float SE_VOLUME_CORRECTION_VALUE = 0.8f;

        [SerializeField]
        private List<AudioSource> audioSourceList = new List<AudioSource>();

        /// <summary>
        /// Holds the wav path only between the cache write and the plugin load in Load, then goes
        /// back to empty.
        /// </summary>
        private string cachePath = string.Empty;

        [SerializeField, ReadOnly]
        private List<SeData> seTable = new List<SeData>();

        private void Awake()
        {
            SoundLoader.Instance.InitForAndroid(maxFiles);
        }

        /// <summary>
        /// An id already in the table gives an observable that emits one Unit at once; otherwise
        /// Load runs, which may complete without a value (id 0) or error (id not in static data).
        /// </summary>
        public IObservable<Unit> LoadAsync(int seId, bool isAssetBundle = false)
        {
            var seData = SePlayer.Instance.Find(seId);
            if (seData == null)
            {
                return Observable.FromCoroutine<Unit>(observer => Load(observer, seId, isAssetBundle));
            }
            else
            {
                return Observable.Return(Unit.Default);
            }
        }

        private IEnumerator Load(IObserver<Unit> observer, int seId, bool isAssetBundle)
        {
            // Fetches the Se static table synchronously, once, if it has not been loaded yet.
            if (DATAPOOL.ROOT.Se == null)
            {
                DATAPOOL.ROOT.Se = jsonrpc_client.requestJsonSync<Datapool.Staticdata.Se>("Se");
            }

            var seData = Find(seId);
            // Checked again inside the coroutine because the entry may have been added since
            // LoadAsync looked; id 0 means no sound and adds no entry.
            if (seData != null || seId == 0)
            {
                observer.OnCompleted();
                yield break;
            }

            var se = DatapoolFinderEx.findById<Datapool.Staticdata.Se, int>(DATAPOOL.ROOT.Se, seId);
            if (se == null)
            {
                observer.OnError(new Exception("Se Not Found " + seId));
                yield break;
            }

            var assetName = se.name;
            // The entry is added before its clip or id is set, so a second LoadAsync for the same
            // id returns immediately instead of loading twice.
            seTable.Add(new SeData(seId, assetName));

            if (isAssetBundle)
            {
                // LoadSE logs and swallows its own errors, so on failure this callback never runs
                // and the entry keeps a null Clip.
                yield return SoundLoader.Instance.LoadSE(assetName).StartAsCoroutine(clip =>
                {
                    seTable.First(s => s.SeId == seId).SetAudioClip(clip);
                });
            }
            else
            {
                WWW www = null;

                // Local path: the wav is read from streaming assets and written to a cache file,
                // because AndroidSEPlugin.Load takes a file path.
                yield return SoundLoader.Instance.LoadFormLocal(assetName).StartAsCoroutine(result =>
                {
                    www = result;
                });

                cachePath = Application.temporaryCachePath + "/" + assetName + ".wav";
                System.IO.File.WriteAllBytes(cachePath, www.bytes);
                int id = AndroidSEPlugin.Load(cachePath);
                cachePath = string.Empty;

                var sedata = seTable.FirstOrDefault(s => s.SeId == seId);
                sedata.SetSoundID(id);
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public AudioSource Play(int seId)
        {
            AudioSource audioSource = null;

            var seData = Find(seId);
            if (seData == null)
            {
                return null;
            }

            if (seData.Clip == null && seData.SeId == 0)
            {
                return null;
            }

            if (seData.Clip != null)
            {
                // Volume example: an SE option of 0.5 gives 0.5 × 0.8 = 0.4.
                audioSource = GetUnUsedAudioSource(seData.Clip);
                audioSource.clip = seData.Clip;
                audioSource.volume = ApplicationManager.optionDatas.SE * SE_VOLUME_CORRECTION_VALUE;
                audioSource.Play();
            }
            else
            {
                // Plugin-backed entries return a null AudioSource to the caller.
                AndroidSEPlugin.Play(seData.SoundId, ApplicationManager.optionDatas.SE * SE_VOLUME_CORRECTION_VALUE);
            }

            return audioSource;
        }

        /// <summary>
        /// Touches only the Unity AudioSources; sounds started through AndroidSEPlugin are not
        /// stopped here.
        /// </summary>
        public void Stop()
        {
            audioSourceList.ForEach(x =>
            {
                if (x.isPlaying)
                {
                    x.Stop();
                }
                x.clip = null;
            });
        }

        public void ClearSeTable()
        {
            // Iterates over a copy because UnLoad removes entries from seTable.
            var seDataArray = seTable.ToArray();
            foreach (var seData in seDataArray)
            {
                UnLoad(seData.SeId);
            }
            seTable.Clear();
        }

        /// <summary>
        /// Ids missing from the static Se table are ignored without error.
        /// </summary>
        public void PlayOnDemand(int seId)
        {
            var se = DatapoolFinderEx.findById<Datapool.Staticdata.Se, int>(DATAPOOL.ROOT.Se, seId);
            if (se != null)
            {
                StartCoroutine(PlayOnDemmandInternal(se));
            }
        }

        private IEnumerator PlayOnDemmandInternal(Datapool.Staticdata.Se se)
        {
            // Se type 0 selects the asset-bundle path; any other type uses the local file and
            // plugin path.
            yield return LoadAsync(se.ID, se.type == 0).StartAsCoroutine();
            var audioSource = Play(se.ID);

            var seData = Find(se.ID);
            // Only clip-backed sounds are unloaded after playing; they wait for the clip length
            // plus 0.1 s, e.g. 1.5 s becomes 1.6 s.
            if (seData != null && seData.Clip != null && audioSource != null)
            {
                yield return new WaitForSeconds(seData.Clip.length + 0.1f);
                // If the source has since been reused for another clip, the entry is kept.
                if (seData.Clip == audioSource.clip)
                {
                    UnLoad(se.ID);
                }
            }
        }

        public void UnLoad(int seId)
        {
            CodexUtil.DLog(string.Format("Unload_SeId: {0}", seId));
            var seData = Find(seId);
            if (seData == null)
            {
                return;
            }
            // The entry's SoundId is passed to the plugin whichever path the entry used.
            AndroidSEPlugin.UnLoad(seData.SoundId);
            seTable.Remove(seData);
        }

        override protected void OnDestroy()
        {
            // Copies the table first because UnLoad removes entries from seTable.
            var seDataArray = seTable.ToArray();
            foreach (var seData in seDataArray)
            {
                UnLoad(seData.SeId);
            }
            seTable.Clear();
            seTable = null;

            base.OnDestroy();
        }

        public SeData Find(int seId)
        {
            // Returns the first entry with this id, or null if there is none.
            return seTable.FirstOrDefault(table => table.SeId == seId);
        }

        private AudioSource GetUnUsedAudioSource(AudioClip clip)
        {
            // Prefers the first source that is idle or already holds this clip, so the same SE
            // restarts on its own source. If every source is busy with other clips, the first one
            // is taken and its sound is cut off. The list must not be empty.
            AudioSource audioSource = audioSourceList.FirstOrDefault(x => !x.isPlaying || x.clip.Equals(clip));
            if (audioSource == null)
            {
                audioSource = audioSourceList.First();
            }

            return audioSource;
        }
    }
}
