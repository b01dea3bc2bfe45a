using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using UniRx;
using UniRx.Triggers;

using DG.Tweening;
using Linq = System.Linq.Enumerable;
using System.Collections;
using Unity.Linq;


#if UNITY_EDITOR
using UnityEditor;

#endif

namespace Codex
{
	public class ScreenManager : SingletonBase<ScreenManager>, ISpriteUser
	{
		/// <summary>Screen keys (Screensetting.screen_key) reached by name.</summary>
		public static class Screen
		{
			/// <summary>The room a guest joins (MatchingReceptionScreen); MatchingJoinDeckScreen pushes it directly when no password is needed.</summary>
			public const int MatchingJoiningOrderScreen = 43;
		}

		[SerializeField] private Image fadeScreen;
		[SerializeField] private LoadingTips LoadingTips;
		[SerializeField] private GameObject homeInstance;
        public Camera DefaultCamera;
        [SerializeField]
		private LoadingStaticDataView LoadingStaticDataView;

		private GameObject currentScreen;
		public ScreenBase CurrentScreen
		{
			get
			{
				return currentScreen == null ? null : currentScreen.GetComponent<ScreenBase>();
			}
		}
		public ScreenEffectBase screenEffect;
		public int GuardianScreenKey;
        

		// ====Dialog関連 ====
		[SerializeField] private Image dialogBackgroud;
		#region fields
		//ダイアログのスタック
		private Stack<GameObject> dialogStack = new Stack<GameObject>();
		private LoadSceneMode screenMode;

		#endregion

		public GameObject canvasObject;

		// キャッシュ用
		private Canvas _cacheCanvas;
		public Canvas CachedCanvas
		{
			get { return _cacheCanvas ?? (_cacheCanvas = canvasObject.GetComponent<Canvas>()); }
		}


		private CanvasScaler _cacheCanvasScaler;
		public CanvasScaler CachedCanvasScaler
		{
			get { return _cacheCanvasScaler ?? (_cacheCanvasScaler = canvasObject.GetComponent<CanvasScaler>()); }
		}

		private CanvasGroup cGroup;
		public CanvasGroup CachedCanvasGroup
		{
			get { return cGroup ?? (cGroup = canvasObject.SafeAddComponent<CanvasGroup>()); }
		}

		[SerializeField]
		private GameObject effectBackViewRes;

		[SerializeField]
		Touch3DController touch3DController;

		[SerializeField]
		private GameObject TapEffectRes;

		public IObservable<Vector2> onDragAsObservable()
		{
			return touch3DController.OnDragAsObservable();
		}
		public IObservable<Vector2> onPointerDownAsObservable()
		{
			return touch3DController.OnPointerDownAsObservable();
		}


		Dictionary<int, Datapool.Staticdata.Screensetting> screenSettings;
		public void SetScreenSetting()
		{
			this.screenSettings = DATAPOOL.ROOT.Screensetting.ToDictionary(
                t => t.Value.screen_key,
				t => t.Value);
		}

		public int getLastScreenId
		{
			get
			{
				var lastScreenSetting = screenHistory.LastOrDefault();
				return lastScreenSetting != null ? lastScreenSetting.screen_key : 0;
			}
		}

		public int LastPushScreenId;

		public bool IsScreenPushed
		{
			get
			{
				return pushScreenHistory.Count != 0;
			}
		}


		//一つ前に開いていたスクリーン情報
		[SerializeField]
		private List<Datapool.Staticdata.Screensetting> screenHistory = new List<Datapool.Staticdata.Screensetting>();

		[SerializeField]
		private List<Tuple<Datapool.Staticdata.Screensetting,GameObject>> pushScreenHistory = new List<Tuple<Datapool.Staticdata.Screensetting,GameObject>>();

		private int currentScreenGroup = 5;

		public static readonly float ScreenShowAnimationTime = 0.4f;
		public static readonly float ScreenHideAnimationTime = 0.4f;

		[SerializeField] private Image backgroundImage;
		public RawImage backgroundRawImage;
		[SerializeField] private ScreenHeader header;
		[SerializeField] private ScreenMenu menu;

		[SerializeField] private ConnectingCircleController connectingView;   //通信スピナー

		public BoolReactiveProperty IsMoveScreenNow = new BoolReactiveProperty();

		private int startScreen = 75;

		[SerializeField]
		private bool isScreenInit = true;

		[SerializeField] private bool IsDisableCircle = false;

        private void Awake()
        {
            menu.gameObject.SetActive(false);
            header.gameObject.SetActive(false);
        }
        public void UpdateBadge()
        {
            menu.UpdateBadge();
        }
        IEnumerator Start()
		{
			CodexUtil.DLog("screensetting = " + DATAPOOL.ROOT.Screensetting);
			DATAPOOL.ROOT.Screensetting = jsonrpc_client.requestJsonSync<Datapool.Staticdata.Screensetting>("Screensetting");
			SetScreenSetting();


			//ダイアログの背景は非表示にする
			dialogBackgroud.enabled = false;

            //タップ/クリックエフェクトを出す用コンポーネントを仕込み
            dialogBackgroud.gameObject.SafeAddComponent<ObservableEventTrigger>();

			RegisterTapEffect();
            header.onClickBackButton()
				.ThrottleFirst(TimeSpan.FromMilliseconds(100))
				.Where(_ => currentScreen.GetComponent<ScreenBase>().setting.IsBackKey())
				.Subscribe(_ => 
				{
					OnBackPressed();
				})
				.AddTo(gameObject);


           
            //最初の画面はTOPから
            if (isScreenInit)
            {
                SetNextScreen(startScreen).Subscribe().AddTo(gameObject);
            }
            yield break;
		}
		public void SetBGRawImage(Texture tex = null,bool isEnable = false)
		{
			if (isEnable)
			{
				backgroundImage.color = Color.black;
				backgroundRawImage.texture = tex;
				CodexUtil.DLog(string.Format("SetBGRawImage:: TRUE"));
				backgroundRawImage.enabled = true;
			}
			else
			{
				backgroundRawImage.enabled = false;
				backgroundImage.color = Color.white;
			}

		} 

		/// <summary>
		/// 表示されてるダイアログを閉じます isAll trueなら全部閉じる
		/// </summary>
		public void CloseDialog(bool isAll = false)
		{
			Observable.FromCoroutine(() => CloseDialogCore(isAll))
				.Subscribe()
				.AddTo(gameObject);
		}
		
		IEnumerator CloseDialogCore(bool isAll)
		{
			SmartBeat.SmartBeat.leaveBreadcrumb("[CloseDialogCore] isAll"+isAll);
			if (dialogStack.Count == 0) 
				yield break;

			if (isAll) {
				CloseAllDialog();
			}
			else
			{
				CodexUtil.DLog("closeDialog");
				GameObject screenObj = null;

				screenObj = dialogStack.Pop();
				screenObj.Destroy();
				screenObj = null;

				

				
				try
				{
					GameObject peeked = dialogStack.Peek();
					dialogBackgroud.gameObject.MoveToAfterSelf(peeked);
				}
				catch (InvalidOperationException) //dialogstackが空かどうかの例外
				{
					dialogBackgroud.enabled = false;
				}
				finally
				{

				}

			}
		}


