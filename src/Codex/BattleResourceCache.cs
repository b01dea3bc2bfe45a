/*
 * Loads battle assets (guardian, effect, camera-work and drop-item prefabs) through
 * AssetBundleDownloader, keeps each loaded prefab in gameObjectChacheDir under its full asset
 * path, and pre-creates inactive instances so GetCachedPrefabObjectInstance can hand one out
 * without instantiating on demand. A request either loads at once inside a coroutine (LoadRequest
 * with loadImmediate true) or is queued in prefabLoadRequestDir, which StartPrefabLoad drains one
 * entry every few frames. Start runs three frame timers, one per PreCacheFrequencyType, and each
 * calls PreCacheGameObject to top up the pools of its frequency a few instances at a time. Ability
 * sound effects are preloaded into loadSeList and released, together with every pooled instance,
 * by DestroyAllPreCacheObjectsCore, which OnDestroy also runs.
 */
namespace Codex
{
    using Datapool.Staticdata;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;
    using UnityEngine;
    using UniRx;
    using Unity.Linq;

    /// <summary>
    /// バトル中に使用する各種アセットのキャッシュ機能
    /// </summary>
    public partial class BattleResourceCache : MonoBehaviour
    {
        #region field

        /// <summary>
        /// PreCacheの更新頻度:LOW 
        /// 短すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_LowIntervalFrame = 15;

        /// <summary>
        /// PreCacheの更新頻度:MID
        /// 短すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_MidIntervalFrame = 5;

        /// <summary>
        /// PreCacheの更新頻度:HIGH
        /// 短すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_HighIntervalFrame = 3;

        /// <summary>
        /// PreCacheの更新頻度:LOW時に何体のオブジェクトをPreCacheにするか？
        /// 多すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_LowIntervalInstantiateNum = 1;

        /// <summary>
        /// PreCacheの更新頻度:MID時に何体のオブジェクトをPreCacheにするか？
        /// 多すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_MidIntervalInstantiateNum = 3;

        /// <summary>
        /// PreCacheの更新頻度:HIGH時に何体のオブジェクトをPreCacheにするか？
        /// 多すぎるとスパイクを起こす要因になるので調整必要
        /// </summary>
        private static readonly int PreCache_HighIntervalInstantiateNum = 4;

        /// <summary>
        /// 非同期読み込みリクエストを処理する間隔フレーム
        /// </summary>
        private static readonly int CacheLoadTransactionIntervalFrame = 3;

        /// <summary>
        /// プリキャッシュしたオブジェクトに付けるタグ
        /// </summary>
        private static readonly string BattleResourceCacheObjectsTag = "BattleResourceCacheObjects";

        /// <summary>
        /// Holds the subscription of the StartPrefabLoad timer. Null means no drain is running, and
        /// LoadRequest uses that to start one. It is disposed and set to null when the queue runs
        /// empty or on teardown.
        /// </summary>
        private UniRx.CompositeDisposable prefabLoadDisposable = null;

        /// <summary>
        /// Queued requests that are not loaded immediately, keyed by asset path. While a path is
        /// queued, a second request for it is dropped, together with its callback and its instance
        /// count.
        /// </summary>
        private Dictionary<string, RequestInfo> prefabLoadRequestDir = new Dictionary<string, RequestInfo>();
        /// <summary>
        /// Keyed by full asset path, e.g. "ArtModels/Guardians/Prefab/foo.prefab". The Get methods
        /// must be called with the same full path to get a cache hit.
        /// </summary>
        private readonly Dictionary<string, PreCachedObject> gameObjectChacheDir = new Dictionary<string, PreCachedObject>();

        /// <summary>
        /// PreCache処理のキー探索速度のためにキーをListにして保持
        /// </summary>
        private List<string> gameObjectCacheKeyList = new List<string>();

        /// <summary>
        /// 読み込んだSE ID群
        /// </summary>
        private List<int> loadSeList = new List<int>();

        #endregion

        #region public field

        /// <summary>
        /// GetGuardianPrefabName puts this in front of the data pool's prefab name and adds
        /// ".prefab".
        /// </summary>
        public static readonly string GuardianPrefabDirPathName = "ArtModels/Guardians/Prefab/";

        /// <summary>
        /// Prefix for GetEffectPrefabName and the four encounter paths below.
        /// </summary>
        public static readonly string EffectPrefabPath = "ArtModels/effect/Prefab/";

        /// <summary>
        /// Prefix used by CacheEffectCameraWork.
        /// </summary>
        public static readonly string CameraWorkPrefabPath = "ArtModels/CameraWork/Prefab/";

        /// <summary>
        /// Prefix for drop items and treasure boxes in StartCacheGeneralAssets.
        /// </summary>
        public static readonly string DropItemPrefabPath = "ArtModels/drop_item/Prefab/";

        /// <summary>
        /// The four encounter effects are loaded in Start at once, with 4 pooled instances each at
        /// Low frequency.
        /// </summary>
        public static readonly string EncounterS = EffectPrefabPath + "encounter_s.prefab";

        public static readonly string EncounterM = EffectPrefabPath + "encounter_m.prefab";

        public static readonly string EncounterL = EffectPrefabPath + "encounter_l.prefab";

        public static readonly string EncounterXL = EffectPrefabPath + "encounter_xl.prefab";

        public static readonly string EffectPackageAssetBundleName = "effect.package.unity3d";

