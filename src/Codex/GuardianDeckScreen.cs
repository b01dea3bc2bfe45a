/*
 * Runs a Unity screen for viewing and editing guardian decks across five horizontally snapping
 * pages. BeforeInitializeScreen loads sprite sheets, picks the starting deck, builds the deck
 * pages, collects the column cells and wires their click and long-press events. InitializeScreen
 * watches the scroll page index. Each page change updates the paging UI and reruns
 * resetDeckGuardian, which rebuilds the 3D guardian models for that deck. Models come from a
 * prefab cache that GuardianLoad fills asynchronously. A guardian whose prefab is not yet cached
 * waits on the cache's add events through pageWatchers, which every reset clears.
 */
using UnityEngine;
using UnityEngine.ScreenManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using DG.Tweening;
using System;
using CONSTPARAM;
using UnityEngine.UI;
using Codex.Operation;


namespace Codex
{

    public class GuardianDeckScreen : ScreenBase
    {
        [SerializeField] GameObject deckCameraRes;

        [SerializeField] GameObject guardianLight1;
        [SerializeField] GameObject guardianLight2;

        [SerializeField] RenderTexture gTexture1;
        [SerializeField] RenderTexture gTexture2;
        [SerializeField] RenderTexture gTexture3;
        [SerializeField] RenderTexture gTexture4;
        /// <summary>
        /// Built lazily in resetDeckGuardian from the four textures and indexed by slot, so a slot
        /// index must stay below 4.
        /// </summary>
        RenderTexture[] decks;


        [SerializeField]ScrollRectSnap scrollViewSnap;

        [SerializeField] Text currentIndexText;

        [SerializeField] GameObject pagingContainer;
        [SerializeField] GameObject pagingLayer;

        [SerializeField] Button leftArrow;
        [SerializeField] Button rightArrow;

        [SerializeField] Button resetButton;

        [SerializeField] Sprite emptySprite;
        [SerializeField] Sprite selectSprite;


        [SerializeField] PagingFotterView pagingFotter;

        [SerializeField] GameObject deckSetRes;

        /// <summary>
        /// Zero-based page index; user deck numbers are one-based, hence the +1 passed to getDeck
        /// and deckIndex.
        /// </summary>
        int currentDeckIndex;
        /// <summary>
        /// Emits whether the current deck's first three slots are all filled; completed in
        /// OnDestroy.
        /// </summary>
        Subject<bool> deckOk = new Subject<bool>();

        [SerializeField, ReadOnly]
        int deckSize;

        GuardianDeckCell[] columnList;
        PlayerGuardianInfo[] deckSet;

        /// <summary>
        /// Loaded 3D prefabs keyed by prefab3d name; being reactive lets waiting guardians react
        /// when their prefab is added.
        /// </summary>
        ReactiveDictionary<string, GameObject> prefabCache = new ReactiveDictionary<string, GameObject>();
        /// <summary>
        /// Holds the cache-add waits for the page being shown, so clearing it stops a previous page
        /// from spawning models.
        /// </summary>
        CompositeDisposable pageWatchers = new CompositeDisposable();
        /// <summary>
        /// Keys whose asset load is in flight, so GuardianLoad does not start a second load for
        /// them.
        /// </summary>
        HashSet<string> loadingPrefabs = new HashSet<string>();

        [SerializeField]ToggleGroup guardianToggleGroup;
        [SerializeField]Toggle[] selectGuardianToggles;

        [SerializeField]Button csvSaveButton;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            var haves = DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT);

            //画像スプライトロード
            var task1 = SpriteLoader.LoadSpriteSheets(haves.Select(p => p.sd.TpsheetIcon()), this);