		//ダイアログのスタックに積まれるタイミングで消しておかないかんかもしれません
		private void CloseAllDialog()
		{
			while (dialogStack.Count() > 0)
			{
				CloseDialog();
			}
			
		}

        public void UpdateHeaderStatus()
        {
           header.UpdateContents();
        }

		public void UpdateHeaderStatusCointNum()
		{
			header.UpdateCoinNum();
		}

		public IObservable<Unit> ShowScreenEffect(string assetName, object param = null,Action onAnimationEnd = null)
		{
			var blackEffect = gameObject.AddAfterSelf(effectBackViewRes, TransformCloneType.KeepOriginal);


			var blackFade =  blackEffect.GetComponent<Image>().DOFade(0.5f,0.5f).onCompleteAsObservable().AsUnitObservable();
			GameObject effectRes = null;

			var screenRes = AssetLoader.loadPrefab(assetName)
				.ForEachAsync(prefab =>
				{
					effectRes = prefab;
				});

			return Observable.WhenAll(blackFade,screenRes)
				               .SelectMany(_ => {

									var obj = blackEffect.Add(effectRes, TransformCloneType.KeepOriginal);

									ScreenEffectBase effect = obj.GetComponent<ScreenEffectBase>();

									if (effect == null)
									{
										return Observable.Throw<Unit>(new Exception("not found screenEffectBase Component"));
									}

									effect.Argument = param;
									return effect.onAnimationEnd();
								})
								.SelectMany(_ =>{
									if(onAnimationEnd != null)
									{
										onAnimationEnd();
									}

									return blackEffect.SafeAddComponent<CanvasGroup>().DOFade(0.5f,0.7f).onCompleteAsObservable();
								})
								.ForEachAsync(_ => {
									blackEffect.Destroy();
								}
					);

		}

		public IObservable<GameObject> ShowDialog(string assetName, object arg = null, bool closeDialog = false)
		{
			dialogBackgroud.enabled = true;
			return AssetLoader.loadPrefab(assetName)
					.SelectMany(dialogRes =>{
						return ShowDialog(dialogRes,arg,closeDialog);
					});
		}

		public IObservable<GameObject> ShowDialog(GameObject dialogRes, object arg = null, bool closeDialog = false, bool isScaleTween = true)
		{
			if (closeDialog) {
				CloseDialog();
			}

			dialogBackgroud.enabled = true;

			var stream = Observable.FromCoroutine<GameObject>(observer => ShowDialogCore(observer,dialogRes, arg, isScaleTween));
			if (closeDialog) {
				// The close destroys the dialog that asked, whose subscriptions end with it: the new
				// dialog is shown at once, and the caller's subscription only watches it.
				var shown = new ReplaySubject<GameObject>();
				stream.Subscribe(shown);
				stream = shown;
			}

			return stream.CatchIgnore((System.Exception ex) =>
			{
				CodexUtil.ELog("showdialog exception " + ex.Message);
				ScreenManager.Instance.CloseDialog();
			});
		}
		

		/// <summary>
		/// ダイアログを表示する
		/// </summary>
		IEnumerator ShowDialogCore(IObserver<GameObject> observer, GameObject res, object arg, bool isScaleTween)
		{
			fadeScreen.enabled = true;

			if (res == null)
			{
				fadeScreen.enabled = false;

				observer.OnError(new System.NullReferenceException("dialogRes is null"));

				yield break;
			}

			SmartBeat.SmartBeat.leaveBreadcrumb("[ShowDialogCore]"+res.name);
			

			var last = dialogStack.LastOrDefault();
			if (last != null)
			{
				last.MoveToAfterSelf(dialogBackgroud.gameObject);
			}

			GameObject dialog = dialogBackgroud.gameObject.AddAfterSelf(res, TransformCloneType.KeepOriginal,false);

            var screenBase = dialog.GetComponent<ScreenBase>();
            screenBase.Argument = arg;

			//ダイアログはスタックで管理
			dialogStack.Push(dialog);
			
			dialog.MoveToBeforeSelf(dialogBackgroud.gameObject); // Need To Set Block Alpha

			observer.OnNext(dialog);



			yield return screenBase.AwakeAsObservable().StartAsCoroutine();


			var initialRequestDataAsObservable = new Subject<Unit>();

			var initialRequestDataCoroutine = Observable.FromCoroutine(screenBase.InitialRequestData).StartAsCoroutine();

			yield return screenBase.PrepareAsync(initialRequestDataAsObservable).StartAsCoroutine();

			yield return initialRequestDataCoroutine;

			initialRequestDataAsObservable.OnNext(Unit.Default);
			initialRequestDataAsObservable.OnCompleted();

     		screenBase.ViewWillAppear();

			dialog.SetActive(true);

			
		
			RectTransform dialogRect = dialog.GetComponent<RectTransform>();

			if (isScaleTween) {
			var seq = DOTween.Sequence();
			dialogRect.SetScale(new Vector2(0.4f, 0.4f));
			seq.Append(dialogRect.DOScale(1f, 0.3f).SetEase(Ease.OutQuart));
			yield return seq.CompletedAsObservable().StartAsCoroutine();
			}

			screenBase.ViewDidAppear();

			fadeScreen.enabled = false;
			observer.OnCompleted();
		}


		/// <summary>
		/// 画面を遷移する
		/// 順序は
		/// 1 : アセットロード
		/// 2 : 現在表示されているダイアログを削除
		/// 3 : 現在表示されている画面の非表示アニメーション
		/// 4 : 新しい画面のリソース初期化処理(Awake,データ取得みたいな产量アクセス)
		/// 5 : 新しい画面のprepareShow(変なレイアウトにならないようにアニメーション開始地点に移動するみたいな処理)
		/// 6 : 新しい画面のshowアニメーションを開始
		/// 7 : 現在表示されている画面を削除(メモリ解放)
		/// 8 : observerのOnCompletedを呼ぶ。
		/// 本当であれば7は画面遷移の終了以前に行いたいですが、expp版で不具合起きかけてたので遷移の最後にします。
		/// 画面ごとに背景を変更する際の処理の補足
		/// pushScreenを使う場合currentScreenはpop出来る必要がある。
		/// 方法
		/// ・画面固有の背景はscreenKeyを使って画面ごとにフォルダで管理する(リソース取得処理だけの追加は必要です)
		///   例 currentScreen[backgrouds][ステータスTOP画面.jpg]
		///
		/// </summary>

