/*
 * Downloads Unity asset bundles through the versioned cache and hands their assets to callers
 * through callbacks and UniRx subjects. LoadAllAssetBundleInfo must run first. It downloads the
 * manifest bundle and fills assetBundleVersionDic with a name and hash for each bundle, which
 * every later download uses. StartLoading then waits for Caching.ready and walks that list in
 * PARALLEL_DOWNLOAD_NUM lanes. Each lane pulls the next bundle only when its previous one
 * finishes. Asset requests map a lower-case file name to a bundle and queue callbacks in
 * per-bundle dictionaries, so one download serves many callers. Bundles are kept alive by pairing
 * RegisterLoadedAB with UnRegisterLoadedAB, and ClearCachedManagementValues resets all shared
 * state and disposes every subject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;

using UniRx;

using Ionic.Zip;

using Newtonsoft.Json;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Codex
{
    /// <summary>
    /// Coroutines for every download run on this component, and GetDownLoader finds it through a
    /// GameObject named "AssetBundleDownloader".
    /// </summary>
    public class AssetBundleDownloader : MonoBehaviour
    {
        /// <summary>
        /// Only takes effect in debug builds, because DebugLogEnable ANDs it with
        /// Debug.isDebugBuild.
        /// </summary>
        [SerializeField]
        private bool debugLogEnable = true;
		/// <summary>
		/// When false, loading emits three dummy bundle names instead of downloading,
		/// ExistsAssetBundle reports true for any name, and GetAssetObject returns null without
		/// calling back.
		/// </summary>
		public readonly bool IsDownloadFromAssetBundle = true;
        private readonly string[] LocalAssetPathList = {AssemblyCSharp.ABPathDef.InitialBatchDLPath};

        /// <summary>
        /// Serves as both the URL path segment for every bundle and the name of the manifest bundle
        /// fetched from that segment.
        /// </summary>
        public static readonly string AssetBundlePATH = "android";

        /// <summary>
        /// Stays null until a manifest download succeeds, and SearchDependedAllAssetBundles finds
        /// no dependencies while it is null.
        /// </summary>
        private AssetBundleManifest abManifest = null;

        /// <summary>
        /// Keys are file names with directories stripped, and each maps to its bundle name. A later
        /// bundle holding the same file name overwrites the earlier mapping.
        /// </summary>
        private Dictionary<string, string> fileNameToAssetBundleMappingDic = new Dictionary<string, string>();
        /// <summary>
        /// Source of the hash for every download. AddAssetBundleVersionToDic keeps the first entry
        /// for a name and ignores later duplicates.
        /// </summary>
        private Dictionary<string, AssemblyCSharp.ABVersionInfo> assetBundleVersionDic = new Dictionary<string, AssemblyCSharp.ABVersionInfo>();
        /// <summary>
        /// Bundles whose asset names are already recorded, which stops LoadAssetBundle from
        /// rewriting the saved asset-name list for the same bundle.
        /// </summary>
        private List<string> assetBundleNameList = new List<string>();

        /// <summary>
        /// Share of the progress bar given to the download phase. It is 0.8 when progress is
        /// observed and assets will be loaded, so asset loading fills 0.8 to 1.0, and 1.0
        /// otherwise.
        /// </summary>
        private float downloadProgressRatio = 1.0f;

        /// <summary>
        /// Countdown of bundles left in the current batch. It is set from the list size and
        /// decremented once per finished bundle, and OnLoadAllAssetBundle fires when it reaches
        /// zero.
        /// </summary>
        private int totalLoadAssetBundleNum = 0;

        private long spaceOccupiedBeforeDL;
        /// <summary>
        /// Extra attempts after the first failed download, so a bundle is tried up to four times in
        /// total.
        /// </summary>
        private static readonly int DL_RETRY_COUNT = 3;
        /// <summary>
        /// Static, so the lane count is shared by every instance. A new value only sizes
        /// loadingAssetName when the next batch starts.
        /// </summary>
        private static int parallel_download_num = 5;

        /// <summary>
        /// Per-lane status, indexed by lane: the bundle name with a "loading", "loaded" or "error"
        /// suffix, or empty when the lane found nothing left.
        /// </summary>
        private string[] loadingAssetName;

        private LoadedAssetBundleManager loadedABManager = new LoadedAssetBundleManager();

        /// <summary>
        /// Single-asset requests queued per bundle. A key being present means a LoadAssetBundle for
        /// that bundle has been started and its requests are not yet answered.
        /// </summary>
        private Dictionary<string, List<LoadAssetRequest>> loadAssetRequestDir = new Dictionary<string, List<LoadAssetRequest>>();
        /// <summary>
        /// Whole-bundle requests queued per bundle. A key being present means
        /// LoadAllAssetsFromAssetBundle is downloading that bundle, and LoadAssetBundle waits while
        /// it is present.
        /// </summary>
        private Dictionary<string, List<LoadAssetArrayRequest>> loadAssetArrayRequestDir = new Dictionary<string, List<LoadAssetArrayRequest>>();

        /// <summary>
        /// These subjects are created lazily by the matching *Observable methods and stay null
        /// until someone asks for them, which is why every OnNext below is null-guarded.
        /// </summary>
        private Subject<string> OnLoadAssetBundle;
        private Subject<Unit> OnLoadAllAssetBundle;
        private Subject<int> OnStartLoadAssetBundles;
        private Subject<string> OnStartDownLoadAssetBundle;
        private Subject<DownloadProgressInfo> OnProgressDownloadAssetBundle;
        private Subject<Unit> OnDownloadErrorAssetBundle;
        /// <summary>
        /// Progress runs from 0.0 to 1.0 for the named bundle.
        /// </summary>
        public struct DownloadProgressInfo
        {
            public float Progress;
            public string BundleName;
        }

        /// <summary>
        /// A single instance reused for every progress event. Being a struct, it is copied into
        /// each OnNext.
        /// </summary>
        private DownloadProgressInfo progressInfoForLoadAsset = new DownloadProgressInfo();

        private bool finishLoadAllAssetBundleInfo = false;


        /// <summary>
        /// Tracks one dependency bundle shared by several LoadAsset calls: how many callers want
        /// it, and whether its download has finished. Since it is a struct, changes must be written
        /// back into the dictionary.
        /// </summary>
        private struct LoadDependedABRequest
        {
            public int RequestCount;
            public bool isLoaded;
        }

        /// <summary>
        /// Keyed by dependency bundle name. Entries exist from the first request until
        /// UnloadAllDependedAB or ClearCachedManagementValues clears them.
        /// </summary>
        private Dictionary<string, LoadDependedABRequest> loadDependedABRequestCounter = new Dictionary<string, LoadDependedABRequest>();

        public static int PARALLEL_DOWNLOAD_NUM
        {
            get
            {
                return parallel_download_num;
            }
            set
            {
                CodexUtil.DLogOnDebugClient("ParallelDownloadNum is Changed. => " + value);
                parallel_download_num = value;
            }
        }

        /// <summary>
        /// Returns at once. The actual loading runs as coroutines once the cache is ready.
        /// </summary>
        public void StartLoading(AssemblyCSharp.LoadAssetType type)
        {
            StartCoroutine(WaitingCacheReady(type));
        }

        /// <summary>
        /// Polls Caching.ready each frame before choosing the load path. Any type other than
        /// ModelViewer falls through to the full load.
        /// </summary>
        private IEnumerator WaitingCacheReady(AssemblyCSharp.LoadAssetType type)
        {
            DebugLog("WaitingCacheReady");
            while (!Caching.ready)
            {
                yield return null;
            }

            DebugLog("Start LoadAssetBundle " + type);

            switch (type)
            {
                case AssemblyCSharp.LoadAssetType.All:
                default:
                    StartCoroutine(LoadAllAssetBundle());
                    break;
                case AssemblyCSharp.LoadAssetType.ModelViewer:
                    StartCoroutine(LoadModelViewerAssetBundle());
                    break;
            }
        }

        /// <summary>
        /// Derives a bundle name by convention and accepts it only if the manifest lists it. For
        /// example, "Chars/Hero.Prefab" becomes "hero.prefab", then "hero.prefab.unity3d". It
        /// returns empty for a null or empty name or an unlisted bundle, and records the mapping
        /// only if none exists.
        /// </summary>
        public string PrepareLoadAssetBundle(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                CodexUtil.ELog("AssetNameIsEmpty");
                return string.Empty;
            }

            assetName = assetName.ToLower();
            assetName = Path.GetFileName(assetName);
            string bundleName = assetName + ".unity3d";
            
            if (!assetBundleVersionDic.ContainsKey (bundleName)) {
				CodexUtil.ELog ("PrepareLoadAssetBundle Error:" + bundleName);
                return string.Empty;
            }

            if (!fileNameToAssetBundleMappingDic.ContainsKey (assetName)) {
                fileNameToAssetBundleMappingDic [assetName] = bundleName;
            }

            return bundleName;
        }

        /**
        ダミー作成用
        */
        private void DummyLoad()
	    {
	        // Stands in for a real batch: it emits the start count, one load event per fake name
	        // and the completion event, all within the same call.
	        var dummy = new[] { 
				"__DUMMY ASSET__997",
				"__DUMMY ASSET__998",
				"__DUMMY ASSET__999" };

	        if (OnStartLoadAssetBundles != null)
	        {
	            OnStartLoadAssetBundles.OnNext(dummy.Length);
	        }

	        if (OnLoadAssetBundle != null)
	        {
	            foreach (var str in dummy)
	            {
	                OnLoadAssetBundle.OnNext(str);
	                DebugLog(str + " downloaded.");
	            }
	        }

	        if (OnLoadAllAssetBundle != null)
	        {
	            OnLoadAllAssetBundle.OnNext(Unit.Default);
	        }
	    }

        /// <summary>
        /// ダウンロード必要があるか
        /// 足りないアセットがないかチェックする。
        /// </summary>
        public bool NeedDownloadAssetBundle()
	    {
	        // Returns true at the first bundle that is not cached at its hash or has no saved
	        // asset-name list, and false when all pass or the dictionary is empty. As a side
	        // effect, asset names of bundles checked before that point are added to the file-name
	        // mapping.
	        List<AssemblyCSharp.ABVersionInfo> abVerList = assetBundleVersionDic.Select(x => x.Value).ToList();

	        var ite = abVerList.GetEnumerator();
	        while (ite.MoveNext())
	        {
	            var abver = ite.Current;
	            if (!Caching.IsVersionCached(abver.Name, abver.Hash))
	            {
	                return true;
	            }

	            var loadedData = LoadedAssetReferenceManager.Load(abver.Name, abver.Hash);
	            if (loadedData != null)
	            {
	                AddAssetBundleName(loadedData.AssetNameArray, abver.Name);
	            }
                else
	            {
	                return true;
	            }
	        }

	        return false;
	    }


		/// <summary>
		/// Fills assetBundleVersionDic from the server manifest and sets
		/// FinishLoadAllAssetBundleInfo only on success. A network error or a missing manifest
		/// leaves the flag false and the version dictionary untouched.
		/// </summary>
		public IEnumerator LoadAllAssetBundleInfo(){
			FinishLoadAllAssetBundleInfo = false;

			if (!IsDownloadFromAssetBundle)
			{
				FinishLoadAllAssetBundleInfo = true;
				yield break;
			}

			while (!Caching.ready){
				yield return null;
			}

			abManifest = null;

			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();
			sw.Start ();
			CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetBundleInfo Start", sw, Color.white);

			// Uses plain WWW rather than the versioned cache, so the manifest is fetched again on
			// every call.
			using (var wwwnew = new WWW(GetAssetBundleUrl(AssetBundlePATH)))
			{
				yield return wwwnew;

				if (!string.IsNullOrEmpty(wwwnew.error))
				{
					CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetBundleInfo URL:" + GetAssetBundleUrl(AssetBundlePATH),  sw, Color.red);
					CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetBundleInfo WWW ERROR:" + wwwnew.error,  sw, Color.red);
					yield break;
				}

				var manifestbundle = wwwnew.assetBundle;
				if (manifestbundle != null){
					abManifest = manifestbundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
					// Unload(false) releases the bundle but keeps the manifest object already
					// loaded from it.
					manifestbundle.Unload(false);
				}
			}

			if (abManifest == null) {
				CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetBundleInfo abManifest == null", sw, Color.white);
				yield break;
			}

			string[] bundlenames = abManifest.GetAllAssetBundles();
			if (bundlenames != null && bundlenames.Length > 0) {
				List<AssemblyCSharp.ABVersionInfo> abversioninfo = new List<AssemblyCSharp.ABVersionInfo>();
				for (int i = 0; i < bundlenames.Length; i++) {
				    // Extra hash logging for this one bundle name only, and it does not change
				    // what is stored.
				    if (bundlenames[i].Contains("mapscreen.prefab.unity3d"))
				    {
				        CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("BUNDLE NAME:" + bundlenames[i] + " HASH:" + abManifest.GetAssetBundleHash(bundlenames[i]).ToString(), sw, Color.white);
				    }
					AssemblyCSharp.ABVersionInfo temp = new AssemblyCSharp.ABVersionInfo ();
					temp.Name = bundlenames [i];
					temp.Hash = abManifest.GetAssetBundleHash (bundlenames [i]);
					// The byte size is not known from the manifest, so it is left at zero.
					temp.Bytes = 0;
					abversioninfo.Add (temp);
				}

				// Names already present keep their earlier hash, so a refreshed manifest only adds
				// new bundles unless ClearCachedManagementValues ran first.
				AddAssetBundleVersionToDic (abversioninfo);
			}


			FinishLoadAllAssetBundleInfo = true;

			CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetBundleInfo End", sw, Color.white);
		}

        /// <summary>
        /// すべてのAssetBundleをロードする。
        /// </summary>
        private IEnumerator LoadAllAssetBundle()
	    {
	        if (!IsDownloadFromAssetBundle)
	        {
	            DummyLoad();
	            yield break;
	        }

	        forceStopLoading = false;
	        loadingAssetName = new string[AssetBundleDownloader.PARALLEL_DOWNLOAD_NUM];

	        // A fresh list copied from the dictionary, which the lanes consume and empty as they
	        // go.
	        List<AssemblyCSharp.ABVersionInfo> abVerList = assetBundleVersionDic.Select(x => x.Value).ToList();

	        if (OnStartLoadAssetBundles != null)
	        {
	            OnStartLoadAssetBundles.OnNext(abVerList.Count);
	        }

	        totalLoadAssetBundleNum = abVerList.Count;

	        // Only the first download error is handled. It stops lanes from scheduling more work,
	        // shows the dialog, and drops all cached state so the flow restarts from the startup
	        // confirmation.
	        OnDownloadErrorAssetBundleObservable()
	            .Take(1)
	            .StartAsCoroutine(_ =>
	            {
	                forceStopLoading = true;
	                ShowDownloadErrorDialog();

	                // NOTE: DLエラー時にはキャッシュを破棄して起動時の確認ダイアログから開始するようにしている
	                // そうしないとロード中のアセットバンドルが破棄される可能性があり、ORWの中でCacheCleanしてDLを進めると落ちる可能性があるため
	                ClearCachedManagementValues();
	            });

            loadingAssetName = new string[AssetBundleDownloader.PARALLEL_DOWNLOAD_NUM];
	        // Starts one lane per index. With 3 bundles and 5 lanes, lanes 0 to 2 each take one
	        // and lanes 3 and 4 find the list empty. A lane hitting cached, recorded bundles
	        // recurses synchronously, so it may drain several before the next lane starts.
	        for (int i = 0; i < AssetBundleDownloader.PARALLEL_DOWNLOAD_NUM; i++)
	        {
	            LoadNextAssetBundle(abVerList, i);
	        }
	    }

		/// <summary>
		/// Precondition: the error subject must exist, since it is completed and then nulled.
		/// Downloads still in flight then skip error events until
		/// OnDownloadErrorAssetBundleObservable creates a new subject.
		/// </summary>
		public void ShowDownloadErrorDialog()
		{
			this.OnDownloadErrorAssetBundle.OnCompleted();
			this.OnDownloadErrorAssetBundle = null;
			
			GameObject errorDialogPrefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
			// Shows the connection error dialog and then chains into the dialog's own observable,
			// run as a coroutine.
			SingletonBase<ScreenManager>.Instance.ShowDialog(errorDialogPrefab, new ConnectionErrorDialogParams("rc_ab_dl_error"))
			.SelectMany(error =>
			{
				return error.GetComponent<ConnectionErrorDialog>().SetDialogObservable();
			}).StartAsCoroutine();
		}

	    /// <summary>
	    /// Only read in the not-cached path, to stop scheduling the next bundle after an error.
	    /// </summary>
	    private bool forceStopLoading;

        /// <summary>
        /// Takes the front bundle off the shared list for lane i. There are three paths: a cached
        /// bundle with a saved asset-name list is reported at once and the lane recurses in the
        /// same frame; a cached bundle without a list is loaded in a coroutine while the next
        /// starts next frame; an uncached bundle is downloaded, and the next starts from its
        /// completion callback.
        /// </summary>
        private void LoadNextAssetBundle(List<AssemblyCSharp.ABVersionInfo> abVerList, int i = 0)
	    {
	        loadingAssetName[i] = string.Empty;
	        if (abVerList.NullOrEmpty())
	        {
	            CodexUtil.DLog("LoadNextAssetBundle Skip");
	            return;
	        }

	        var abVer = abVerList[0];
	        string bundleName = abVer.Name;
	        loadingAssetName[i] = bundleName + "loading";

	        Hash128 hash = abVer.Hash;

	        // Removed before any work starts so another lane cannot take the same bundle.
	        abVerList.Remove(abVer);

	        // Called once per finished bundle, including failures, which pass null. For a 3-bundle
	        // batch the third call brings the count to 0, so the completion event is sent and then
	        // the subject is completed.
	        Action<string> onLoadCount = (abName) =>
	        {
	            if (abName == null)
	            {
	                loadingAssetName[i] = bundleName + "error";
	            }
	            else
	            {
	                loadingAssetName[i] = abName + "loaded";
	            }

	            totalLoadAssetBundleNum--;
	            if (totalLoadAssetBundleNum <= 0 && OnLoadAllAssetBundle != null)
	            {
	                OnLoadAllAssetBundle.OnNext(Unit.Default);
	                OnLoadAllAssetBundle.OnCompleted();
	            }
	        };

	        bool isCached = UnityEngine.Caching.IsVersionCached(bundleName, hash);
	        if (isCached)
	        {
	            var loadedAsset = LoadedAssetReferenceManager.Load(bundleName, hash);
	            if (loadedAsset != null)
	            {
	                AddAssetBundleName(loadedAsset.AssetNameArray, bundleName);

	                if (OnLoadAssetBundle != null)
	                {
	                    OnLoadAssetBundle.OnNext(bundleName);
	                }
	                else
	                {
	                    CodexUtil.ELog("OnLoadAssetBundle is Null");
	                }

	                onLoadCount(bundleName);

	                LoadNextAssetBundle(abVerList, i);
	            }
	            else
	            {
	                // The bundle is loaded without loading assets, which records its asset names
	                // and then unregisters it. onLoadCount decrements the batch count when that
	                // finishes.
	                StartCoroutine(LoadAssetBundle(bundleName, hash, LoadAssetMode.WithoutLoadAsset, true, onLoadCount));

	                // WORKAROUND
	                // Caching.IsVersionCachedがfailure後にもfalseを返すタイミングがある。
	                // failure後は重いLoadAssetBundle呼び出しが走るので並列制御(LoadNextAssetBundle)は進めないといけない
	                // だけどキャッシュ存在確認中の人は、errorにならないときしか抜けないので成功時のcoroutineスタックが破棄されるとおかしくなるので毎回呼び出しにしている
	                if (abVerList.Count > 0)
	                {
	                    // The lane continues one frame later, without waiting for the coroutine
	                    // above to finish.
	                    Observable.NextFrame().StartAsCoroutine(_ =>
	                    {
	                        LoadNextAssetBundle(abVerList, i);
	                    });
	                }

	                // On this path the load event is emitted as soon as the load starts, not when
	                // it ends.
	                if (OnLoadAssetBundle != null)
	                {
	                    OnLoadAssetBundle.OnNext(bundleName);
	                }
	                else
	                {
	                    CodexUtil.ELog("OnLoadAssetBundle is Null");
	                }
	            }
	        }
	        else
	        {
				CodexUtil.DLog(string.Format("Caching.IsVersionCached [{0}]", bundleName).BI());

				// Bundles whose name contains ".package.unity3d" go through the whole-bundle path
				// with isRequestLoadAllObjects false. The wrapper discards the object array and
				// always reports bundleName.
				var packFile = bundleName.Contains(".package.unity3d");
				// On success it emits the load event and counts the bundle. A null name, which
				// LoadAssetBundle passes on failure, is only logged, so the batch count is not
				// decremented for that bundle.
				Action<string> onLoadAssetBundle = (abName) =>
			    {
			        if (OnLoadAssetBundle != null && !string.IsNullOrEmpty(abName))
			        {
			            OnLoadAssetBundle.OnNext(abName);
			            onLoadCount(abName);
			        }
                    else
			        {
			            CodexUtil.ELog(string.Format("[OnLoadAssetBundle is Null]:{0},[string.IsNullOrEmpty ({1})] : {2}, [Parallel_index]:{3}", (OnLoadAssetBundle == null), abName, string.IsNullOrEmpty(abName), i));
			        }

			        // The next bundle is scheduled on the next frame, and only while bundles
			        // remain and no error has stopped loading.
			        if (abVerList.Count > 0 && !forceStopLoading)
			        {
			            // WORKAROUND
			            // ErrorのときはIEnumeratorが破棄されるとおかしくなるので毎回呼び出し
			            Observable.NextFrame().StartAsCoroutine(_ =>
			            {
			                LoadNextAssetBundle(abVerList, i);
			            });
			        }
			    };

				if (packFile)
				{
					StartCoroutine(LoadAllAssetsFromAssetBundle(bundleName, hash, onLoad => onLoadAssetBundle(bundleName), false));
				}
                else
				{
					StartCoroutine(LoadAssetBundle (bundleName, hash, LoadAssetMode.WithoutLoadAsset, true, onLoadAssetBundle));
				}
	        }
	    }

        /// <summary>
        /// Wraps the clear as a cold observable, so nothing is cleared until it is subscribed.
        /// </summary>
        public IObservable<Unit> ClearAllAssetBundles()
        {
            return Observable.FromCoroutine(ClearAllAssetBundlesCore);
        }

		/// <summary>
		/// すべてのAssetBundleを削除する。
		/// </summary>
		IEnumerator ClearAllAssetBundlesCore()
		{
			DebugLog ("Start ClearAllAssetBundles");

            LoadedAssetReferenceManager.DeleteAllJsonFiles();
            ClearCachedManagementValues ();
            
            bool result = UnityEngine.Caching.CleanCache();
			CodexUtil.DLogOnDebugClient("Caching.CleanCache result=" + result);
            if ( !result )
            {
                UnityEngine.Debug.LogError("Caching.CleanCache Failed.");
            }
            DebugLog ("ClearAllAssetBundles Done.");
            yield break;
		}


        /// <summary>
        /// Bundles are unloaded before the dictionaries are cleared, because UnloadAllDependedAB
        /// reads loadDependedABRequestCounter. Disposing and nulling each subject cuts off current
        /// subscribers, and the next *Observable call creates a fresh one.
        /// </summary>
        public void ClearCachedManagementValues()
        {
            FinishLoadAllAssetBundleInfo = false;
            loadedABManager.UnloadAllLoadedAssetBundle();
            UnloadAllDependedAB();

            fileNameToAssetBundleMappingDic.Clear();
            assetBundleVersionDic.Clear();
            assetBundleNameList.Clear();
            abManifest = null;

            loadAssetRequestDir.Clear();
            loadAssetArrayRequestDir.Clear();
            loadDependedABRequestCounter.Clear();

            DisposeLoadTaskStream(ref OnLoadAssetBundle);
            DisposeLoadTaskStream(ref OnLoadAllAssetBundle);
            DisposeLoadTaskStream(ref OnStartLoadAssetBundles);
            DisposeLoadTaskStream(ref OnStartDownLoadAssetBundle);
            DisposeLoadTaskStream(ref OnProgressDownloadAssetBundle);
            DisposeLoadTaskStream(ref OnDownloadErrorAssetBundle);
        }

        /// <summary>
        /// Takes the field by ref so the caller's field itself becomes null, and it skips fields
        /// that are already null.
        /// </summary>
        static void DisposeLoadTaskStream<T>(ref Subject<T> subject)
        {
            if (subject != null)
            {
                subject.Dispose();
                subject = null;
            }
        }

        /// <summary>
        /// The body is empty, so calls to it produce no output whatever DebugLogEnable says.
        /// </summary>
        void DebugLog(string log, bool isWarning = false)
        {
        }

		/// <summary>
		/// モデルビューワー用のAssetBundleをロードする。
		/// </summary>
		IEnumerator LoadModelViewerAssetBundle()
		{
			if (IsDownloadFromAssetBundle)
			{
				// モデルビューワー用のAssetBundle情報を取得する。
				{
					string downloadUrl = GetAssetBundleUrl (AssemblyCSharp.ABPathDef.ModelViewerBatchDLVersionJsonFile);
					Debug.Log ("download from "+downloadUrl);
					using (var www = new WWW (downloadUrl)) {
						yield return www;

						if (!string.IsNullOrEmpty (www.error)) {
							CodexUtil.ELog (www.error + " " + downloadUrl);
							yield break;
						}

						DebugLog (www.text);

						List<AssemblyCSharp.ABVersionInfo> abVerList = JsonConvert.DeserializeObject <List<AssemblyCSharp.ABVersionInfo>> (www.text);
						AddAssetBundleVersionToDic (abVerList);

						if (OnStartLoadAssetBundles != null) {
							OnStartLoadAssetBundles.OnNext (abVerList.Count);
						}

						totalLoadAssetBundleNum = abVerList.Count;
						loadingAssetName = new string[AssetBundleDownloader.PARALLEL_DOWNLOAD_NUM];
						LoadNextAssetBundle (abVerList);
					}
				}
				// AssetBundleManifest のAssetBundleをロードする。
				{
					string downloadUrl = GetAssetBundleUrl (AssetBundlePATH);
					Debug.Log ("download from "+downloadUrl);
					using (var www = new WWW (downloadUrl)) {
						yield return www;

						if (!string.IsNullOrEmpty (www.error)) {
							CodexUtil.ELog (www.error + " " + downloadUrl);
							yield break;
						}

						AssetBundle manifestBundle = www.assetBundle;
						if (manifestBundle != null) {
							abManifest = manifestBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
							manifestBundle.Unload (false);
						}
					}
				}
			}
			else
			{
				// The dummy path waits one frame before emitting and one frame after, so events
				// arrive after the caller has subscribed in the same frame.
				yield return null;
				string[] dummy = new string[] {
					"__DUMMY ASSET__997",
					"__DUMMY ASSET__998",
					"__DUMMY ASSET__999"
				};
				
				if (OnStartLoadAssetBundles != null)
				{
					OnStartLoadAssetBundles.OnNext(dummy.Length);
				}
				
				if (OnLoadAssetBundle != null)
				{
					foreach (string str in dummy)
					{
						OnLoadAssetBundle.OnNext(str);
						DebugLog(str + " downloaded.");
					}
				}
				
				if (OnLoadAllAssetBundle != null)
				{
					OnLoadAllAssetBundle.OnNext(Unit.Default);
				}
				
				yield return null;
			}
		}

		/// <summary>
		/// AssetBundleをロードしたイベントが発生するオブザーバ。
		/// OnNextにはロードしたアセットバンドル名が返る。
		/// </summary>
		/// <returns>AssetBundleのロードイベント通知オブザーバ</returns>
		public IObservable<string> OnLoadAssetBundleTimingObservable() {
			// Lazily creates the subject on first request and returns the same one until it is
			// disposed.
			return OnLoadAssetBundle ?? (OnLoadAssetBundle = new Subject<string>());
		}

		/// <summary>
		/// AssetBundleをすべてロードしたイベントが発生するオブザーバ。
		/// </summary>
		/// <returns>全AssetBundleのロード完了通知オブザーバ</returns>
		public IObservable<Unit> OnLoadAllAssetBundleTimingObservable() {
			return OnLoadAllAssetBundle ?? (OnLoadAllAssetBundle = new Subject<Unit>());
		}

		/// <summary>
		/// ダウンロードターゲットAssetBundle数取得イベントが発生するオブザーバ。
		/// OnNextにはロード対象のAssetBundleの数が返る。
		/// </summary>
		/// <returns>ダウンロードターゲットアセットバンドル数通知オブザーバ</returns>
		public IObservable<int> OnStartLoadAssetBundlesTimingObservable() {
			return OnStartLoadAssetBundles ?? (OnStartLoadAssetBundles = new Subject<int>());
		}

		/// <summary>
		/// アセットバンドルダウンロード開始イベントが発生するオブザーバ。
		/// OnNextにはアセットバンドル名が返る。
		/// </summary>
		/// <returns>アセットバンドルダウンロード開始イベント通知オブザーバ</returns>
		public IObservable<string> OnStartDownLoadAssetBundleTimingObservable() {
			return OnStartDownLoadAssetBundle ?? (OnStartDownLoadAssetBundle = new Subject<string>());
		}

		/// <summary>
		/// アセットバンドルダウンロード進捗状況が更新されるイベントが発生するオブザーバ。
		/// OnNextにはアセットバンドル名と0.0～1.0の値の進捗が返る。
		/// </summary>
		/// <returns>アセットバンドルダウンロード進捗状況が更新されるイベントは</returns>
		public IObservable<DownloadProgressInfo> OnProgressDownloadAssetBundleObservable() {
			return OnProgressDownloadAssetBundle ?? (OnProgressDownloadAssetBundle = new Subject<DownloadProgressInfo>());
		}

		/// <summary>
		/// アセットバンドルダウンロードエラーが発生するイベントが発生するオブザーバ。
		/// OnNextにアセットバンドルのダウンロード中にエラーが発生したときのイベントが返る。
		/// </summary>
		/// <returns>アセットバンドルのダウンロード中にエラーが発生するイベントは</returns>
		public IObservable<Unit> OnDownloadErrorAssetBundleObservable() {
			return OnDownloadErrorAssetBundle ?? (OnDownloadErrorAssetBundle = new Subject<Unit>());
		}

		/// <summary>
		/// ログ表示フラグ
		/// </summary>
		public bool DebugLogEnable {
			get {
				// False in release builds whatever the serialized flag says.
				return Debug.isDebugBuild && debugLogEnable;
			}
		}

		/// <summary>
		/// アセットバンドル情報の初期化が完了しているかどうか
		/// </summary>
		public bool FinishLoadAllAssetBundleInfo {
			get {
				return finishLoadAllAssetBundleInfo;
			}
			set {
				finishLoadAllAssetBundleInfo = value;
			}
		}

		/// <summary>
		/// ロード済みAssetBundleManager取得用プロパティ
		/// </summary>
		/// <value>ロード済みAssetBundleManager</value>
		public LoadedAssetBundleManager LoadedABManager {
			get {
				return loadedABManager;
			}
		}

        /// <summary>
        /// ロード時の非同期切りかえを無効にする、AssetInfoViewテスト用
        /// </summary>
        private bool isForceDisableAyncAssetLoad = false;
        /// <summary>
        /// When true, GetAssetObject switches every load to the synchronous AssetBundle.LoadAsset.
        /// </summary>
        public bool IsForceDisableAyncAssetLoad {
			get {
				return isForceDisableAyncAssetLoad;
			}
			set {
                CodexUtil.WLogOnDebugClient("IsForceDisableAyncAssetLoad=" + value);
				isForceDisableAyncAssetLoad = value;
			}
		}

		/// <summary>
		/// AssetBundle窓口を取得する。
		/// </summary>
		/// <returns>AssetBundle窓口</returns>
		public static AssetBundleDownloader GetDownLoader()
		{
			GameObject gameOb = GameObject.Find("AssetBundleDownloader");
			if (gameOb == null) {
				CodexUtil.ELog ("AssetBundleDownloaderNotFound");
				return null;
			}
			AssetBundleDownloader src = gameOb.GetComponent<AssetBundleDownloader>();
			return src;
		}
		
		/// <summary>
		/// Assets以下のパスで、AssetBundleのURLを取得する
		/// </summary>
		/// <returns>アセットバンドルURL</returns>
		/// <param name="bundleName">アセットバンドル名</param>
		public static string GetAssetBundleUrl(string bundleName)
		{
			Uri server;
			if (!Uri.TryCreate(DatapoolApi.GAME_SERVER_URL, UriKind.Absolute, out server)) return string.Empty;
			return server.GetLeftPart(UriPartial.Authority) + "/" + AssetBundlePATH + "/" + bundleName;
		}

		/// <summary>
		/// Downloads one bundle through the versioned cache and retries on error. On final failure
		/// it emits the error event, calls back with null, and answers and removes queued
		/// single-asset requests with null. On success it registers the bundle, records its asset
		/// names once, calls back with the name, and then follows loadAssetMode.
		/// </summary>
		IEnumerator LoadAssetBundle(string bundleName, Hash128 hash, LoadAssetMode loadAssetMode, bool isAsync, Action<string> onLoadAssetBundle) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();
			sw.Start ();

			// すでにリードしているリクエストがある場合、それを待ってから開始
			while (loadAssetArrayRequestDir.ContainsKey (bundleName)) {
				yield return null;
			}

			if (OnStartDownLoadAssetBundle != null) {
				OnStartDownLoadAssetBundle.OnNext(bundleName);
			}

			string downloadUrl = GetAssetBundleUrl(bundleName);

			spaceOccupiedBeforeDL = Caching.spaceOccupied;
			var www = WWW.LoadFromCacheOrDownload(downloadUrl, hash);

			// Example with progress observed and assets to load: download progress 0.5 is reported
			// as 0.5 × 0.8 = 0.4.
			var isObserveProgress = (OnProgressDownloadAssetBundle != null
				&& loadAssetMode != LoadAssetMode.WithoutLoadAsset)? true: false;

			downloadProgressRatio = isObserveProgress? 0.8f: 1.0f;

			while (!www.isDone && string.IsNullOrEmpty(www.error)) {
				if (OnProgressDownloadAssetBundle != null) {
					progressInfoForLoadAsset.Progress = www.progress * downloadProgressRatio;
					progressInfoForLoadAsset.BundleName = bundleName;
					OnProgressDownloadAssetBundle.OnNext (progressInfoForLoadAsset);
				}

				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error)) {
				// Each retry disposes the previous WWW first. No progress events are sent while
				// retrying.
				for(int i = 0; i < DL_RETRY_COUNT; i++) {
					www.Dispose ();
					Debug.LogWarning("download retry " + bundleName);

					www = WWW.LoadFromCacheOrDownload (downloadUrl, hash);

					while (!www.isDone && string.IsNullOrEmpty(www.error)) {
						yield return null;
					}

					if (string.IsNullOrEmpty(www.error)) {
						Debug.Log ("retry success. ".Color(Color.green) + bundleName);
						break;
					}

					Debug.LogWarning("retry download failed. " + bundleName);
				}

				if (!string.IsNullOrEmpty(www.error)) {
					CodexUtil.ELog(www.error + " " + bundleName);

					www.Dispose ();

					if (OnDownloadErrorAssetBundle != null) {
						OnDownloadErrorAssetBundle.OnNext(Unit.Default);
					}

					if(onLoadAssetBundle != null) {
						onLoadAssetBundle(null);
					}

					var requestList = loadAssetRequestDir.GetValue(bundleName);
					if(!requestList.NullOrEmpty()) {
						requestList.ForEach(req => req.Request(null)) ;
						loadAssetRequestDir.Remove(bundleName);
					}

					yield break;
				}
			}

			if (www.assetBundle != null){
				var assetBundle = www.assetBundle;
                // Registered before the callback and before LoadAsset, so the bundle counts as
                // loaded while its assets are read.
                loadedABManager.RegisterLoadedAB(bundleName, assetBundle);
				if (!assetBundleNameList.Contains(bundleName)) {
					AddAssetBundleName(assetBundle.GetAllAssetNames(), bundleName);
					LoadedAssetReferenceManager.Write(bundleName, hash, assetBundle.GetAllAssetNames());
				}

				if (onLoadAssetBundle != null) {
					onLoadAssetBundle(bundleName);
				}

				// WithoutLoadAsset releases the bundle at once. LoadAssetWithUnload releases it
				// after LoadAsset finishes, and any other mode leaves this registration in place.
				if (loadAssetMode == LoadAssetMode.WithoutLoadAsset) {
					loadedABManager.UnRegisterLoadedAB(bundleName);
				} else {
					yield return StartCoroutine(LoadAsset (www, assetBundle, bundleName, isAsync, loadAssetMode));
					if (loadAssetMode == LoadAssetMode.LoadAssetWithUnload) {
						loadedABManager.UnRegisterLoadedAB(bundleName);
					}
				}

				if (DebugLogEnable) {
					CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAssetBundle LoadAsset Done:" + bundleName, sw,  Color.white);
				}
			}
			else {
				CodexUtil.ELog("www.assetbundle isNull " + bundleName);

				if (onLoadAssetBundle != null) {
					onLoadAssetBundle(null);
				}

				var requestList = loadAssetRequestDir.GetValue(bundleName);
				if(!requestList.NullOrEmpty()) {
					requestList.ForEach(req => req.Request(null)) ;
				}
				loadAssetRequestDir.Remove(bundleName);
			}

			www.Dispose ();
			sw.Stop ();
		}
 
		// 依存アセットバンドル読み込み順調整用
		int GetAssetBundleLoadPriority(string abName){
			if (abName.Contains (".anim.fbx.")) {
				return 1;
			}
			if (abName.Contains ("_anim.fbx.")) {
				return 1;
			}
			if (abName.Contains (".shader.")) {
				return 2;
			}
			if (abName.Contains (".prefab.")) {
				return 3;
			}
			return 0;
		}

		// 読み込み中のdepended ABをすべてアンロードする
		public void UnloadAllDependedAB(){
			var keyIte = loadDependedABRequestCounter.Keys;
			foreach (var key in keyIte) {
				var loadREQ	= loadDependedABRequestCounter [key];
				for (int i = 0; i < loadREQ.RequestCount; i++) {
					loadedABManager.UnRegisterLoadedAB (key);
				}
			}

			loadDependedABRequestCounter.Clear ();
		}

		/// <summary>
		/// Answers the queued requests of one bundle. Requests are grouped by file name, all
		/// dependency bundles are made available first, each file is loaded once and handed to
		/// every requester, and the bundle's request entry is removed at the end.
		/// </summary>
		IEnumerator LoadAsset(WWW www, AssetBundle assetBundle, string bundleName, bool isLoadAsync, LoadAssetMode loadAssetMode) {
			if (!loadAssetRequestDir.ContainsKey(bundleName)) {
				CodexUtil.ELog("LoadAssetError " + bundleName);
				assetBundle.Unload(false);
				www.Dispose();
				yield break;
			}

			// For example, three requests for "hero.prefab" and one for "hero.mat" give two loads
			// and four callbacks. Requests with an empty file name are dropped.
			Dictionary<string, List<LoadAssetRequest>> fileRequestDir = new Dictionary<string, List<LoadAssetRequest>>();
			List<LoadAssetRequest> loadRequest = loadAssetRequestDir[bundleName];
			foreach(var req in loadRequest) {
				if(string.IsNullOrEmpty(req.FilePathName))
				{
					continue;
				}
				if(!fileRequestDir.ContainsKey(req.FilePathName)) {
					fileRequestDir.Add(req.FilePathName, new List<LoadAssetRequest>());
				}
				fileRequestDir[req.FilePathName].Add(req);
			}

			// 依存を取り除くために、依存AB名を探す
			var dependedABNames = new List<string> ();
	
			// 先にマネージャで登録しているアセットバンドルをロード済みとしてIDを進めておくリスト
			// これをしておかないと、依存アセットバンドルロード時にロードされてしまう。
			List<string> loadedABRegisterList = new List<string>();

			if (loadAssetMode != LoadAssetMode.WithoutLoadAsset) {
				System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();
				sw.Start ();

				SearchDependedAllAssetBundles (bundleName, dependedABNames);

				// 依存アセットバンドル読み込み順調整用
				dependedABNames = dependedABNames.Distinct ().OrderBy (x => GetAssetBundleLoadPriority (x)).ToList ();

				// Dependencies are handled one at a time, and each must be loaded before the next
				// is looked at.
				foreach (var dependedAB in dependedABNames) {
					DebugLog ("LoadAsset:" + bundleName + " depended " + dependedAB);

					// すでにRegisterされているAssetBundleならloadedABManagerからとってくる
					if (loadedABManager.Contains (dependedAB)) {
						loadedABManager.RegisterLoadedAB(dependedAB);
						loadedABRegisterList.Add (dependedAB);
					} else {
						/// すでにロード依頼しているファイルをカウンタ管理する
						if (loadDependedABRequestCounter.ContainsKey (dependedAB)) {
							var tmp = loadDependedABRequestCounter [dependedAB];
							tmp.RequestCount++;
						} else {
							// ロードリクエスト依頼する
							DebugLog ("LoadDependedAssetBundle " + dependedAB);
							// Starts a counter at 1 and begins the download of this dependency.
							loadDependedABRequestCounter.Add (dependedAB, new LoadDependedABRequest (){ isLoaded = false, RequestCount = 1 });
							StartCoroutine (LoadDependedAssetBundle (dependedAB));
						}

						// 依存アセットロード待ち
						while (loadDependedABRequestCounter.ContainsKey (dependedAB)) {
							if (loadDependedABRequestCounter [dependedAB].isLoaded) {
								break;
							}
							yield return null;
						}
					}
				}

				// The load time is logged only when it exceeds 1 ms.
				long elapsedMillSec = sw.OutputElapsedMillSecAndReset ();

				if(elapsedMillSec > 1) {
					string dependedABloadTimeLog = bundleName + " 's depended AB load done. " + elapsedMillSec + "ms\n";
					SingletonBase<DebugInfo>.Instance.OutputDependedAssetBundleLoadTimeLog(dependedABloadTimeLog);
				}
			}

			foreach(var fileName in fileRequestDir.Keys) {
				if(string.IsNullOrEmpty(fileName))
				{
					continue;
				}

				if (assetBundle == null) {
					CodexUtil.ELog ("LoadAsset error " + fileName +" bundleName:"+bundleName);
					continue;
				}

				// A missing name is only logged. AssetBundle.LoadAsset then returns null, so its
				// requesters receive null.
				if (!assetBundle.Contains(fileName))
				{
					CodexUtil.ELog(fileName + " isn't in " + bundleName);
				}

				Object obj = null;
				if (isLoadAsync) {
					var abRequest = assetBundle.LoadAssetAsync(fileName);
					while (!abRequest.isDone) {
						if (OnProgressDownloadAssetBundle != null && abRequest != null) {
							// This uses the download's progress, which is finished by now. With a
							// ratio of 0.8 this reports 0.8 + 1.0 × 0.2 = 1.0 while the asset
							// loads.
							progressInfoForLoadAsset.Progress = downloadProgressRatio + (www.progress * (1.0f - downloadProgressRatio));
							progressInfoForLoadAsset.BundleName = bundleName;
							OnProgressDownloadAssetBundle.OnNext(progressInfoForLoadAsset);
						}

						yield return null;
					}

					obj = abRequest.asset;
				}
				else {
					obj = assetBundle.LoadAsset(fileName);
				}

				var requestList = fileRequestDir[fileName];
				foreach(var req in requestList) {
					if(req != null && req.Request != null){
						req.Request(obj);
					}
				}
			}

			// Removing the entry lets the next request for this bundle start a new
			// LoadAssetBundle.
			if (loadAssetRequestDir.ContainsKey (bundleName)) {
				loadAssetRequestDir.Remove (bundleName);
			}

			/// ロード済みにしても大丈夫なアセットを通知リストからはずす
			foreach (var abName in loadedABRegisterList) {
				loadedABManager.UnRegisterLoadedAB (abName);
			}
		}

		/// <summary>
		/// Appends to the given list every direct and indirect dependency the manifest lists for
		/// the normalized bundle name, skipping names already in the list. It does nothing when no
		/// manifest is loaded.
		/// </summary>
		public void SearchDependedAllAssetBundles(string parentBundleName, List<string> dependedAllABNames)
		{
			if (abManifest == null) {
                return;
			}

			// ケースが異なる問題修正
			parentBundleName = parentBundleName.ToLower();
			parentBundleName = Path.GetFileName(parentBundleName);

			var dependlist = abManifest.GetAllDependencies(parentBundleName);

			if (dependlist.Length == 0)
			{
				return;
			}

			if (dependlist.Contains(parentBundleName))
			{
				CodexUtil.ELog("parentBundleName is in dependencies " + parentBundleName + " dependlist " + dependlist);
			}

			foreach (var dependedBundleName in dependlist)
			{
				if (dependedAllABNames.Contains(dependedBundleName))
				{
					continue;
				}
				
				dependedAllABNames.Add(dependedBundleName);
			}
		}

		/// <summary>
		/// Has three cases. A registered bundle is served at once, and only when onLoad is set,
		/// always with LoadAllAssets. Otherwise it waits for any single-asset load of the same
		/// bundle, and the first caller downloads while later callers only queue their onLoad. The
		/// downloader answers the whole queue.
		/// </summary>
		IEnumerator LoadAllAssetsFromAssetBundle(string bundleName, Hash128 hash, Action<Object[]> onLoad, bool isRequestLoadAllObjects) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();
			sw.Start ();

			if (string.IsNullOrEmpty(bundleName)) {
				CodexUtil.ELog("Invalid bundleName.");
				yield break;
			}

			// すでに読み込み済みならそこから持ってくる
			if (loadedABManager.Contains(bundleName)) {
				if (onLoad != null) {
					// マネージャで登録しているアセットバンドルをロード済みとしてIDを進めておく
					loadedABManager.RegisterLoadedAB(bundleName);

					var tmpAssetBundle = loadedABManager.GetAssetBundle(bundleName);
					if (tmpAssetBundle != null) {
						onLoad(tmpAssetBundle.LoadAllAssets());
					}

					loadedABManager.UnRegisterLoadedAB(bundleName);
				}
				yield break;
			}

			// 個別アセットのロード中なら、それを待ってから開始
			while (loadAssetRequestDir.ContainsKey(bundleName)) {
				yield return null;
			}
			
			// 同じアセットバンドルのダウンロード処理が発生していなければ、ロード処理開始(発生していればリクエストに積むだけ)
			if(!loadAssetArrayRequestDir.ContainsKey(bundleName))
			{
				// The first caller's own request is the first list entry. On success it is
				// answered through the list with the rest.
				loadAssetArrayRequestDir[bundleName] = new List<LoadAssetArrayRequest>();
				loadAssetArrayRequestDir[bundleName].Add(new LoadAssetArrayRequest(onLoad));

				if (OnStartDownLoadAssetBundle != null) {
					OnStartDownLoadAssetBundle.OnNext(bundleName);
				}

				string downloadUrl = GetAssetBundleUrl(bundleName);

				spaceOccupiedBeforeDL = Caching.spaceOccupied;
				var www = WWW.LoadFromCacheOrDownload(downloadUrl, hash);
				// ダウンロード進捗
				while (!www.isDone && string.IsNullOrEmpty(www.error)) {
					if (OnProgressDownloadAssetBundle != null) {
						// Unlike LoadAssetBundle, progress here is reported unscaled, from 0 to 1
						// for the download alone.
						progressInfoForLoadAsset.Progress = www.progress;
						progressInfoForLoadAsset.BundleName = bundleName;
						OnProgressDownloadAssetBundle.OnNext (progressInfoForLoadAsset);
					}

					yield return null;
				}

				if (!string.IsNullOrEmpty(www.error)) {
					for(int i = 0; i < DL_RETRY_COUNT; i++) {
						www.Dispose ();
						Debug.LogWarning("download retry " + downloadUrl);

						www = WWW.LoadFromCacheOrDownload (downloadUrl, hash);

						while (!www.isDone && string.IsNullOrEmpty(www.error)) {
							yield return null;
						}

						if (string.IsNullOrEmpty(www.error)) {
							Debug.Log ("retry success. ".Color(Color.green) + bundleName);
							break;
						}

						Debug.LogWarning("retry loadall download failed. " + downloadUrl);
					}

					if (!string.IsNullOrEmpty(www.error)) {
						www.Dispose ();

						if (OnDownloadErrorAssetBundle != null) {
							OnDownloadErrorAssetBundle.OnNext(Unit.Default);
						}

						if(onLoad != null) {
							onLoad(null);
						}

						// The first caller's onLoad receives null on failure. Callers queued
						// in loadAssetArrayRequestDir also receive null, and their entry is
						// removed.
						List<LoadAssetArrayRequest> arrayRequestList;
						if (loadAssetArrayRequestDir.TryGetValue(bundleName, out arrayRequestList)) {
							foreach (var arrayRequest in arrayRequestList.Skip(1)) {
								arrayRequest.Request(null);
							}
							loadAssetArrayRequestDir.Remove(bundleName);
						}
						var requestList = loadAssetRequestDir.GetValue(bundleName);
						if(!requestList.NullOrEmpty()) {
							requestList.ForEach(req => req.Request(null)) ;
							loadAssetRequestDir.Remove(bundleName);
						}

						yield break;
					}
				}

				if (www.assetBundle != null){
					var assetBundle = www.assetBundle;
					loadedABManager.RegisterLoadedAB(bundleName, assetBundle);
					if (!assetBundleNameList.Contains(bundleName)) {
						AddAssetBundleName(assetBundle.GetAllAssetNames(), bundleName);
						LoadedAssetReferenceManager.Write(bundleName, hash, assetBundle.GetAllAssetNames());
					}

					// Stays null when isRequestLoadAllObjects is false, so every requester
					// receives null even on success. LoadNextAssetBundle relies on this path only
					// to download and record the bundle.
					Object[] allAssets = null;
					if (isRequestLoadAllObjects) {
						allAssets = assetBundle.LoadAllAssets ();
						if (DebugLogEnable) {
							CodexUtil.DebugLogStopWatchElapsedTimeOnlyEditor("LoadAllAssetsFromAssetBundle LoadAllAssets Done:" + bundleName, sw, Color.white);
						}
					}

					var requestList = loadAssetArrayRequestDir[bundleName];
					foreach (var request in requestList) {
						request.Request(allAssets);
					}

					// Released right after delivery, so this path does not keep the bundle
					// registered.
					loadedABManager.UnRegisterLoadedAB(bundleName);
				}
				else {
					CodexUtil.ELog("www.assetbundle isNull " + bundleName);

					foreach (var request in loadAssetArrayRequestDir[bundleName]) {
						request.Request(null);
					}
				}

				loadAssetArrayRequestDir.Remove(bundleName);
				
				sw.Stop ();

				www.Dispose();
			}
			else
			{
				// A download for this bundle is already running. Its coroutine answers this
				// request when it finishes.
				loadAssetArrayRequestDir[bundleName].Add(new LoadAssetArrayRequest(onLoad));
			}
		}
		
		/// <summary>
		/// Strips directories from each asset path, for example "assets/chars/hero.prefab" becomes
		/// "hero.prefab", and maps it to the bundle. It skips empty names and adds the bundle to
		/// assetBundleNameList once.
		/// </summary>
		void AddAssetBundleName(string[] allAssetsName, string bundleName) {
			
			foreach (var str in allAssetsName) {
				if (string.IsNullOrEmpty(str))
				{
					continue;
				}
	
				string key = Path.GetFileName(str);

				fileNameToAssetBundleMappingDic[key] = bundleName;
			}
			
			if (!assetBundleNameList.Contains(bundleName)) {
				assetBundleNameList.Add(bundleName);
			}
		}

		/// <summary>
		/// アセット名に対応したアセットバンドルがアセットシステムに含まれているかどうかを判定する。
		/// </summary>
		/// <param name="assetName">アセット名</param>
		/// <returns>判定結果</returns>
		public bool ExistsAssetBundle(string assetName) {
            //エディター実行時にFileSystで動かないため
            if (IsDownloadFromAssetBundle)
            {
                assetName = assetName.ToLower();
                assetName = Path.GetFileName(assetName);

                return fileNameToAssetBundleMappingDic.ContainsKey(assetName);
            }

            return true;
		}

		/// <summary>
		/// ダウンロード完了後のAssetBundle名をキーにしてアセットオブジェクトを配列で返す
		/// </summary>
		/// <param name="bundleName">AssetBundle名</param>
		/// <param name="onLoad">アセットオブジェクト配列を受け取るコールバック</param>
		public void GetAllAssetObjects(string bundleName, Action<Object[]> onLoad){
			if (!string.IsNullOrEmpty(bundleName)) {
				var hash = GetAssetBundleHash(bundleName);
				StartCoroutine (LoadAllAssetsFromAssetBundle (bundleName, hash, onLoad, true));
			} else {
				onLoad(null);
			}
		}

		/// <summary>
		/// An unknown bundle is logged and a default-constructed Hash128 is returned.
		/// </summary>
		Hash128 GetAssetBundleHash(string bundleName) {
			Hash128 hash = new Hash128();

			if (IsDownloadFromAssetBundle) {
				if (assetBundleVersionDic.ContainsKey(bundleName)) {
					hash = assetBundleVersionDic[bundleName].Hash;
				}
				else {
					CodexUtil.ELog(bundleName + " hashNotFound");
				}
			}

			return hash;
		}

        /// <summary>
		/// ファイル名からアセットオブジェクトをロードする
		/// </summary>
		/// <param name="assetName">ファイル名</param>
		/// <returns>ロード用のコルーチン</returns>
		public Coroutine GetAssetObject(string assetName, Action<Object> onLoad, bool isAsync = true, Action<string> onError =null)
		{
			return GetAssetObject (assetName, onLoad, LoadAssetMode.LoadAssetWithUnload, onError, isAsync);
		}

        /// <summary>
        /// ファイル名からアセットオブジェクトをロードする
        /// </summary>
        /// <param name="assetName">ファイル名</param>
        /// <returns>ロード用のコルーチン</returns>
		public Coroutine GetAssetObject(string assetName, Action<Object> onLoad, LoadAssetMode loadAssetMode, Action<string> onLoadAssetBundle, bool isAsync = true)
        {
            if (isForceDisableAyncAssetLoad)
            {
                isAsync = false;
            }

		    if (IsDownloadFromAssetBundle)
		    {
		        assetName = ConvertAssetFilePathToAssetName(assetName);

		        var bundleName = GetAssetBundleName(assetName);

		        if (string.IsNullOrEmpty(bundleName))
		        {
		            CodexUtil.WLog("AssetBundle Name is Empty " + assetName);
		            bundleName = PrepareLoadAssetBundle(assetName);
		            if (string.IsNullOrEmpty(bundleName))
		            {
		                CodexUtil.ELog("GetAssetObjectError : " + assetName);
		            }
		        }

				// すでにロード済みの場合は、AssetObject取り出し
		        if (loadedABManager.Contains(bundleName)) {
		            loadedABManager.RegisterLoadedAB(bundleName);

		            if (onLoad != null)
		            {
		                var ab = loadedABManager.GetAssetBundle(bundleName);
		                if (ab != null)
		                {
		                    // Loads synchronously here even when isAsync is true.
		                    onLoad.Invoke(loadedABManager.GetAssetBundle(bundleName).LoadAsset(assetName));
		                }
		            }

                    if (onLoadAssetBundle != null) {
		                onLoadAssetBundle(bundleName);
                    }

					loadedABManager.UnRegisterLoadedAB(bundleName);
		            return null;
		        }

		        return ReserveLoadAssetRequest(bundleName, assetName, onLoad, isAsync, loadAssetMode, onLoadAssetBundle);
		    }

		    return null;
		}

		/// <summary>
		/// ファイル名からアセットオブジェクトの配列を返す
		/// </summary>
		/// <param name="assetName">アセット名</param>
		public void GetAssetObjectArray<T>(string assetName, Action<Object[]> onLoad, bool isAsync = true) 
		{
			if (IsDownloadFromAssetBundle){
				assetName = ConvertAssetFilePathToAssetName(assetName);
			
				var bundleName = GetAssetBundleName(assetName);

				if(string.IsNullOrEmpty(bundleName)) {
					CodexUtil.WLog("AssetBundle Name is Empty " + assetName);
					bundleName = PrepareLoadAssetBundle(assetName);
					if(string.IsNullOrEmpty(bundleName)) {
						CodexUtil.ELog("GetAssetObjectArrayError : " + assetName);
					}
				}

				var objectList = new List<Object>();
				if (loadedABManager.Contains(bundleName)) {
					loadedABManager.RegisterLoadedAB(bundleName);

					var tmpAssetBundle = loadedABManager.GetAssetBundle(bundleName);
					if (tmpAssetBundle != null) {
						var assetObjArray = tmpAssetBundle.LoadAllAssets();
						foreach (var assetObj in assetObjArray) {
							if (assetObj.GetType() == typeof(T)) {
								objectList.Add(assetObj);
							}
						}
					}

					if (onLoad != null) {
						onLoad(objectList.ToArray());
					}

					loadedABManager.UnRegisterLoadedAB(bundleName);
				}
				else {
					GetAllAssetObjects(bundleName, (objects) => {
						if (objects != null) {
							foreach (var assetObj in objects) {
								if (assetObj.GetType() == typeof(T)) {
									objectList.Add(assetObj);
								}
							}
							
							if (onLoad != null) {
								onLoad(objectList.ToArray());
							}	
						}
						else {
							onLoad(null);
						}
					});
				}
			}
		}

		/// <summary>
		/// アセット名を指定アセット名に変換する
		/// ※シーン名を指定する以外はサポートしていない
		/// </summary>
		/// <param name="assetName">アセット名</param>
		/// <returns>変換後アセット名</returns>
		public string ConvertAssetFilePathToAssetName(string assetName) {

			// ケースが異なる問題修正
			assetName = Path.GetFileName(assetName);
			assetName = assetName.ToLower();
			
			return assetName;
		}

		/// <summary>
		/// ファイル名で、AssetBundle名を指定する
		/// </summary>
		/// <param name="assetName">アセットname</param>
		/// <returns>バンドル名</returns>
		public string GetAssetBundleName(string assetName)
		{
			var bundleName = string.Empty;

			if ( fileNameToAssetBundleMappingDic.ContainsKey (assetName) )
			{
		  	  bundleName = fileNameToAssetBundleMappingDic [assetName];
			}

            if ( string.IsNullOrEmpty(bundleName) )
            {
                bundleName = AssemblyCSharp.AssetBundlePacking.GetPackedAssetBundleName(assetName);
		    }

            if ( string.IsNullOrEmpty(bundleName) )
		    {
				CodexUtil.WLog (assetName + "'s assetbundle not find.");
			}

			return bundleName;
		}

		/// <summary>
		/// AssetBundleのリードリクエストを予約する
		/// </summary>
		/// <param name="bundleName">AssetBundle名</param>
		/// <param name="filePathName">ロードするファイルの名前、assetNameだったり、pathName</param>
		/// <param name="onLoad">ロード後のコールバック</param>
		/// <param name="isAsync">非同期ロードかどうか</param>
		/// <param name="loadAssetMode">ロードモード</param>
		/// <param name="onLoadAssetBundle">AssetBundleロード後のコールバック</param>
		private Coroutine ReserveLoadAssetRequest(string bundleName, string filePathName, Action<Object> onLoad, bool isAsync,
				LoadAssetMode loadAssetMode, Action<string> onLoadAssetBundle)
		{
			Coroutine coroutine = null;

			if(!string.IsNullOrEmpty(bundleName)) {
				if (!loadAssetRequestDir.ContainsKey(bundleName)) {
					loadAssetRequestDir[bundleName] = new List<LoadAssetRequest>();
					Hash128 hash = GetAssetBundleHash(bundleName);

					// Request 積む前 or Coroutine用
					coroutine = StartCoroutine(LoadAssetBundle(bundleName, hash, loadAssetMode, isAsync, onLoadAssetBundle));
				}

				loadAssetRequestDir[bundleName].Add(new LoadAssetRequest(onLoad, filePathName));
			}
			else {
				CodexUtil.ELog(filePathName + " LoadError");
				if(onLoad != null) {
					onLoad(null);
				}
			}

			return coroutine;
		}

		// 依存ファイルの事前ロード
		IEnumerator LoadDependedAssetBundle(string bundleName) {
			Hash128 hash = GetAssetBundleHash(bundleName);

			string downloadUrl = GetAssetBundleUrl(bundleName);

			using (var www = WWW.LoadFromCacheOrDownload(downloadUrl, hash)) {
				while (!www.isDone && string.IsNullOrEmpty(www.error)) {
					yield return null;
				}

				if (!string.IsNullOrEmpty(www.error)) {
					CodexUtil.ELog (www.error + " " + bundleName);
				}

				// ロード完了 ： ここで次回のLoadアセットでLoadedManager.Containsを使用できるようになる。
				var tmpAssetBundle = www.assetBundle;

				if (loadDependedABRequestCounter.ContainsKey (bundleName)) {
					var tmp = loadDependedABRequestCounter [bundleName];
					tmp.isLoaded = true;
					// The struct was copied out of the dictionary, so the change only counts once
					// it is stored back.
					loadDependedABRequestCounter [bundleName] = tmp;

					// Requestされた数だけ登録して置いてあげないと アンロードができなくなる
					for (int i = 0; i < tmp.RequestCount; i++) {
						loadedABManager.RegisterLoadedAB (bundleName, tmpAssetBundle, true);
					}
				}
			}
		}

		// Use this for initialization
		void Start()
		{
		}

		/// <summary>
		/// The first version info seen for a name wins, and duplicates in the list or the
		/// dictionary are ignored.
		/// </summary>
		private void AddAssetBundleVersionToDic(List<AssemblyCSharp.ABVersionInfo> verList) {
			foreach(var verInfo in verList) {
				if(!assetBundleVersionDic.ContainsKey(verInfo.Name)) {
					assetBundleVersionDic.Add(verInfo.Name, verInfo);
				}
			}
		}

		public static void RefreshShaders(GameObject go)
		{
		}
		
		/// <summary>
		/// 指定したアセットバンドル名が、LoadRequestに含まれているかどうか
		/// </summary>
		/// <returns><c>true</c>, if still in load request was ised, <c>false</c> otherwise.</returns>
		/// <param name="bundleName">Bundlename.</param>
		public bool IsStillInLoadRequest(string bundleName) 
		{
			if (loadAssetRequestDir.ContainsKey (bundleName) || loadAssetArrayRequestDir.ContainsKey (bundleName)) {
				return true;
			}

			return false;
		}
    }
}