            var taks3 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);

            // Both sprite loads must finish before any UI below is built.
            yield return Observable.WhenAll(task1, taks3).StartAsCoroutine();

            scrollViewSnap.content.anchoredPosition = Vector2.zero;
            // Defaults to the user's saved deck; an int argument overrides both this and the
            // scroll page, e.g. argument 2 opens the third deck.
            currentDeckIndex = UserData.deckIndex - 1;
            if(Argument!=null)
            {
                var arg = Argument as int?;
                if(arg.HasValue)
                {
                    scrollViewSnap.hIndex.Value = arg.Value;
                    currentDeckIndex = arg.Value;
                }
            }
            Add3DObject(guardianLight1);
            Add3DObject(guardianLight2);

            deckSize = UserData.FormationMax();
            scrollViewSnap.InitPageNum(5, 1);
            scrollViewSnap.forcePositionUpdate = true;


            // Adds four deck-set pages to the paging container.
            for (var i = 0; i < 4; i++)
                pagingContainer.Add(deckSetRes);

            // The cells' order here becomes their cell index; Create3dGuardian addresses them as
            // currentDeckIndex * 4 + slot, so four cells per page are expected.
            columnList = this.gameObject
                .Descendants()
                .Where(go => go.name.StartsWith("Column"))
                .OfComponent<GuardianDeckCell>() 
                .ToArray();

            for (var i = 0; i < columnList.Length; i++)
                columnList[i].SetCellIndex(i);


            //
            // イベント登録
            //
            columnList.Select(cell => cell.onClickDeckList())
                .Merge()
                .Do(deckList =>
                {
                    // A click re-enables scrolling and hands the list the one-based deck number
                    // and this screen.
                    scrollViewSnap.SetInputEnable(true);
                    deckList.deckIndex = currentDeckIndex + 1;
                    deckList.deckScreen = this.gameObject.GetComponent<GuardianDeckScreen>();

                    return;
                })
                .Subscribe()
                .AddTo(this);

            // FirstOrDefault takes one long press and pushes the detail screen. RepeatUntilDestroy
            // resubscribes only after that push completes, so presses are handled one at a time.
            columnList.Select(cell => cell.onLongDownAsObservable())
                .Merge()
                .FirstOrDefault()
                .SelectMany(guardian =>
                {
                    return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.GUARDIAN_DETAIL, new GuardianDetailScreen.GuardianDetailSetting(guardian, false), LoadSceneMode.Single);
                })
                .RepeatUntilDestroy(this)
                .Subscribe()
                .AddTo(this);


            //
            // デッキガーディアン更新
            //
            deckSet = UserData.getDeck(currentDeckIndex + 1);

            pagingFotter.SetMaxPage(5);

            // In matching mode the play style picks which matching component is activated.
            if (DATAPOOL.ROOT.matchSetting.matchingDeck)
            {
                switch (DATAPOOL.ROOT.matchSetting.playStyle)
                {
                    case Codex.Matching.PlayStyle.Style_MultiReq:
                        SetMatchingMode();
                        break;

                    case Codex.Matching.PlayStyle.Style_MultiJoin:
                        SetMatchingJoinMode();
                        break;
                }
            }

            // The guardian toggles and save button are always hidden on this screen.
            guardianToggleGroup.gameObject.SetActive(false);
            csvSaveButton.gameObject.SetActive(false);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            var pagingPointList = pagingLayer.Children().OfComponent<Image>().ToArray();
            // ObserveEveryValueChanged polls the index every frame, so this runs only on a real
            // page change, including the initial value. pagingPointList must have at least as many
            // dots as pages.
            scrollViewSnap.hIndex
                .ObserveEveryValueChanged(value => value.Value)
                .Subscribe(value =>
                {
                    currentDeckIndex = value;
                    currentIndexText.text = (value + 1).ToString();

                    //ページング処理UI
                    foreach (var p in pagingPointList)
                        p.sprite = emptySprite;
                    pagingPointList[value].sprite = selectSprite;

                    //左右ページング処理
                    leftArrow.gameObject.SetActive(value != 0);
                    // Hides the right arrow on the last page, e.g. value 4 when there are 5 pages.
                    rightArrow.gameObject.SetActive(value + 1 != scrollViewSnap.horizontalPages);

                    //ガーディアンリセット
                    Observable.FromCoroutine(() => resetDeckGuardian())
                        .StartAsCoroutine();
                })
                .AddTo(this);

            onClickResetButton().Subscribe().AddTo(this);

            // During the tutorial, input is locked once a scroll finishes.
            scrollViewSnap.ScrollEndAsObservable()
                .Where(_=>SingletonBase<TutorialController>.Instance.isTutorial())
                .Subscribe(_ =>
                {
                    scrollViewSnap.SetInputEnable(false);
                })
                .AddTo(this);

            SingletonBase<TutorialController>.Instance.NextShow(false);

            // Menu keys are ignored when the last screen was the skip-option screen. Otherwise
            // EVENT_SELECT stores option 1 and any other key stores 2 before moving to that
            // screen.
            OnClickMenuSubject()
                .Do(key =>
                {
                    Debug.Log($"/***************************[{this.name}]" + key);
                })
                .Where(_ => !(SingletonBase<ScreenManager>.Instance.getLastScreenId == (int)CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_STORY_DIRECT_SKIP_OPTIION))
                .Subscribe(key =>
                {
                    TemporarilySaved.home_option_id = key == CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SELECT ? 
                                                                                            1 : 2;
        
                    SingletonBase<ScreenManager>.Instance.SetNextScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_STORY_DIRECT_SKIP_OPTIION, null).StartAsCoroutine();
                })
                .AddTo(gameObject);
        }

        public IEnumerator resetDeckGuardian()
        {
            // Removes the previous page's models and cameras. Objects whose names start with
            // GuardianTo2DLight are kept.
            Children3dObject().Where(g => !g.name.StartsWith("GuardianTo2DLight")).Destroy();
            pageWatchers.Clear();
            if (decks == null)
                decks = new RenderTexture[] { gTexture1, gTexture2, gTexture3, gTexture4 };

            deckSet = UserData.getDeck(currentDeckIndex + 1);

            // True only when none of the first three slots is null.
            deckOk.OnNext(!deckSet.Take(3).Any(p => p == null));

            //１番目のデッキはリセットできない
            resetButton.interactable = currentDeckIndex > 0 &&
                                       deckSet.Any(p => p != null);


            // Every formation entry is reloaded into the column with the same index.
            foreach (var p in UserData.formations().Indexed())
            {
                columnList[p.Index].unsetGuardian();
                columnList[p.Index].setGuardianInfo(p.Element);
            }

            // Guardians with a cached prefab are built now, one after another; the rest wait for
            // their prefab to be added to the cache.
            foreach (var d in deckSet.Indexed().Where(indexed => indexed.Element != null))
            {
                var Index = d.Index;
                var Element = d.Element;
                if(prefabCache.ContainsKey(Element.prefab3d))
                {
                    yield return Observable.FromCoroutine(() => Create3dGuardian(Element,prefabCache[Element.prefab3d], Index)).StartAsCoroutine();
                }
                else
                {
                    PrefabCacheObserveAdd(Element, Index);
                }
            }

            // Runs after the waits are registered, so a load finishing later still reaches its
            // waiting guardian.
            GuardianLoad();

        }

        /// <summary>
        /// Waits for the first cache addition whose key matches this guardian's prefab. If the key
        /// never arrives, the subscription lives until the page is reset or the screen is destroyed.
        /// </summary>
        void PrefabCacheObserveAdd(PlayerGuardianInfo g, int index)
        {
            prefabCache.ObserveAdd()
                        .FirstOrDefault(kvp => kvp.Key == g.prefab3d)
                        .SelectMany(kvp => Create3dGuardian(g, kvp.Value, index))
                        .Subscribe()
                        .AddTo(pageWatchers);
        }


        IEnumerator Create3dGuardian(PlayerGuardianInfo gInfo, GameObject prefab, int index)
        {
            var go = Add3DObject(prefab);
            // Spaces models 140 units apart on x, starting at 140 for slot 0.
            go.transform.position += Vector3.right * (index + 1) * 140;
            
            var camObj = go.Add(deckCameraRes);
            var guardianCam = camObj.GetComponent<ScreenGuardianCamera>();
            guardianCam.SetTargetGuardianModel(go, gInfo.sd, setting.screen_key, false);
            // Each slot's camera renders into its own texture from decks.
            camObj.GetComponent<Camera>().GetComponent<Camera>().targetTexture = decks[index];

            // For example, the second deck (index 1) at slot 2 shows cell 6.
            columnList[currentDeckIndex * 4 + index].ShowModel();
            yield break;
        }

        void GuardianLoad()
        {//存在しないデッキならcacheから破棄
            // Evicts cached prefabs that no formation uses any more. The entry is set to null
            // before it is removed.
            var keys = prefabCache.Keys;
            var formation = UserData.formations()
                                   .Where(p => p != null)
                                   .Select(p => p.prefab3d)
                                   .Distinct();

            foreach (var s in keys.Where(s => !formation.Contains(s)).ToArray()) 
            {
                prefabCache[s] = null;
                prefabCache.Remove(s);
            }
            

            // Starts loads only for prefabs that are neither cached nor loading. On completion,
            // the cache Add fires the ObserveAdd waits.
            formation.Where(p => !prefabCache.ContainsKey(p) && !loadingPrefabs.Contains(p))
                     .ToObservable()
                     .Do(p => loadingPrefabs.Add(p))
                     .SelectMany(p => AssetLoader.fromAB<GameObject>(p), (p, g) => new { p = p, g = g })
                     .Subscribe(d => { loadingPrefabs.Remove(d.p); prefabCache.Add(d.p, d.g); })
                     .AddTo(this);

        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            // Returns the scroll content to the first page position whenever the screen
            // disappears.
            scrollViewSnap.content.anchoredPosition = Vector2.zero;
        }


        /// <summary>
        /// Only one click is taken at a time. The stream re-arms after the clear-formation call and
        /// the rebuild finish, and clicks on the first deck are dropped.
        /// </summary>
        public IObservable<Unit> onClickResetButton()
        {
            return
                resetButton.OnClickAsObservableOnce()
                .Where(_ => currentDeckIndex != 0)
                .SelectMany(_ =>
                {
                    return ObservableJRpc.GuardianClearFormation(currentDeckIndex);
                })
                .SelectMany(_ =>
                {
                    var o = Observable.FromCoroutine(() => resetDeckGuardian());
                     return o;
                })
                .RepeatUntilDestroy(this);
        }

        public void SetMatchingMode()
        {
            this.GetComponent<MatchingDeckScreen>().SetActive();
        }

        public void SetMatchingJoinMode()
        {
            this.GetComponent<Codex.Matching.MatchingJoinDeckScreen>().SetActive();
        }

        protected override void OnDestroy()
        {
            // Stops pending cache waits, clears the matching flag so the next visit starts in
            // normal mode, and completes deckOk for its subscribers.
            pageWatchers.Dispose();
            prefabCache.Dispose();
            prefabCache.Clear();
            DATAPOOL.ROOT.matchSetting.matchingDeck = false;
            deckOk.OnCompleted();
            base.OnDestroy();
        }

        /// <summary>
        /// Exposes deckOk without letting callers push values into it.
        /// </summary>
        public IObservable<bool> DeckOkAsObservalbe()
        {
            return deckOk.AsObservable();
        }

    }
}