		public IObservable<GameObject> PushScreen(int screenKey, object arg = null, LoadSceneMode mode = LoadSceneMode.Single)
		{
			this.screenMode = mode;
			if (this.screenMode == LoadSceneMode.Additive)
			{
				fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, 0.0f);
			}
			
			
			Datapool.Staticdata.Screensetting setting = screenSettings[screenKey];
			var patchSetting = DatapoolFinderEx.findById(DATAPOOL.ROOT.Screensetting, setting.ID);

			//スクリーンメニューのボタンのactive状態を変える処理
			if (patchSetting.screen_group != menu.currentScreen)
            {
				menu.currentScreen = patchSetting.screen_group;
				menu.ChangeMenuButton();
			}


			//Argumentで判別できなかったから
			LastPushScreenId = setting.screen_key;

			fadeScreen.enabled = true;
			Codex.SingletonBase<TutorialController>.Instance.MenuTutorial(screenKey);
			return StartScreenChange(observer => PushScreenCore(observer, setting, arg));
		}

		public void SetScreenTouchEnable(bool isEnable)
		{
			fadeScreen.enabled = isEnable;
		}

		private IEnumerator PushScreenCore(IObserver<GameObject> observer,Datapool.Staticdata.Screensetting nextSetting, object arg)
		{
			SmartBeat.SmartBeat.leaveBreadcrumb("[PushScreenCore]"+nextSetting.prefab_name);
			IsMoveScreenNow.Value = true;
			Codex.SingletonBase<DebugInfo>.Instance.ResetDependeAbLoadTimeLog();
			string transitionTimeLog = "start PushScreen\n";
			var sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			
			var swWhole = new System.Diagnostics.Stopwatch();
			swWhole.Start();

			CloseAllDialog();


			StartCoroutine(VoicePlayer.Instance.ClearAllVoice());

			

			if (currentScreen != null)
			{
				var screen = currentScreen.GetComponent<ScreenBase>();

				yield return StartCoroutine(screen.ScreenPushAwake());
			}


			GameObject pushScreenRes = null;

			var currentSetting = currentScreen.GetComponent<ScreenBase>().setting;

			var transitionType = currentSetting.TransitionType(nextSetting);

			if(screenMode == LoadSceneMode.Single)
			{
				//接続中スピナーとハンバーガ隠す
				yield return HideUIAnimation(transitionType,nextSetting).StartAsCoroutine();
				transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "HideUIAnimation done .", sw);


				//現在の画面を非表示
				currentScreen.SetActive(false);

				//事前にロードしているBGに切り替え
				yield return loadBackgroundAsync(nextSetting.BgPath()).StartAsCoroutine();
			}
			HideScreenUI();
			SetBGRawImage(null);
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "HideScreenUI done .", sw);

			

			Codex.ApplicationManager.SetTargetFrameRate(Codex.ApplicationManager.FrameRateState.Loading);
			//新しい画面
			if (nextSetting.from_load == 1)
			{
				var oldScreenBase = currentScreen.GetComponent<ScreenBase>();
				yield return AssetLoader.fromAB<GameObject>(nextSetting.PrefabName()).Do(result =>
					{
						pushScreenRes = result;
					}).StartAsCoroutine();
			}
			else if (nextSetting.from_load == 2)
			{
				yield return AssetLoader.fromRes<GameObject>(nextSetting.PrefabName()).Do(result =>
				{
					pushScreenRes = result;
				}).StartAsCoroutine();
			}
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "load Next Screen done "+nextSetting.PrefabName(), sw);
			Codex.ApplicationManager.SetTargetFrameRate(Codex.ApplicationManager.FrameRateState.Normal);
			

			pushScreenHistory.Add(Tuple.Create(currentSetting,currentScreen));

			currentScreen = currentScreen.AddAfterSelf(pushScreenRes, TransformCloneType.KeepOriginal, false);

			
			ScreenBase screenBase = currentScreen.GetComponent<ScreenBase>();

			if (screenBase == null)
			{
				CodexUtil.ELog("ScreenBaseNotFound. " + currentScreen.name);
				IsMoveScreenNow.Value = false;
				yield break;
			}

			screenBase.Argument = arg;
			screenBase.setting = nextSetting;

			observer.OnNext(currentScreen);


			//awakeは本当はコレを使って派生先のAwakeを呼ぶに定めたい
			yield return screenBase.AwakeAsObservable().StartAsCoroutine();

			//InitialRequestDataが終わったよ~ってコールバック用subject
			var initialRequestDataAsObservable = new Subject<Unit>();

			//notify実行
			var initialRequestDataCoroutine = StartCoroutine(screenBase.InitialRequestData());


			yield return screenBase.PrepareAsync(initialRequestDataAsObservable).StartAsCoroutine();

			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "PrepareAsync done .", sw);

			if(screenMode == LoadSceneMode.Single)
			{
				screenBase.PrepareShowUIAnimation(0.0f);
			}
			
			FadeInBgAsync(transitionType).StartAsCoroutine();


			if(screenMode == LoadSceneMode.Single)
			{
				screenBase.PrepareShowUIAnimation(1.0f);
			}
			

			yield return initialRequestDataCoroutine;
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "initialRequestDataCoroutine done", sw);

			

			//completeeを投げる
			initialRequestDataAsObservable.OnNext(Unit.Default);
			initialRequestDataAsObservable.OnCompleted();

			ScreenCommonSetting(nextSetting);
			
			yield return ShowUIAnimation(transitionType).StartAsCoroutine();
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "ShowUIAnimation done ", sw);

			ShowScreenUI();

			observer.OnCompleted();
			fadeScreen.enabled = false;

			IsMoveScreenNow.Value = false;
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, screenBase.name +" 合計遷移時間", swWhole);
			Codex.SingletonBase<DebugInfo>.Instance.AddScreenTransitionTimeLog(transitionTimeLog, Color.green);
			Codex.SingletonBase<DebugInfo>.Instance.OutputScreenTransitionTimeLog();
		}

		public void PopLastPushHistory()
		{
			if(pushScreenHistory.Count > 1)
			{
				var last = pushScreenHistory.PopLast();
				last.Item2.Destroy();
			}
		}

		public void ClearPushHistory()
		{
			while (pushScreenHistory.Count > 0)
			{
				var last = pushScreenHistory.PopLast();
				last.Item2.Destroy();
			}
			pushScreenHistory.Clear();
		}
		string CreateScreenTransitionTimeLog(Datapool.Staticdata.Screensetting nextScreen, string msg,System.Diagnostics.Stopwatch sw)
		{
			var timelog =  msg +":"+ CodexUtil.OutputElapsedMillSecAndReset(sw)+"ms\n";
			return timelog;
		}

		private void OnDestroy()
		{
			base.OnDestroy();
		}

		private void UpdateUnloadPendingAssetBundle(int oldScreenGroup, List<string> oldScreenUnloadPendingABlist, Datapool.Staticdata.Screensetting nextScreenSetting,bool withUnload)
		{
			//遷移先のAssetbundleは遷移元のアンロード予定のリストから外しておく
			var abDownloader = AssetBundleDownloader.GetDownLoader();
			var assetName =  nextScreenSetting.PrefabName() + ".unity3d";
			
			var dependAllAssetBundles = new List<string>();
			abDownloader.SearchDependedAllAssetBundles(assetName,dependAllAssetBundles);
			
			//依存関係min pending
			var unloadPendingAbList = oldScreenUnloadPendingABlist.Where(dependAllAssetBundles.Contains).Distinct().ToList();
			
			foreach(var name in unloadPendingAbList)
			{
				abDownloader.LoadedABManager.AddUnloadPendingABName(name);
			}
			
			int nextScreenGroup = nextScreenSetting.screen_group;
			bool isOldAbTopBar = oldScreenGroup == 7;
			bool isNextAbTopBar = nextScreenGroup == 7;
			bool isUnloadNextAb = oldScreenGroup != nextScreenGroup;
			
			//アンロードしない条件
			//withUnload == trueであること
			//isOldAbTopBar == falseであること
			//isNewAbTopBar == falseであること
			if (withUnload && !isOldAbTopBar && !isNextAbTopBar)
			{
				if (isUnloadNextAb)
				{
					var unloadPendingList = abDownloader.LoadedABManager.GetUnloadPendingABNameArray();
					
					//load requestが残っているリソースのABについては問答無用でアンロードしない
					var removeList = unloadPendingList
						.Where(x => !unloadPendingAbList.Contains(x))
						.Where(x => !abDownloader.IsStillInLoadRequest(x))
						.Where(x => !highUseAssetBundleNames.Contains(x)).ToArray();

					foreach (var r in removeList)
					{
						abDownloader.LoadedABManager.RemoveUnloadPendingABName(r);

					}
				}
			}
		}

		//実処理・遷移履歴を一つ戻す。履歴がなければ今の画面のまま変更しない
		IEnumerator backScreenCore()
		{
			SmartBeat.SmartBeat.leaveBreadcrumb("[backScreenCore]");
			bool isBackHome = true;
			
			fadeScreen.enabled = true;
			if(screenMode == LoadSceneMode.Additive)
			{
				fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, 0.0f);
			}
			
			SingletonBase<ScreenManager>.Instance.CloseDialog(isAll:true);

			if(pushScreenHistory.Count > 0)
			{
				isBackHome = false;
				var screen = currentScreen.GetComponent<ScreenBase>();

				screen.onBackPressed();

				var lastPushedSetting = pushScreenHistory.PopLast();

				var transitionType = screen.setting.TransitionType(lastPushedSetting.Item1);


				if(screenMode == LoadSceneMode.Single)
				{
					//接続中スピナーとハンバーガ隠す
					yield return HideUIAnimation(transitionType,lastPushedSetting.Item1).StartAsCoroutine();
					yield return loadBackgroundAsync(lastPushedSetting.Item1.BgPath()).StartAsCoroutine();
				}
				
				HideScreenUI();
				screen.OnReleaseResources();
				screen = null;
				currentScreen.Destroy();

				yield return null;
				currentScreen = null;
				System.GC.Collect();
				yield return Resources.UnloadUnusedAssets();
				
				currentScreen = lastPushedSetting.Item2;

				currentScreen.GetComponent<ScreenBase>().ViewWillAppear();
				currentScreen.SetActive(true);

				ScreenCommonSetting(lastPushedSetting.Item1);

				if(screenMode == LoadSceneMode.Single)
				{
					FadeInBgAsync(transitionType).StartAsCoroutine();
					yield return ShowUIAnimation(transitionType).StartAsCoroutine();
				}
				
				ShowScreenUI();
				fadeScreen.enabled = false;
				if(pushScreenHistory.NullOrEmpty())
				{
					//NULLになったことを教えてあげる
					LastPushScreenId = 0;
				}
				yield break;
			}
			
			if (screenHistory.Count > 1)
			{
				isBackHome = false;
				currentScreen.GetComponent<ScreenBase>().onBackPressed();
				//スタックの最後を破棄
				screenHistory.PopLast();

				//スタックの最後を取得
				var backHistoryKey = screenHistory.Last();

				CodexUtil.DLog("historyAll = "+ screenHistory.Select(setting => setting.prefab_name).toString() );

				yield return Observable.FromCoroutine<GameObject>(observer => SetNextScreenCore(observer,backHistoryKey,false,true)).StartAsCoroutine();
				
			}

			if (isBackHome)
			{
				RemoveAllHistory();

				//TOP以外なら遷移先にTOPを足してやる
				if (!screenHistory.Contains(screenSettings[49]))
				{
					screenHistory.Add(screenSettings[49]);
				}

				yield return Observable.FromCoroutine<GameObject>(observer => SetNextScreenCore(observer,null,false,true)).StartAsCoroutine();
			}

			fadeScreen.enabled = false;

		}

		
		public void OnBackPressed()
		{
			CodexUtil.DLog("OnBackPressed");
			OnBackPressAsync().Subscribe().AddTo(gameObject);
		}

		public IObservable<Unit> OnBackPressAsync()
		{
			return Observable.FromCoroutine(backScreenCore);
		}
		
		/// <summary>
		/// 画面遷移で利用する画面遷移履歴を全部消します
		/// </summary>
		public void RemoveAllHistory()
		{
			screenHistory.Clear();
		}
		
		//次に開かせたい画面が店頭にある状態で遷移履歴に登録します。そのあと同じ画面が重複する場合はそのタイミングで消します(その重複するタイミングで処理を書く)
		public void AddScreenHistory(int screenId)
		{
			Datapool.Staticdata.Screensetting setting = screenSettings[screenId];
			screenHistory.Add(setting);
		}

		public List<Datapool.Staticdata.Screensetting> ScreenHistory()
		{
			return screenHistory;
		}

		public List<Tuple<Datapool.Staticdata.Screensetting,GameObject>> PushScreenHistroy()
		{
			return pushScreenHistory;
		}

		IObservable<Unit> FadeInAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
		{
			if (type != CONSTPARAM.Screensetting.ENUM_transition_type.FADE )
				return Observable.Empty<Unit>();
		
			fadeScreen.SetAlpha(1f);
			return fadeScreen.DOFade(0.0f, 0.1f).SetEase(Ease.InQuint).onCompleteAsObservable().AsUnitObservable();
		}

		IObservable<Unit> FadeOutAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
		{
			if (type != CONSTPARAM.Screensetting.ENUM_transition_type.FADE )
				return Observable.Empty<Unit>();

			fadeScreen.SetAlpha(0f);
			return fadeScreen.DOFade(1f, 0.1f).SetEase(Ease.OutQuint).onCompleteAsObservable().AsUnitObservable();
		}

		IObservable<Unit> FadeInBgAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
		{
			if (type != CONSTPARAM.Screensetting.ENUM_transition_type.FADE )
				return Observable.Empty<Unit>();

			return backgroundImage.DOFade(1.0f, 0.1f).onCompleteAsObservable().Do(_ =>
			{
				backgroundImage.SetAlpha(1.0f);
			}).AsUnitObservable();
		}

		IObservable<Unit> FadeOutBgAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
		{
			if (type != CONSTPARAM.Screensetting.ENUM_transition_type.FADE )
				return Observable.Empty<Unit>();

			//次の画面で呼ばれるBGと切り替わるまで次に切り替わる背景を前からキャッシュしておいて半透明状態で表示する？
			return backgroundImage.DOFade(0.0f, 0.1f).onCompleteAsObservable().AsUnitObservable();
		}


		IObservable<Unit> ShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type type)
		{
			var screenBase = currentScreen.GetComponent<ScreenBase>();
			CodexUtil.DLog("show ui transition type = " + type);
			return Observable.WhenAll(
				menu.ShowAnimationAsync(type),
				screenBase.ShowAnimationAsync(type),
				header.ShowAnimationAsync(type)
			);
		}

		IObservable<Unit> HideUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type type,Datapool.Staticdata.Screensetting next)
		{
			var screenBase = currentScreen.GetComponent<ScreenBase>();

			return Observable.WhenAll(
				FadeOutBgAsync(type),
				screenBase.HideAnimationAsync(type),
				header.HideAnimationAsync(type)
			);
		}

		/// <summary>
		/// 入るときにする表示物フェード処理はここに入れてください(showアニメーションが終わった時に呼ばれます)
		/// </summary>
		void ShowScreenUI()
		{
			if (currentScreen != null)
			{
				var screenBase = currentScreen.GetComponent<ScreenBase>();
				screenBase.ViewDidAppear();
			}
			else{
				CodexUtil.ELog(string.Format("currentScreen is Null"));
			}

		}

		/// <summary>
		/// 出るときにする表示物フェード処理はここに入れてください(hideアニメーションを始める前に呼ばれます)
		/// </summary>
		void HideScreenUI()
		{
			var screenBase = currentScreen.GetComponent<ScreenBase>();
			screenBase.ViewDidDisappear();
		}

		/// <summary>
		/// 画面遷移を行います
		/// </summary>
		/// <returns>The to screen.</returns>
		/// <param name="screenId">Screen identifier.</param>
		/// <param name="arg">Argument.</param>
		public IObservable<GameObject> SetNextScreen(int screenId, object arg = null)
		{

			try
			{
				switch (screenId)
				{
					case 15:
					case 49:
					case 58:
					case 10:
					case 39:
					case 55:
					case 65:
					case 50:
						SingletonBase<ScreenManager>.Instance.RemoveAllHistory();
						break;

				}

				Datapool.Staticdata.Screensetting setting = screenSettings[screenId];

				if (setting.screen_group != menu.currentScreen && setting.screen_group != 5)
				{
					//ここで何の画面に移行するのかを判定してメニューのボタン切り替えを指示してあげる
					menu.currentScreen = setting.screen_group;
					menu.ChangeMenuButton();
				}

				screenHistory.Add(setting);
				Codex.SingletonBase<TutorialController>.Instance.MenuTutorial(screenId);
			}
			catch (Exception ex)
			{
				CodexUtil.ELog("ex = " + ex.ToString());
			}

			return StartScreenChange(observer => SetNextScreenCore(observer, arg,true,false));
		}

		/// <summary>
		/// Starts the change at once. The change destroys the screen that asked for it, whose
		/// subscriptions end with it, so the caller's subscription only watches the change and never
		/// stops it halfway.
		/// </summary>
		IObservable<GameObject> StartScreenChange(Func<IObserver<GameObject>, System.Collections.IEnumerator> core)
		{
			var change = new ReplaySubject<GameObject>();
			Observable.FromCoroutine<GameObject>(core)
				.Subscribe(change.OnNext, e => { Debug.LogException(e); change.OnError(e); }, change.OnCompleted);
			return change;
		}

		/// <summary>
		/// 次の画面の前の画面情報を消して更新します
		///参照した表示物画面に移動し、画面の最後のでは参照した画面の情報から
		///前の画面へ移動(履歴を削除しない)機能等を持たせる場合はコチラを使ってください
		/// 条件として、参照先画面の情報を変更するためstack一番したの情報を
		/// 一度消去する必要があります
		/// </summary>
		/// <returns>The to screen History.</returns>
		/// <param name="screenId">Screen identifier.</param>
		/// <param name="arg">Argument.</param>
		public IObservable<GameObject> SetNextScreenRemoveHistory(int screenId, object arg = null)
		{



			Datapool.Staticdata.Screensetting setting = screenSettings[screenId];

			screenHistory.PopLast();
			screenHistory.Add(setting);
			return StartScreenChange(observer => SetNextScreenCore(observer, arg,true,false));
		}

		public void FadeAction(float time = 0.1f, float wait = 0.0f)
		{
			fadeScreen.enabled = true;
			fadeScreen.SetAlpha(0.0f);
			fadeScreen.DOFade(1.0f, time);
			LeanTween.delayedCall(wait, () =>
			{
				LeanTween.delayedCall(time, () =>
				{
					fadeScreen.DOFade(0.0f, time);
					LeanTween.delayedCall(time, () => { fadeScreen.enabled = false;});
				});
			});
		}

		private IEnumerator SetNextScreenCore(IObserver<GameObject> observer, object arg,bool withInitialRequestData,bool forceUnloadAllDependedAB)
		{
			IsMoveScreenNow.Value = true;

			LastPushScreenId = 0;

			CodexUtil.DLog(string.Format("[ScreenHistory]::{0}",
				screenHistory.Select(
					x => (CONSTPARAM.Screensetting.ENUM_screen_key)System.Enum.ToObject(typeof(CONSTPARAM.Screensetting.ENUM_screen_key), x.screen_key)
				).ToResult()));

			Codex.SingletonBase<DebugInfo>.Instance.ResetDependeAbLoadTimeLog();
			string transitionTimeLog = "start SetNextScreen\n";
			var sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			
			var swWhole = new System.Diagnostics.Stopwatch();
			sw.Start();
			swWhole.Start();

			fadeScreen.enabled = true;

			CloseAllDialog();

			
			StartCoroutine( Codex.SingletonBase<VoicePlayer>.Instance.ClearAllVoice());
			Codex.SingletonBase<SePlayer>.Instance.Stop();
			Codex.SingletonBase<SePlayer>.Instance.ClearSeTable();

			
			CONSTPARAM.Screensetting.ENUM_transition_type transitionType = CONSTPARAM.Screensetting.ENUM_transition_type.FADE;
			

			var nextSetting = screenHistory.Last();
			CodexUtil.DLog("nextsetting = " + nextSetting);
			SmartBeat.SmartBeat.leaveBreadcrumb("[SetNextScreenCore]"+nextSetting.prefab_name);

			if (currentScreen != null)
			{
				transitionType = currentScreen.GetComponent<ScreenBase>().setting.TransitionType(nextSetting);
				GameObject screenToPreload = homeInstance != null ? homeInstance : currentScreen;

				yield return StartCoroutine(screenToPreload.GetComponent<ScreenBase>().ScreenSetAwake());

				HideUIAnimation(transitionType, nextSetting).StartAsCoroutine();
				transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "HideUIAnimation done .", sw);
			}
			

			yield return loadBackgroundAsync(nextSetting.BgPath()).StartAsCoroutine();
			SetBGRawImage(null);

			GameObject nextScreen = null;
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "UpdateCachedSetScreen done .", sw);


			int oldScreenGroup = 0;

			List<string> oldScreenUnloadPendingAbList = new List<string>();
			//古い画面の削除
			if (currentScreen != null)
			{
				currentScreen.SafeAddComponent<AutoDestroyMaterials>();
				yield return null;

				var oldScreenBase = currentScreen.GetComponent<ScreenBase>();
				oldScreenGroup = oldScreenBase.setting.screen_group;
				oldScreenUnloadPendingAbList = oldScreenBase.UnloadPendingAssetBundleNameList.ToList();

				oldScreenBase.OnReleaseResources();
				oldScreenBase = null;
				currentScreen.Destroy();
				DefaultCamera.clearFlags = CameraClearFlags.Color;
				DefaultCamera.backgroundColor = Color.black;
				currentScreen = null;

				//この処理がないと一つ前のアイコンたちが映ってしまう。たしかレンダリング待ちっぽい
				yield return null;
			}

			SpriteLoader.UnloadUnusedAssets();

			var isChangedScreenGroup = UpdateCurrentScreenGroup(nextSetting);

			AssetBundleDownloader.GetDownLoader().UnloadAllDependedAB();

			//次の画面をロード
			//すでにロード済みの場合はそのままにしておく


			if (nextScreen == null)
			{
				Codex.ApplicationManager.SetTargetFrameRate(Codex.ApplicationManager.FrameRateState.Loading);
				yield return CreateNextScreenLoadStream(
					nextSetting: nextSetting,
					oldScreenGroup: oldScreenGroup,
					oldScreenUnloadPendingAbList:oldScreenUnloadPendingAbList)
					.Do(result =>
					{
						nextScreen = gameObject.AddFirst(result, TransformCloneType.KeepOriginal, false);
					}).StartAsCoroutine();

				Codex.ApplicationManager.SetTargetFrameRate(Codex.ApplicationManager.FrameRateState.Normal);
				transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "screenLoadStream done ."+nextSetting.PrefabName(), sw);
			}
			
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "CreateScreenGameObjectClone done.", sw);

			var screenBase = nextScreen.GetComponent<ScreenBase>();
			if (screenBase == null)
			{

				CodexUtil.ELog("ScreenBaseNotFound. " + nextScreen.name);
				IsMoveScreenNow.Value = false;
				yield break;
			}

			screenBase.Argument = arg;
			screenBase.setting = nextSetting;
			//awakeは本当はコレを使って派生先のAwakeを呼ぶに定めたい
			yield return screenBase.AwakeAsObservable().StartAsCoroutine();

			//InitialRequestDataが終わったよ~ってコールバック用subject
			var initialRequestDataAsObservable = new Subject<Unit>();

			Coroutine initialRequestDataCoroutine = null;
			if (withInitialRequestData)
			{
				initialRequestDataCoroutine = StartCoroutine(screenBase.InitialRequestData());
			}

			yield return screenBase.PrepareAsync(initialRequestDataAsObservable).StartAsCoroutine();

			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "PrepareAsync done.", sw);


			yield return initialRequestDataCoroutine;
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "initialRequestDataCoroutine done.", sw);
			//completeeを投げる
			initialRequestDataAsObservable.OnNext(Unit.Default);
			initialRequestDataAsObservable.OnCompleted();
			initialRequestDataAsObservable.Dispose();
			initialRequestDataAsObservable = null;

			

			while (pushScreenHistory.Count > 0)
			{
				var last = pushScreenHistory.PopLast();
				last.Item2.Destroy();
			}
			pushScreenHistory.Clear();

            System.GC.Collect();
            yield return null;
			yield return Resources.UnloadUnusedAssets();

			


			currentScreen = nextScreen;
			if (nextSetting.screen_key == 49)//TopをHomeに登録
			{
				homeInstance = currentScreen;
			}
			else
			{
				homeInstance = null;
			}
			observer.OnNext(currentScreen);
			
			ScreenCommonSetting(nextSetting);

			// 準備ができていたらアクティブにする
			nextScreen.SetActive(true);
			screenBase.PrepareShowUIAnimation(0.0F);
			FadeInBgAsync(transitionType).StartAsCoroutine();
			screenBase.PrepareShowUIAnimation(1.0F);


			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "PrepareShowUIAnimation done.", sw);


			SetTipsView(false,nextSetting);


			yield return ShowUIAnimation(transitionType).StartAsCoroutine();

			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "ShowUIAnimation done.", sw);

			ShowScreenUI();
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "ShowScreenUI done.", sw);
			fadeScreen.enabled = false;
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "PreloadScreen done.", sw);
			observer.OnCompleted();
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, "observer.OnCompleted done.", sw);

			
			transitionTimeLog +=  CreateScreenTransitionTimeLog(nextSetting, screenBase.name +" 合計遷移時間", swWhole);
			Codex.SingletonBase<DebugInfo>.Instance.AddScreenTransitionTimeLog(transitionTimeLog, Color.green);
			Codex.SingletonBase<DebugInfo>.Instance.OutputScreenTransitionTimeLog();


			DefaultCamera.clearFlags = CameraClearFlags.Depth;
			IsMoveScreenNow.Value = false;
		}
		
		IObservable<GameObject> CreateNextScreenLoadStream(
			Datapool.Staticdata.Screensetting nextSetting,
			int oldScreenGroup,
			List<string> oldScreenUnloadPendingAbList)
		{
			CodexUtil.DLog(string.Format("CreateNextScreenLoadStream :: [nextSetting]{0}, [oldScreenGroup]{1}, [oldScreenUnloadPendingAbList]" , nextSetting, oldScreenGroup, oldScreenUnloadPendingAbList.ToResult()));
			IObservable<GameObject> loadStream = null;
			if (nextSetting.from_load == 1)
			{
				UpdateUnloadPendingAssetBundle(
					oldScreenGroup,
					oldScreenUnloadPendingAbList,
					nextSetting,
					withUnload:true
				);
				loadStream = AssetLoader.fromAB<GameObject>(nextSetting.PrefabName());
			}
			else if (nextSetting.from_load == 2)
			{
				loadStream = AssetLoader.fromRes<GameObject>(nextSetting.PrefabName());
			}
			
			return loadStream;
		}

		/// <summary>
		/// currentGroupに画面のscreenGroupを更新する
		/// </summary>
		/// <param name="next"></param>
		/// <returns></returns>
		bool UpdateCurrentScreenGroup(Datapool.Staticdata.Screensetting next)
		{
			bool isChangedScreenGroup = false;
			if (next.screen_group != currentScreenGroup && next.screen_group != 7)
			{
				//ここがtrueになるのはヘッダーメニューからヘッダーメニュー以外の画面へこちらも同じくメニューからヘッダーメニューへの場合
				string log = $"ScreenGroup is Changed. {currentScreenGroup} to {next.screen_group}";
				CodexUtil.DLog(log.Color(Color.cyan));
				isChangedScreenGroup = true;
			}
			else
			{
				isChangedScreenGroup = false;
			}
			currentScreenGroup = next.screen_group;
            return isChangedScreenGroup;
		}

		//通信中スピナー表示と非表示使用 通信終わったり失敗したりするときはこのメソッドを呼んで消すのをお忘れなく～
		public void ShowConnecting()
		{
			
			if (IsCircleCenter()  && !IsDisableCircle) {
				connectingView.Play();
			} else {
				LoadingTips.ConnectingEnable (true);
			}
		}

		public void HideConnecting()
		{
			
			if (IsCircleCenter()  && !IsDisableCircle) {
				connectingView.Stop ();
			} else {
				LoadingTips.ConnectingEnable (false);
			}
			
		}

		bool IsCircleCenter()
		{
			if (currentScreen != null) {
				switch (currentScreen.GetComponent<ScreenBase>().setting.screen_key) {
				case 10:
				case 39:
				case 50:
				case 56:
				case 76:
				case 65:
					return false;
				}
			}

			return true;
		}

		public IObservable<Unit> loadBackgroundAsync(string filename)
		{

			CodexUtil.DLog($"loadBackgroundAsync = {filename}, prev = {backgroundImage.sprite.name }");
			
			if (filename.Contains(backgroundImage.sprite.name))
			{
				return Observable.Empty<Unit>();
			}
			return AssetLoader.loadSprite(filename)
				.ForEachAsync(sp => { backgroundImage.sprite = sp;});
		}
		

		/// <summary>
		/// falseで非表示、trueで表示
		/// </summary>
		public void DrawChangeHeader(bool isDraw)
        {
			header.gameObject.SetActive(isDraw);

        }

		
		// ADVの終わったときのアニメーション + menu表示
		public IObservable<Unit> ADVShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type type = CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE,bool withMenu = true)
		{
			IObservable<Unit> menuAnim;
			if (withMenu)
				menuAnim = menu.ShowAnimationAsync(type);
			else
				menuAnim = Observable.ReturnUnit();
			
			
			return Observable.WhenAll(
				menuAnim,
				header.FadeStatus(1.0f,type),
				header.ShowAnimationAsync(type)
			);
		}

		public void HeaderInteractable(bool isActive)
        {
			header.setInteractable(isActive);
		}

		public IObservable<Unit> SlideStatusAnimation()
        {
			return header.SlideStatusAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE);
        }

		public IObservable<Unit> ADVHideUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type type = CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
		{

			return Observable.WhenAll(
				menu.HideAnimationAsync(type),
				header.FadeStatus(0.0f,type),
				header.HideAnimationAsync(type)
			);
		}

		private void ScreenCommonSetting(Datapool.Staticdata.Screensetting setting)
		{
			header.setActive(setting.isShowHeader());
			header.setBackEnable(setting.isShowBack());
			header.setStatusEnable(setting.isShowStatus());
			header.setInfomationText(setting.header_text);
			menu.Reset();
			menu.SetActive(setting.isShowMenu());
			backgroundImage.gameObject.Parent().SetActive(setting.isShowBg());
		}

		void RegisterTapEffect()
		{
			//タップエフェクト
			Observable.EveryGameObjectUpdate()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Subscribe(_ => {

				GameObject obj = CachedCanvas.gameObject.Add(TapEffectRes);
				RectTransform t = obj.GetComponent<RectTransform>();

				// マウスのポインタ座標
				Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);

				float magnification = BattleStageUtils.GetCanvasScaleRatio(CachedCanvasScaler);

				mousePos = mousePos * magnification;

				t.anchoredPosition = mousePos;

			}).AddTo(gameObject);


			//バックキー
			Observable.EveryGameObjectUpdate()
				.Where(_ => Input.GetKeyDown(KeyCode.Escape) && !fadeScreen.enabled && screenEffect == null)
				.Where(_ => !SingletonBase<TutorialController>.Instance.isTutorial())
				.Where(_ => !SingletonBase<ADVController>.Instance.IsPlayADV)
				.FirstOrDefault()
				.SelectMany(delta =>
				{
					CodexUtil.DLog("Escape Key Down !!!!!! " + dialogStack.Count + ", push =  " + pushScreenHistory.Count + ", screen = " + screenHistory.Count);
					if (currentScreen != null)
					{
						CodexUtil.DLog(", currentAdd " + currentScreen.GetComponent<ScreenBase>().setting);
					}
					else if (dialogStack.Count == 0)
					{
						return Observable.ReturnUnit();
					}

					if (dialogStack.Count > 0)
					{
						var dialog = dialogStack.Peek().GetComponent<ScreenBase>();
						SingletonBase<ScreenManager>.Instance.CloseDialog();
						dialog.onBackPressed();
						if (currentScreen != null)
						{
							currentScreen.GetComponent<ScreenBase>().ViewWillDisapearDialog();
						}
					}
					else if (menu.IsOpenMenu)
					{
						menu.CloseMenu();
					}
					else if (pushScreenHistory.Count > 0 && currentScreen.GetComponent<ScreenBase>().setting.IsBackKey())
					{
						SingletonBase<ScreenManager>.Instance.OnBackPressed();
					}
					else if (currentScreen != null && screenHistory.Count > 1 && currentScreen.GetComponent<ScreenBase>().setting.IsBackKey())
					{
						SingletonBase<ScreenManager>.Instance.OnBackPressed();
					}
					else if (dialogStack.Count() == 0 && pushScreenHistory.Count == 0 && screenHistory.Count <= 1 && currentScreen.GetComponent<ScreenBase>().setting.IsBackKey())
					{
						var setting = currentScreen.GetComponent<ScreenBase>().setting;
						if (setting.screen_key == 49)
						{
							//TOPならアプリ終了確認
							ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.APP_FINISH)
								.ForEachAsync(button =>
								{
									if (button == DialogButton.BUTTON_L)
									{
										SingletonBase<ScreenManager>.Instance.CloseDialog();
									}
									else if (button == DialogButton.BUTTON_R)
									{
										Application.Quit();
									}
								})
								.Subscribe()
								.AddTo(this);
						}
						else
						{
							SetNextScreen(49).StartAsCoroutine();
						}
					}
					else if (currentScreen != null)
					{
						currentScreen.GetComponent<ScreenBase>().OnBackKeyPressed();
					}

					return Observable.ReturnUnit();
				})
				.RepeatUntilDestroy(this)
				.Subscribe()
				.AddTo(this);

		}


		public void SetVisibleBackButton(bool visible)
		{
			header.setBackEnable(visible);
		}

		void SetTipsView(bool isActive, Datapool.Staticdata.Screensetting nextSetting)
		{
			bool isLocal = false;
			switch (nextSetting.screen_key)
			{
				case 75:
				case 76:
				case 61:
					isLocal = true;
					break;
			}
			
			SetTipsViewBlack(isActive);
		}

		public void SetTipsView(bool isActive,bool isLocal = false)
		{
			IsDisableCircle = isActive;
		}

		public void SetTipsViewBlack(bool isActive)
		{
			LoadingTips.SetBlackOutView(isActive);
			IsDisableCircle = isActive;
		}

		public void StartLoadingStaticDataView()
		{
			SetTipsViewBlack(true);
			LoadingStaticDataView.StartLoadingCount();
		}

		public void EndLoadingStaticDataView()
		{
			LoadingStaticDataView.EndLoadingCount();
		}
		
		
		/// <summary>
		/// 高頻度で使うアセット類
		/// スキル発動演出のように、使用していくたびにロード・アンロードが恐ろしく重くなる演出があるので、
		/// 使い走ったアセットは明示的にアンロードしないように機能を実装した
		/// </summary>
		private readonly CONSTPARAM.Spritesheet.ENUM_ID[] highUseSpriteSheetIds = new CONSTPARAM.Spritesheet.ENUM_ID[]
		{
			CONSTPARAM.Spritesheet.ENUM_ID.DIALOGPARTS,
			CONSTPARAM.Spritesheet.ENUM_ID.DIALOGTITLE,
			CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_COMMON,
		};
		
		/// <summary>
		/// 高頻度で使うためアンロードしないアセットバンドル名
		/// </summary>
		private List<string> highUseAssetBundleNames = new List<string>();
		
		/// <summary>
		/// 指定のtpsheetが高頻度で使うスプライトシートかどうかを返す
		/// </summary>
		/// <param name="tpsheet"></param>
		public bool IsHighUseSpriteSheet(string tpsheet)
		{
			if (DATAPOOL.ROOT.Spritesheet == null) return false;
			
			for (int i = 0; i < highUseSpriteSheetIds.Length; i++)
			{
				var idStr = ((int) highUseSpriteSheetIds[i]).ToString().ToLower();
				if (!DATAPOOL.ROOT.Spritesheet.ContainsKey(idStr)) continue;
				if (tpsheet == DATAPOOL.ROOT.Spritesheet[idStr].tpsheet.ToLower()) return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// タイトル画面の処理などに被らない場所でコールしてください
		/// </summary>
		/// <returns></returns>
		public IEnumerator LoadHighUseAssets()
		{
			if (DATAPOOL.ROOT == null || DATAPOOL.ROOT.Spritesheet == null || highUseAssetsLoaded)
			{
				CodexUtil.WLogOnDebugClient("Cancel LoadHighUseAssets");
				yield break;
			}
			
			AddHighUseAssetBundle("TT_NewRodin-DB2.ttf");
			AddHighUseAssetBundle("TT_RodinNTLG-DB2.ttf");
			
			
			var loadSpriteList = new List<IObservable<Unit>>();
			foreach (var spriteId in highUseSpriteSheetIds)
			{
				var sheet = DATAPOOL.ROOT.Spritesheet[((int) spriteId).ToString()];
				AddHighUseAssetBundle(sheet.tpsheet + ".png");
				AddHighUseAssetBundle(sheet.tpsheet + ".mat");
				loadSpriteList.Add(SpriteLoader.LoadSpriteSheet(spriteId,this));
			}
			
			yield return Observable.WhenAll(loadSpriteList).StartAsCoroutine();

			highUseAssetsLoaded = true;
		}
		
		private void AddHighUseAssetBundle(string assetName)
		{
			if (!AssetBundleDownloader.GetDownLoader().IsDownloadFromAssetBundle) return;
			
			assetName = AssetBundleDownloader.GetDownLoader().ConvertAssetFilePathToAssetName(assetName);
			var abName = AssetBundleDownloader.GetDownLoader().GetAssetBundleName(assetName);
			if (string.IsNullOrEmpty(abName))
			{
				CodexUtil.ELog($"AddHighUseAssetBundle Error {assetName}");
				return;
			}
			
			if (!highUseAssetBundleNames.Contains(abName))
			{
				highUseAssetBundleNames.Add(abName);
				AssetBundleDownloader.GetDownLoader().LoadedABManager.AddUnloadPendingABName(abName);
			}
		}

		#region ISpriteUser Support
      
		Subject<ISpriteUser> onDestroySubjectAsSpriteUser = new Subject<ISpriteUser>();
		bool highUseAssetsLoaded = false;

		public IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable()
		{
			return onDestroySubjectAsSpriteUser.AsObservable();
		}
		
		#endregion  
        public IObservable<Unit> GenerateScreenEffect(string assetName, object arg,Action OnProgress = null)
        {
            GameObject effectRes = null;
            return AssetLoader.loadPrefab(assetName)
                .ForEachAsync(prefab =>
                {
                    effectRes = prefab;
                }).SelectMany(_ => Observable.WhenAll(
                    menu.HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type.FADE),
                    header.HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type.FADE)
                )).SelectMany(_ =>
                {
                    screenEffect = canvasObject.Add(effectRes).GetComponent<ScreenEffectBase>();

                    if (screenEffect == null)
                    {
                        return Observable.Throw<Unit>(new System.Exception(string.Format("ScreenEffectBaseを継承していないオブジェクトを生成しようとしました\n [assetName] : {0}",assetName)));
                    }
                    screenEffect.transform.SetParent(dialogBackgroud.transform.parent);
                    screenEffect.transform.SetSiblingIndex(dialogBackgroud.transform.GetSiblingIndex());
                    screenEffect.Argument = arg;
                    screenEffect.AnyAction(OnProgress);
                    return screenEffect.onAnimationEnd();
                }).SelectMany(_ => ShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.FADE));
        }

        public void DestroyScreenEffect()
        {
            if (screenEffect == null)
            {
                return;
            }
            screenEffect.Destroy();
        }

        public IObservable<Unit> UpdateStatusEffect(Codex.CountUp.CountUpSetting[] setting)
        {
            return header.StatusBar.UpdateEffect(setting);
        }
        public void SendMenuButtonAction(CONSTPARAM.Screensetting.ENUM_screen_key key)
        {
            var screen = currentScreen.GetComponent<ScreenBase>();
            screen.OnClickMenuButton.OnNext(key);
        }
    }
}