        /// <summary>
        /// コールバックはひとつのみ
        /// </summary>
        class RequestInfo
        {
            /// <summary>
            /// Full asset path. It is also the key in both dictionaries.
            /// </summary>
            public string FilePathName;
            /// <summary>
            /// Called once after the prefab is in the cache, then set to null so it cannot fire a
            /// second time.
            /// </summary>
            public Action OnLoadPrefabComplete;
            /// <summary>
            /// Number of pooled instances requested. Existing entries combine it with Math.Max, so
            /// the largest request wins.
            /// </summary>
            public int PreCacheInstanceNum;
            public PreCacheFrequencyType PreCacheFreqType;
            public PreCacheInstanceType InstanceType;
            public RequestInfo(PreCacheInstanceType instanceType,string filePathName, Action onLoadComplete, int preCacheInstanceNum, PreCacheFrequencyType preCacheFreqType)
            {
                FilePathName = filePathName;
                OnLoadPrefabComplete = onLoadComplete;
                // Under a memory warning this request asks for 0 instances. The prefab is still
                // loaded and cached, but this request adds nothing to the pool.
                PreCacheInstanceNum = MemoryWarning.ExistsMemoryWarning() ? 0 : preCacheInstanceNum;
                PreCacheFreqType = preCacheFreqType;
                InstanceType = instanceType;
            }
        }

        /// <summary>
        /// 頻度有りのキャッシュが使用
        /// </summary>
        public class PreCachedObject
        {
            /// <summary>
            /// The loaded asset, used as the template for every instance. Teardown sets it to null.
            /// </summary>
            public UnityEngine.Object PrefabObject;
            /// <summary>
            /// Inactive instances parented under the cache object. GetCachedPrefabObjectInstance
            /// always takes index 0.
            /// </summary>
            public List<GameObject> PreCachedInstanceList;
            /// <summary>
            /// プリキャッシュするObjectの個数
            /// 途中で増える可能生があるので列挙中は触らないように
            /// </summary>
            public int MaxPreCacheInstanceNum;
            /// <summary>
            /// 事前に作成する時の場所を保持
            /// </summary>
            public Vector3 OriginPosition;
            /// <summary>
            /// プリキャッシュの更新頻度
            /// </summary>
            public PreCacheFrequencyType PreCacheFreqType;
            /// <summary>
            /// Set from the request in both load paths. Entries created by the Get methods keep
            /// None from the constructor.
            /// </summary>
            public PreCacheInstanceType InstanceType;
            /// <summary>
            /// PreCacheFreqType is left at its default value Low and MaxPreCacheInstanceNum at 0.
            /// An entry created only by a Get method therefore gets no background instances until
            /// its pool is found empty.
            /// </summary>
            public PreCachedObject()
            {
                PreCachedInstanceList = new List<GameObject>();
                this.InstanceType = PreCacheInstanceType.None;
            }
        }

        /// <summary>
        /// プリキャッシュする頻度
        /// </summary>
        public enum PreCacheFrequencyType
        {
            /// <summary>
            /// Default value as well. StartPrefabLoad never sets the frequency, so entries it
            /// creates are filled by the Low timer: 1 instance every 15 frames.
            /// </summary>
            Low,
            /// <summary>
            /// Checked every 5 frames, up to 3 instances per check.
            /// </summary>
            Mid,
            /// <summary>
            /// Checked every 3 frames, up to 4 instances per check.
            /// </summary>
            High
        }

        /// <summary>
        /// プリキャッシュする対象
        /// </summary>
        public enum PreCacheInstanceType
        {
            /// <summary>
            /// Default in the PreCachedObject constructor.
            /// </summary>
            None,
            Effect,
            DropItem,
            EnemyGuardian,
            PlayerGuardian,
        }
        #endregion

        public static BattleResourceCache Instance()
        {
            // Searches the scene by tag on every call and does not keep the result. It returns
            // null when no object carries the tag.
            var cacheObj = GameObject.FindWithTag("BattleResourceCache");

            if (cacheObj == null)
            {
                return null;
            }
            var cache = cacheObj.GetComponent<BattleResourceCache>();

            return cache;
        }

        #region プレイヤー演出アセットキャッシュ

        /// <summary>
        /// プレイヤーガーディアンのPrefabと音声のキャッシュを開始
        /// </summary>
        /// <param name="players"></param>
        /// <returns></returns>
        public IEnumerator StartCachePlayerGuardianAsset(PlayerGuardian_Net[] players)
        {
            // All loads are started before any is awaited, so they run in parallel and the total
            // wait is roughly the slowest one.
            List<Coroutine> loadList = new List<Coroutine>();

            // Each distinct prefab path is requested once; later players with the same path are
            // skipped.
            List<string> prefabNameList = new List<string>();

            //プレハブ
            foreach (PlayerGuardian_Net player in players)
            {
                // Returns an empty string for an unknown id. That empty name is deduplicated like
                // any other, and LoadRequest logs it and stops.
                string prefabName = GetGuardianPrefabName(player.id, false);

                if (prefabNameList.Contains(prefabName))
                {
                    continue;//同一キャラ複数体場合は１回だけ
                }

                // Counts the players that share this prefab. For example, ids that resolve to A,
                // A, B give a pool of 2 for A and 1 for B, one instance per copy on the field. The
                // name lookup repeats for every player on each distinct prefab.
                int preCacheNum = players.ToArray().Where(x => GetGuardianPrefabName(x.id, false) == prefabName).ToArray().Length;

                //Voice
                var coroutine = StartCoroutine(PreloadVoice(player.SD_Guardian.voice, true));
                // The voice is preloaded once per distinct prefab, from the first player that uses
                // it.
                loadList.Add(coroutine);

                //Prefab
                Coroutine cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.PlayerGuardian, prefabName, null, preCacheNum, PreCacheFrequencyType.Low), true));

                // Player guardians load immediately at Low frequency, so LoadRequest creates their
                // instances before this coroutine ends.
                loadList.Add(cor);

                prefabNameList.Add(prefabName);

                if (Debug.isDebugBuild)
                {
                    CodexUtil.DLog("LoadRequest " + prefabName + " " + preCacheNum);
                }
            }

            // Waits on the coroutines in start order. Since all of them are already running, this
            // ends when the last one finishes.
            for (int i = 0; i < loadList.Count; ++i)
            {
                yield return loadList[i];
            }
        }

        /// <summary>
        /// プレイヤー使用Guardianプレハブの名前を解決します
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        string GetGuardianPrefabName(int id, bool isEnemy)
        {
            // An empty result means no data-pool entry was found, and the caller receives "".
            string prefabName = string.Empty;
            if (isEnemy)
            { 
                Enemy_guardian sd;
                // The data-pool tables are keyed by the id as a string.
                if (DATAPOOL.ROOT.EnemyGuardians.TryGetValue(id.ToString(), out sd))
                {
                    prefabName = sd.prefab;
                }
            }
            else
            {
                Player_guardian sd;
                if (DATAPOOL.ROOT.PlayerGuardians.TryGetValue(id.ToString(), out sd))
                {
                    prefabName = sd.prefab;
                }
            }

            if (!string.IsNullOrEmpty(prefabName))
            {
                // For example, prefab "foo" becomes "ArtModels/Guardians/Prefab/foo.prefab".
                prefabName = GuardianPrefabDirPathName + prefabName + ".prefab";
            }
            else
            {
                CodexUtil.ELog("not found prefab id " + id);
            }

            return prefabName;
        }

        /// <summary>
        /// Immediate mode waits for the asset, caches it and fills its pool before returning.
        /// Queued mode only adds the request to prefabLoadRequestDir and returns at once, so
        /// awaiting it does not wait for the asset.
        /// </summary>
        IEnumerator LoadRequest(RequestInfo request, bool loadImmediate)
        {
            // An empty path is logged and skipped, and no callback is called.
            if (string.IsNullOrEmpty(request.FilePathName))
            {
                CodexUtil.ELog("LoadError : " + request.FilePathName);
                yield break;
            }

            if (loadImmediate)
            {
                //即座にロードされないといけない場合は同期で読み込む
                ISubject<Unit> wait = new Subject<Unit>();
                UnityEngine.Object loadedObj = null;
                // The subject turns the downloader's callback into something the coroutine can
                // wait on: OnNext and OnCompleted release the yield below.
                AssetBundleDownloader.GetDownLoader().GetAssetObject(request.FilePathName, (obj) =>
                {
                    loadedObj = obj;
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                }, false);

                yield return wait.StartAsCoroutine();

                PreCachedObject preCacheObj = null;
                // The first request for a path creates the entry and fills its pool. A later
                // request only raises the required count with Math.Max, e.g. 2 existing and 4
                // requested gives 4, and the frequency timers create the extra 2 later.
                if (!gameObjectChacheDir.TryGetValue(request.FilePathName, out preCacheObj))
                {
                    PreCachedObject cacheObj = new PreCachedObject();
                    cacheObj.PrefabObject = loadedObj;
                    cacheObj.MaxPreCacheInstanceNum = request.PreCacheInstanceNum;
                    cacheObj.PreCacheFreqType = request.PreCacheFreqType;
                    cacheObj.InstanceType = request.InstanceType;
                    gameObjectChacheDir.Add(request.FilePathName, cacheObj);

                    // This is always false here because this branch runs only when loadImmediate
                    // is true. The pool is therefore filled without yielding between instances.
                    bool preCachePerFrame = !loadImmediate;
                    // Uses this entry's count as the limit for the call, but PreCacheGameObject
                    // walks every cached key of the same frequency. If an earlier key in the list
                    // is short by 2, for example, 2 of this entry's 4 instances are spent on it
                    // instead.
                    yield return StartCoroutine(PreCacheGameObject(
                        cacheObj.PreCacheFreqType, 
                        cacheObj.MaxPreCacheInstanceNum,
                        preCachePerFrame));
                }
                else
                {
                    //必要数は上書きでプリキャッシュしておく
                    preCacheObj.MaxPreCacheInstanceNum = Math.Max(preCacheObj.MaxPreCacheInstanceNum, request.PreCacheInstanceNum);
                }

                // The callback fires only after the entry exists, whether it was just created or
                // already there.
                if (request.OnLoadPrefabComplete != null)
                {
                    request.OnLoadPrefabComplete();
                    request.OnLoadPrefabComplete = null;
                }
            }
            else
            {
                // The first queued request creates the disposable and then starts the drain. The
                // order matters because StartPrefabLoad adds its subscription to this disposable.
                if (prefabLoadDisposable == null)
                {
                    prefabLoadDisposable = new UniRx.CompositeDisposable();
                    StartPrefabLoad();
                }

                // The request is ignored if the same path is already queued.
                if (prefabLoadRequestDir.ContainsKey(request.FilePathName) == false)
                {
                    prefabLoadRequestDir.Add(request.FilePathName, request);
                }
            }
        }
        #endregion
        #region エネミーガーディアンアセットキャッシュ

        /// <summary>
        /// エネミーガーディアンのプレハブキャッシュを開始
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="loadImmidiate"></param>
        /// <returns></returns>
        public IEnumerator StartCacheEnemyGuardianAsset(int[] ids, bool loadImmidiate)
        {
            List<Coroutine> loadList = new List<Coroutine>();

            // Deduplicates prefab paths so that enemies of the same kind share one request.
            List<string> prefabNameList = new List<string>();

            foreach (int id in ids)
            {
                string prefabName = GetGuardianPrefabName(id, true);
                if (prefabNameList.Contains(prefabName))
                {
                    continue;//同一キャラ複数体場合は１回だけ
                }

                // Counts the enemy ids that resolve to this prefab, so the pool holds one instance
                // per enemy of that kind.
                int preCacheNum = ids.ToArray().Where(x => GetGuardianPrefabName(x, true) == prefabName).ToArray().Length;

                //Voice
                Coroutine coroutine = StartCoroutine(PreloadVoice(DatapoolFinder.findbyID(DATAPOOL.ROOT.EnemyGuardians, id).voice, false));
                // The voice is preloaded once per distinct prefab, using the first enemy id that
                // maps to it.
                loadList.Add(coroutine);

                //アセットプレハブ読み込みリクエスト
                Coroutine preCacheObject = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.EnemyGuardian, prefabName, null, preCacheNum, PreCacheFrequencyType.Mid), loadImmidiate));
                // Enemy prefabs use Mid frequency. With loadImmidiate false, this coroutine ends
                // as soon as the request is queued.
                loadList.Add(preCacheObject);

                prefabNameList.Add(prefabName);

                if (Debug.isDebugBuild)
                {
                    CodexUtil.DLog("LoadRequest " + prefabName + " " + preCacheNum);
                }
            }

            // Waits until every started voice and prefab coroutine has ended.
            foreach (Coroutine load in loadList)
            {
                yield return load;
            }
        }

        /// <summary>
        /// アビリティの演出で使用するSEを事前読み込み
        /// </summary>
        /// <param name="abilitys"></param>
        /// <returns></returns>
        IEnumerator PreloadEffectSE(int[] abilitys)
        {
            // Null or empty input loads nothing and leaves loadSeList unchanged.
            if (abilitys.NullOrEmpty())
            {
                yield break;
            }

            // Resolves the nonzero ids to Ability records and drops unknown ones. The query is
            // lazy and is enumerated twice when abiList is built. abiList holds every ability in
            // the series of each awk_id ability, plus every ability in the series of each ability
            // with a nonzero series.
            IEnumerable<Ability> abiLinq = abilitys
                .Where(id => id != 0)
                .Select(id => DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, id))
                .Where(abi => abi != null);

            //強化アビリティのシリーズと基本アビリティのシリーズ
            Ability[] abiList = abiLinq
                .Where(abi => abi.awk_id != 0)
                .Select(abi => DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, abi.awk_id))
                .Where(abi => abi != null)
                .SelectMany(sabi => DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, sabi.series))
                .Concat(abiLinq
                    .Where(abi => abi.series != 0)
                    .SelectMany(sabi => DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, sabi.series)))
                .ToArray();

            // Only abilities with a nonzero invokefx_id and a known InvokeEffect record are kept.
            InvokeEffect[] invokeEffectList = abiList
                .Where(abi => abi.invokefx_id != 0)
                .Select(eff => DatapoolFinderEx.findById(DATAPOOL.ROOT.InvokeEffect, eff.invokefx_id))
                .Where(effect => effect != null)
                .ToArray();

            // Only abilities with a nonzero hitfx_id and a known hit-effect record are kept.
            Hiteffect[] hitEffectList = abiList
                .Where(abi => abi.hitfx_id != 0)
                .Select(eff => DatapoolFinderEx.findById(DATAPOOL.ROOT.Hiteffect, eff.hitfx_id))
                .Where(effect => effect != null)
                .ToArray();

            // An invoke effect can list several effects; each is resolved through the Effect
            // table.
            Effect[] invokeList = invokeEffectList
                .SelectMany(inveff => inveff.effect)
                .Select(eff => DatapoolFinderEx.findById(DATAPOOL.ROOT.Effect, eff.effect_id))
                .Where(effect => effect != null)
                .ToArray();

            // A hit effect contributes only the effect named by its ae_ep_def_id.
            Effect[] hitList = hitEffectList
                .Select(eff => DatapoolFinderEx.findById(DATAPOOL.ROOT.Effect, eff.ae_ep_def_id))
                .Where(effect => effect != null)
                .ToArray();

            //読み込んだSEは破棄時にまとめて解放する
            loadSeList = loadSeList
                .Union(invokeList.Select(abi => abi.se_id))
                .Union(hitList.Select(abi => abi.se_id))
                .Where(id => id != 0)
                .Distinct()
                .OrderBy(x => x)
                .ToList();

            // loadSeList is the union of earlier calls and this one, without 0, deduplicated and
            // sorted. Every id in it is requested here, including ids loaded by earlier calls, and
            // all of them are unloaded together on teardown.
            var taskList = loadSeList.Select(seId => SingletonBase<SePlayer>.Instance.LoadAsync(seId, true));

            // One coroutine slot per SE id in the merged list.
            Coroutine[] loadArray = new Coroutine[taskList.Count()];
            int index = 0;
            foreach (var task in taskList)
            {
                loadArray[index++] = task.StartAsCoroutine();
                // Starts one load per frame to spread the start-up cost, then waits on all of them
                // below.
                yield return null;
            }

            for (int i = 0; i < loadArray.Length; i++)
            {
                yield return loadArray[i];
            }
        }

        /// <summary>
        ///　必要な演出プレハブPreLoad
        /// </summary>
        /// <param name="players"></param>
        /// <param name="enemyIds"></param>
        /// <param name="loadImmidiate"></param>
        /// <returns></returns>
        public IEnumerator StartCacheAbilityEffectPrefab(PlayerGuardian_Net[] players, int[] enemyIds, bool loadImmidiate)
        {
            // Ability ids from both sides are collected here. Duplicates are removed only when
            // they are passed on.
            List<int> abilities = new List<int>();
            // プレイヤーの持ってるアビリティ
            if (players != null)
            {
                foreach (PlayerGuardian_Net guard in players)
                {
                    foreach (int abi in guard.abilities.Where(id => id != 0))
                    {
                        abilities.Add(abi);
                    }
                    // The special skill id is added even when it is 0; PreloadEffectSE filters out
                    // 0.
                    abilities.Add(guard.SpSkill.ID);
                }
            }

            // 敵の持ってるアビリティ
            if (enemyIds != null)
            {
                foreach (int enemyId in enemyIds)
                {
                    Enemy_guardian enemySd = null;
                    // Enemy ids missing from the data pool are skipped.
                    if (!DATAPOOL.ROOT.EnemyGuardians.TryGetValue(enemyId.ToString(), out enemySd))
                    {
                        continue;
                    }

                    foreach (int abi in enemySd.ability.Where(id => id != 0))
                    {
                        abilities.Add(abi);
                    }
                }
            }

            Coroutine[] loadTask = new Coroutine[2];
            // The SE preload and the effect caching run in parallel, and the method waits for
            // both.
            loadTask[0] = StartCoroutine(PreloadEffectSE(abilities.Distinct().ToArray()));
            loadTask[1] = StartCoroutine(CacheAbilityEffect(abilities.Distinct().ToArray(), loadImmidiate));

            for (int i = 0; i < loadTask.Length; ++i)
            {
                yield return loadTask[i];
            }
        }

        #endregion

        void OnDestroy()
        {
            // Destroys the pooled instances and unloads the SEs when this component goes away.
            // Unlike DestroyAllPreCacheObjects, it adds no component and does not unload unused
            // assets.
            DestroyAllPreCacheObjectsCore();
        }

        /// <summary>
        /// プリキャッシュしたオブジェクトをすべて破棄し、未使用アセットを解放する
        /// </summary>
        /// <returns></returns>
        public IEnumerator DestroyAllPreCacheObjects()
        {
            // One frame passes between adding the component to each pooled instance and destroying
            // those instances.
            AddAutoDestroyMaterials();
            yield return null;
            DestroyAllPreCacheObjectsCore();
            // Prefab references were cleared just before, so assets used only by this cache can
            // now be unloaded. The yield waits for that unload to finish.
            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// プリキャッシュしたインスタンスにマテリアル自動破棄を付与
        /// </summary>
        void AddAutoDestroyMaterials()
        {
            foreach (string key in gameObjectChacheDir.Keys)
            {
                PreCachedObject cacheObj = gameObjectChacheDir[key];
                foreach (GameObject instance in cacheObj.PreCachedInstanceList)
                {
                    // Only pooled instances get the component; instances already handed out are no
                    // longer in the lists.
                    instance.SafeAddComponent<AutoDestroyMaterials>();
                }
            }
        }

        void DestroyAllPreCacheObjectsCore()
        {
            // Debug log of the SE ids about to be released.
            CodexUtil.DLog(string.Format("Unload_SeIds: {0}", loadSeList.ToResult()));

            //読み込んだSEの解放
            if (!loadSeList.NullOrEmpty() && SingletonBase<SePlayer>.Instance != null)
            {
                // The SE player may already be gone at shutdown, so the unload is skipped when it
                // is null.
                loadSeList.ForEach(seId => SingletonBase<SePlayer>.Instance.UnLoad(seId));
            }

            if (prefabLoadDisposable != null)
            {
                // Stops the queue drain, so no further queued request is taken.
                prefabLoadDisposable.Dispose();
                prefabLoadDisposable = null;
            }

            foreach (string key in gameObjectChacheDir.Keys)
            {
                PreCachedObject cacheObj = gameObjectChacheDir[key];
                foreach (GameObject instance in cacheObj.PreCachedInstanceList)
                {
                    // Only pooled instances are destroyed here. Handed-out instances were removed
                    // from the lists and are untouched.
                    UnityEngine.Object.Destroy(instance);
                }
                cacheObj.PreCachedInstanceList.Clear();
                cacheObj.PrefabObject = null;
            }
            gameObjectChacheDir.Clear();

            foreach (string key in prefabLoadRequestDir.Keys)
            {
                // Queued requests are dropped without calling their callbacks.
                prefabLoadRequestDir[key].OnLoadPrefabComplete = null;
            }
            prefabLoadRequestDir.Clear();
        }

        /// <summary>
        /// 非同期読み込みリクエストを一定フレーム毎にひとつずつ処理する
        /// </summary>
        void StartPrefabLoad()
        {
            // Every 3 frames one queued request is handled. Once the queue is empty, the timer
            // disposes itself and clears the field, so the next queued request starts a new drain.
            Observable.IntervalFrame(CacheLoadTransactionIntervalFrame, FrameCountType.Update).Subscribe(_ =>
            {
                //リクエストが無くなったら終了
                if (prefabLoadRequestDir.Count == 0)
                {
                    prefabLoadDisposable.Dispose();
                    prefabLoadDisposable = null;
                    return;
                }

                // Takes whichever entry the dictionary enumerates first. Dictionary order is not
                // guaranteed, so queued requests run in no fixed order.
                KeyValuePair<string, RequestInfo> request = prefabLoadRequestDir.First();
                string prefabName = request.Value.FilePathName;
                // LoadRequest never queues an empty path, so this branch is a guard only.
                if (string.IsNullOrEmpty(prefabName))
                {
                    CodexUtil.ELog("prefabNameIsEmpty");
                    return;
                }

                // The shortcut applies only when the path is cached and the request has a
                // callback. A cached path whose request has no callback goes to the download
                // branch below.
                if (gameObjectChacheDir.ContainsKey(prefabName) && request.Value.OnLoadPrefabComplete != null)
                {
                    //キャッシュ済みなら必要数だけ更新
                    PreCachedObject cacheObj = gameObjectChacheDir[prefabName];
                    // Raises the pool size with Math.Max, the same way the immediate path does.
                    cacheObj.MaxPreCacheInstanceNum = Math.Max(cacheObj.MaxPreCacheInstanceNum, request.Value.PreCacheInstanceNum);
                    request.Value.OnLoadPrefabComplete();
                    request.Value.OnLoadPrefabComplete = null;
                }
                else
                {
                    // The downloader may call back after this tick. The lambda uses the captured
                    // request, so removing the entry below does not affect it.
                    AssetBundleDownloader.GetDownLoader().GetAssetObject(prefabName, (obj) =>
                    {
                        // The path may have been cached in the meantime by an immediate load or a
                        // Get method; in that case the existing entry is kept.
                        if (!gameObjectChacheDir.ContainsKey(prefabName))
                        {
                            if (Debug.isDebugBuild)
                            {
                                CodexUtil.DLog(prefabName.Color(Color.cyan) + " is cached.  remained request " + prefabLoadRequestDir.Count.ToString().Color(Color.cyan));
                            }

                            // PreCacheFreqType is not set here, so this entry keeps the default
                            // Low and is filled by the Low timer.
                            PreCachedObject cacheObj = new PreCachedObject();
                            cacheObj.PrefabObject = obj;
                            cacheObj.MaxPreCacheInstanceNum = request.Value.PreCacheInstanceNum;
                            cacheObj.InstanceType = request.Value.InstanceType;
                            gameObjectChacheDir.Add(prefabName, cacheObj);
                        }

                        if (request.Value.OnLoadPrefabComplete != null)
                        {
                            request.Value.OnLoadPrefabComplete();
                            request.Value.OnLoadPrefabComplete = null;
                        }
                    }, true);
                }

                // The request is removed whether it took the shortcut or started a download.
                prefabLoadRequestDir.Remove(request.Key);
            }).AddTo(prefabLoadDisposable);
        }

        /// <summary>
        /// Unknown camera-work ids are skipped without a log.
        /// </summary>
        IEnumerator CacheEffectCameraWork(string camWorkId, bool loadImmidiate)
        {
            Camerawork camWork = null;
            if (DATAPOOL.ROOT.CameraWork.TryGetValue(camWorkId, out camWork))
            {
                // The camera work is cached as an Effect-type entry with 1 pooled instance at Mid
                // frequency.
                yield return StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, CameraWorkPrefabPath + camWork.prefab_name + ".prefab", null, 1, PreCacheFrequencyType.Mid), loadImmidiate));
            }
        }

        /// <summary>
        /// エフェクトのプレファブ名を解決
        /// </summary>
        /// <param name="effectId"></param>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        // Effectデータが見つからない場合はadd_buffがデフォルトで呼ばれる仕様になっているのでその対応
        string GetEffectPrefabName(int effectId, string name, int id)
        {
            Effect effect = null;
            string prefabName = string.Empty;
            // An unknown effect id and an empty prefab_name both fall back to "add_buff"; only the
            // empty case is logged. For example, a missing id gives
            // "ArtModels/effect/Prefab/add_buff.prefab".
            if (!DATAPOOL.ROOT.Effect.TryGetValue(effectId.ToString(), out effect))
            {
                prefabName = "add_buff";
            }
            else
            {
                prefabName = effect.prefab_name;
            }

            if (string.IsNullOrEmpty(prefabName))
            {
                CodexUtil.ELog("PrefabNameEmpty effectId:" + effectId);
                prefabName = "add_buff";
            }

            return EffectPrefabPath + prefabName + ".prefab";
        }

        /// <summary>
        /// キャッシュされたアセットへのアクセスの窓
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="onLoad"></param>
        public void GetCachedPrefabObject(string prefabName, Action<UnityEngine.Object> onLoad)
        {
            //キャッシュにあればそれを使用
            if (gameObjectChacheDir.ContainsKey(prefabName))
            {
                // A cache hit calls onLoad at once, on this call stack.
                onLoad(gameObjectChacheDir[prefabName].PrefabObject);
                if (Debug.isDebugBuild) CodexUtil.DLog("cache hit " + prefabName.Color(Color.green));
            }
            else
            {
                //キャッシュにない場合は読み込んでキャッシュに登録する
                CodexUtil.WLog("NotCached " + prefabName.Color(Color.red));

                // A miss caches a bare entry with no pool, count 0 and frequency Low. When onLoad
                // runs depends on the downloader.
                AssetBundleDownloader.GetDownLoader().GetAssetObject(prefabName, (obj) =>
                {
                    // Another load may have cached the path while this download was running; the
                    // existing entry is kept.
                    if (!gameObjectChacheDir.ContainsKey(prefabName))
                    {
                        PreCachedObject cacheObj = new PreCachedObject();
                        cacheObj.PrefabObject = obj;
                        gameObjectChacheDir.Add(prefabName, cacheObj);
                    }

                    if (onLoad != null)
                    {
                        onLoad(obj);
                    }
                }, true);
            }
        }

        /// <summary>
        /// 指定Prefabのインスタンスを取得する
        /// プリキャッシュ済みのインスタンスがあればそれを使用する
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="onLoad"></param>
        public void GetCachedPrefabObjectInstance(string prefabName, Action<GameObject> onLoad)
        {
            if (gameObjectChacheDir.ContainsKey(prefabName))
            {
                GameObject instance = null;
                var cacheObj = gameObjectChacheDir[prefabName];

                // The pool is empty, either because it is not filled yet or because it was used
                // up. Setting the count to 1 makes the timer for this frequency keep one spare
                // from now on, even if it was 4 before.
                if (cacheObj.PreCachedInstanceList.Count == 0)
                {
                    CodexUtil.WLog("PreCachedInstance NotFound " + prefabName.Color(Color.red));
                    cacheObj.MaxPreCacheInstanceNum = 1;

                    //キャッシュがカラ＝遅れて読み込まれた場合はその場でインスタンス生成
                    UnityEngine.Object loadedObj = gameObjectChacheDir[prefabName].PrefabObject;
                    if (loadedObj != null)
                    {
                        // This fresh instance is active, is not parented under the cache and has
                        // no cache tag.
                        instance = UnityEngine.Object.Instantiate(loadedObj) as GameObject;
                    }
                    else
                    {
                        // A null prefab means no instance, and in that case onLoad is not called
                        // at all.
                        CodexUtil.ELog("GetCachedPrefabObjectInstanceError " + prefabName);
                    }
                }
                else
                {
                    //キャッシュがある時はキャッシュの先頭からGameObjectを取り出す
                    instance = cacheObj.PreCachedInstanceList[0];
                    // Pooled instances are inactive, 9999 units below the origin and parented
                    // under the cache, so all three states are undone here.
                    instance.SetActive(true);

                    // Once detached and removed from the list, the instance is no longer destroyed
                    // by teardown. It keeps the cache tag, though, so a later cache's Awake
                    // destroys it if it still exists.
                    instance.transform.parent = null;
                    // Restores the prefab's own position, recorded when the pooled instances were
                    // created.
                    instance.transform.position= cacheObj.OriginPosition;
                    // Removing the instance leaves the pool short, and the next timer tick of its
                    // frequency tops it up again.
                    gameObjectChacheDir[prefabName].PreCachedInstanceList.RemoveAt(0);

                    if (Debug.isDebugBuild)
                    {
                        string log = "PreCachedInstance is Used " + prefabName;
                        CodexUtil.DLog(log.Color(Color.green));
                    }
                }

                if (instance != null)
                {
                    onLoad(instance);
                }
            }
            else
            {
                //キャッシュにない場合は読み込んでキャッシュに登録し、インスタンスを返す
                CodexUtil.WLog("NotCached " + prefabName.Color(Color.red));
                // On a miss, a bare entry is cached and each call instantiates a new object;
                // nothing is pooled.
                AssetBundleDownloader.GetDownLoader().GetAssetObject(prefabName, (obj) =>
                {
                    if (!gameObjectChacheDir.ContainsKey(prefabName))
                    {
                        PreCachedObject cacheObj = new PreCachedObject();
                        cacheObj.PrefabObject = obj;
                        gameObjectChacheDir.Add(prefabName, cacheObj);
                    }

                    if (onLoad != null)
                    {
                        onLoad(UnityEngine.Object.Instantiate(obj) as GameObject);
                    }
                }, true);
            }
        }

        void Awake()
        {
            // Destroys objects with the cache tag left over from an earlier cache. Handed-out
            // instances keep that tag too.
            GameObject[] destroyCaches = GameObject.FindGameObjectsWithTag(BattleResourceCacheObjectsTag);

            //残っているキャッシュオブジェクトを消す
            foreach (GameObject destroyTarget in destroyCaches)
            {
                CodexUtil.WLog("Delete BattleResourcesCacheObject:" + destroyTarget.name);
                UnityEngine.Object.Destroy(destroyTarget);
            }
        }

        protected virtual IEnumerator Start()
        {
            // This only logs. The actual switch-off happens in the RequestInfo constructor, which
            // sets the requested counts to 0.
            if (MemoryWarning.ExistsMemoryWarning())
            {
                CodexUtil.WLogOnDebugClient("MemoryWarning! PreCache Off");
            }

            //更新頻度ごとにプリキャッシュを定期実行
            Observable.IntervalFrame(PreCache_LowIntervalFrame, FrameCountType.Update).Subscribe(_ =>
            {
                // Each tick starts a new coroutine that yields after each instance.
                // AddTo(gameObject) ends the timer when this GameObject is destroyed.
                Observable.FromCoroutine(() => PreCacheGameObject(PreCacheFrequencyType.Low, GetPreCacheGameObjectNumInFrame(PreCacheFrequencyType.Low), true), false).StartAsCoroutine();
            }).AddTo(gameObject);

            // Mid timer: up to 3 instances every 5 frames.
            Observable.IntervalFrame(PreCache_MidIntervalFrame, FrameCountType.Update).Subscribe(_ =>
            {
                Observable.FromCoroutine(() => PreCacheGameObject(PreCacheFrequencyType.Mid, GetPreCacheGameObjectNumInFrame(PreCacheFrequencyType.Mid), true), false).StartAsCoroutine();
            }).AddTo(gameObject);

            // High timer: up to 4 instances every 3 frames.
            Observable.IntervalFrame(PreCache_HighIntervalFrame, FrameCountType.Update).Subscribe(_ =>
            {
                Observable.FromCoroutine(() => PreCacheGameObject(PreCacheFrequencyType.High, GetPreCacheGameObjectNumInFrame(PreCacheFrequencyType.High), true), false).StartAsCoroutine();
            }).AddTo(gameObject);

            //エンカウント演出
            List<Coroutine> coroutineList = new List<Coroutine>();
            // The encounter effects are loaded immediately, so their pools exist once Start
            // finishes.
            Coroutine cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, EncounterS, null, 4, PreCacheFrequencyType.Low), true));
            coroutineList.Add(cor);
            cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, EncounterM, null, 4, PreCacheFrequencyType.Low), true));
            coroutineList.Add(cor);
            cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, EncounterL, null, 4, PreCacheFrequencyType.Low), true));
            coroutineList.Add(cor);
            cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, EncounterXL, null, 4, PreCacheFrequencyType.Low), true));
            coroutineList.Add(cor);

            foreach (Coroutine coroutine in coroutineList)
            {
                yield return coroutine;
            }
        }

        /// <summary>
        /// 更新頻度ごとの1回あたりのプリキャッシュ数
        /// </summary>
        /// <param name="freqType"></param>
        /// <returns></returns>
        int GetPreCacheGameObjectNumInFrame(PreCacheFrequencyType freqType)
        {
            // Maps a frequency to its per-call instance limit. A value outside the three cases
            // gives 0, which makes PreCacheGameObject stop before creating anything.
            int num = 0;
            switch (freqType)
            {
                case PreCacheFrequencyType.Low:
                    num = PreCache_LowIntervalInstantiateNum;
                    break;
                case PreCacheFrequencyType.Mid:
                    num = PreCache_MidIntervalInstantiateNum;
                    break;
                case PreCacheFrequencyType.High:
                    num = PreCache_HighIntervalInstantiateNum;
                    break;
            }
            return num;
        }

        /// <summary>
        /// 指定頻度のPrefabを必要数までインスタンス化し、非アクティブで保持しておく
        /// </summary>
        /// <param name="freqType"></param>
        /// <param name="preCacheNumInFrame"></param>
        /// <param name="preCachePerFrame"></param>
        /// <returns></returns>
        IEnumerator PreCacheGameObject(PreCacheFrequencyType freqType, int preCacheNumInFrame, bool preCachePerFrame)
        {

            // The key list is rebuilt only when its length differs from the dictionary's count.
            if (gameObjectCacheKeyList.Count != gameObjectChacheDir.Count)
            {
                gameObjectCacheKeyList = gameObjectChacheDir.Keys.ToList();
                //新規GameObjectが追加＝Keyが追加されされたらListも作り直し
            }

            int totalPreCacheNum = 0;
            // Keys are visited in list order, so with a small limit the earlier entries are topped
            // up first.
            for (int keyIndex = 0; keyIndex < gameObjectCacheKeyList.Count; ++keyIndex)
            {
                string preCacheComponentKey = gameObjectCacheKeyList[keyIndex];

                //毎フレームのキャッシュGameObject数に達したら今回のこのコルーチンは終了
                if (totalPreCacheNum >= preCacheNumInFrame)
                {
                    break;
                }

                //キャッシュが無かったら？
                if( ! gameObjectChacheDir.ContainsKey(preCacheComponentKey) )
                {
                    CodexUtil.WLogOnDebugClient("Skip PreCacheGameObject " + preCacheComponentKey);
                    continue;
                }

                //更新頻度が一致するものだけ処理
                PreCachedObject preCachedComponent = gameObjectChacheDir[preCacheComponentKey];
                if (freqType != preCachedComponent.PreCacheFreqType)
                {
                    continue;
                }

                // Missing instances, e.g. a count of 4 with 1 pooled gives 3 to create. Zero or
                // below means the pool is full.
                int preCacheNum = preCachedComponent.MaxPreCacheInstanceNum - preCachedComponent.PreCachedInstanceList.Count;
                if (preCacheNum <= 0)
                {
                    continue;
                }

                //足りない分を作成する
                while (preCacheNum-- > 0)
                {
                    //1GameObject作成する
                    if (preCachedComponent.PrefabObject != null)
                    {
                        GameObject instance = UnityEngine.Object.Instantiate(preCachedComponent.PrefabObject) as GameObject;
                        // Each instantiation overwrites OriginPosition. It records where the
                        // prefab places a new instance, before the instance is moved away.
                        preCachedComponent.OriginPosition = instance.transform.position;
                        // The instance is parked 9999 units below the origin and deactivated until
                        // it is handed out.
                        instance.transform.position = Vector3.down * 9999f;
                        instance.transform.parent = this.gameObject.transform;
                        // The tag lets Awake find the object and destroy it later.
                        instance.tag = BattleResourceCacheObjectsTag;

                        instance.SetActive(false);

                        preCachedComponent.PreCachedInstanceList.Add(instance);
                        // Yields a frame between instances on timer calls. The immediate load path
                        // passes false and creates all of them in one frame.
                        if (preCachePerFrame)
                        {
                            yield return null;
                        }
                    }

                    // The counter increases even when PrefabObject is null, so an entry without a
                    // prefab still uses up the per-call budget.
                    totalPreCacheNum++;
                    // This breaks the inner loop only; the check at the top of the outer loop then
                    // ends the call.
                    if (totalPreCacheNum >= preCacheNumInFrame)
                    {
                        //毎フレームのキャッシュGameObject数に達したら今回のこのforは終了
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// バトル中に使用するアセットを事前にキャッシュする
        /// </summary>
        /// <returns></returns>
        public IEnumerator StartCacheGeneralAssets()
        {
            List<Coroutine> coroutineList = new List<Coroutine>();

            //プリロードするエフェクト
            List<Hiteffect> preloadHitEffectList = new List<Hiteffect>();
            foreach (string key in DATAPOOL.ROOT.HitEffect.Keys)
            {
                Hiteffect hit = DATAPOOL.ROOT.HitEffect[key];
                // Only hit effects with a nonzero preload flag are cached ahead of time.
                if (hit.preload != 0)
                {
                    preloadHitEffectList.Add(hit);
                }
            }
                       
            foreach (Hiteffect hitEffect in preloadHitEffectList)
            {
                // Each hit effect caches two effect prefabs, from ae_ep_def_id and ae_pe_def_id,
                // with 4 instances each at Mid frequency. When several ids resolve to the same
                // path, for example the add_buff fallback, the first load to finish creates the
                // entry and the rest only raise its count, which stays 4.
                Coroutine cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, GetEffectPrefabName(hitEffect.ae_ep_def_id, hitEffect.hitfx_name, hitEffect.ID), null, 4, PreCacheFrequencyType.Mid), true));
                coroutineList.Add(cor);

                cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, GetEffectPrefabName(hitEffect.ae_pe_def_id, hitEffect.hitfx_name, hitEffect.ID), null, 4, PreCacheFrequencyType.Mid), true));
                coroutineList.Add(cor);
            }

            Dictionary<string, Item>.KeyCollection itemKeys = DATAPOOL.ROOT.Items.Keys;

            List<string> prefabNameList = new List<string>();

            foreach (string key in itemKeys)
            {
                Item item = DATAPOOL.ROOT.Items[key];
                if (string.IsNullOrEmpty(item.prefab_name))
                {
                    continue;
                }

                // Names are not deduplicated. Repeated names are handled by LoadRequest, as
                // described above.
                prefabNameList.Add(item.prefab_name);
            }

            //宝箱は別途prefabを所有している
            for(int i=0; i<CollectDropItems.treasure_box_prefab.Length; i++)
            {
                string prefabName = CollectDropItems.treasure_box_prefab[i];
                prefabNameList.Add(prefabName);
            }

            //お金アイテム
            prefabNameList.Add(CollectDropItems.porch_prefab);

            for (int i = 0; i < prefabNameList.Count; i++ )
            {
                string prefabName = prefabNameList[i];

                // Drop items use High frequency, so a used-up pool refills fastest: up to 4
                // instances every 3 frames.
                Coroutine cor = StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.DropItem,DropItemPrefabPath + prefabName + ".prefab", null, 4, PreCacheFrequencyType.High), true));
                coroutineList.Add(cor);
            }

            // Ends only after every hit-effect and drop-item load has finished.
            foreach (var c in coroutineList)
            {
                yield return c;
            }
        }
    }
}
