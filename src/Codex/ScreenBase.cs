using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Unity.Linq;
using DG.Tweening;

namespace Codex
{
	/// <summary>
	/// Base of every screen and dialog. ScreenManager drives the lifecycle:
	/// Argument/setting are set, AwakeAsObservable runs, InitialRequestData starts as a coroutine while
	/// PrepareAsync runs BeforeInitializeScreen; InitializeScreen runs once InitialRequestData has
	/// finished (when ScreenManager fires the subject it passed to PrepareAsync), then the show
	/// animation and ViewDidAppear follow.
	/// </summary>
	public class ScreenBase : MonoBehaviour, ISpriteUser
	{
		/// <summary>What the caller handed to SetNextScreen/PushScreen/ShowDialog.</summary>
		public object Argument;

		/// <summary>The Screensetting row the screen was opened with (null for dialogs).</summary>
		public Datapool.Staticdata.Screensetting setting;

		/// <summary>Asset bundles this screen wants kept until the next screen group change.</summary>
		public List<string> UnloadPendingAssetBundleNameList = new List<string>();

		/// <summary>Menu button presses while this screen is shown (ScreenManager.SendMenuButtonAction).</summary>
		public Subject<CONSTPARAM.Screensetting.ENUM_screen_key> OnClickMenuButton = new Subject<CONSTPARAM.Screensetting.ENUM_screen_key>();

		/// <summary>Timeout in seconds for the web requests a screen makes on its own.</summary>
		protected float requestTimeoutSeconds = 10f;

		private RectTransform _rect;
		public RectTransform rect
		{
			get { return _rect != null ? _rect : (_rect = GetComponent<RectTransform>()); }
		}

		private CanvasGroup _canvasGroup;
		public CanvasGroup canvasGroup
		{
			get { return _canvasGroup != null ? _canvasGroup : (_canvasGroup = gameObject.SafeAddComponent<CanvasGroup>()); }
		}

		/// <summary>Size of the area the screen is laid out in (its parent's rect, else the display).</summary>
		public Vector2 ScreenSize
		{
			get
			{
				var parent = transform.parent as RectTransform;
				if (parent != null && parent.rect.width > 0 && parent.rect.height > 0)
				{
					return parent.rect.size;
				}
				return new Vector2(Screen.width, Screen.height);
			}
		}

		private GameObject root3D;
		private bool awaked;

		public static Camera GetDefaultCamera()
		{
			var manager = ScreenManager.Instance;
			return manager != null ? manager.DefaultCamera : Camera.main;
		}

		#region lifecycle driven by ScreenManager

		protected virtual void Awake()
		{
		}

		/// <summary>Runs managedAwake once; ScreenManager waits for it before InitialRequestData.</summary>
		public IObservable<Unit> AwakeAsObservable()
		{
			if (!awaked)
			{
				awaked = true;
				managedAwake();
			}
			return Observable.ReturnUnit();
		}

		protected virtual void managedAwake()
		{
		}

		/// <summary>Server requests the screen needs; runs as a coroutine in parallel with PrepareAsync.</summary>
		public virtual IEnumerator InitialRequestData()
		{
			yield break;
		}

		/// <summary>
		/// Runs BeforeInitializeScreen now and InitializeScreen once InitialRequestData has finished
		/// (ScreenManager fires initialRequestDataAsObservable at that point) and the screen is
		/// active (ScreenManager activates it right after), since InitializeScreen starts coroutines.
		/// </summary>
		public IObservable<Unit> PrepareAsync(Subject<Unit> initialRequestDataAsObservable)
		{
			var requestDone = initialRequestDataAsObservable.AsObservable();
			var enabled = UniRx.Triggers.ObservableComponentTriggerExtensions.OnEnableAsObservable(this);
			requestDone.First()
				.SelectMany(_ => gameObject.activeInHierarchy ? Observable.ReturnUnit() : enabled.First())
				.Subscribe(_ => InitializeScreen(), _ => { }).AddTo(this);
			return Observable.FromCoroutine(() => BeforeInitializeScreen(requestDone));
		}

		protected virtual IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}

		protected virtual void InitializeScreen()
		{
		}

		/// <summary>Called twice by ScreenManager before the show animation: with 0, then with 1.</summary>
		public void PrepareShowUIAnimation(float alpha)
		{
			canvasGroup.alpha = alpha;
		}

		public virtual IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type = CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
		{
			gameObject.SetActive(true);
			IObservable<Unit> anim;
			if (type == CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
			{
				anim = SlideShowAnimationAsync(ScreenManager.ScreenShowAnimationTime, canvasGroup);
			}
			else
			{
				// A fade shows the screen at once: its own show step (a board builds its map there) takes no time.
				anim = SlideShowAnimationAsync(0f, canvasGroup);
			}
			return anim.DefaultIfEmpty(Unit.Default).Last().Do(_ => ScreenAnimated());
		}

		public virtual IObservable<Unit> HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type = CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
		{
			if (type == CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
			{
				return SlideHideAnimationAsync(ScreenManager.ScreenHideAnimationTime, canvasGroup);
			}
			return Observable.ReturnUnit();
		}

		/// <summary>Default slide-in: the screen fades in while moving from an eighth of its width to its place.</summary>
		protected virtual IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 0f;
			var seq = DOTween.Sequence();
			seq.Append(canvasGroup.DOFade(1f, time).SetEase(Ease.OutQuad));
			if (rect != null)
			{
				float endX = rect.anchoredPosition.x;
				rect.SetAnchoredPosX(endX + ScreenSize.x / 8f);
				seq.Join(rect.DOAnchorPosX(endX, time, false).SetEase(Ease.OutQuad));
			}
			return seq.onCompleteAsObservable().AsUnitObservable();
		}

		/// <summary>Default slide-out: the screen fades out.</summary>
		protected virtual IObservable<Unit> SlideHideAnimationAsync(float time, CanvasGroup canvasGroup)
		{
			return canvasGroup.DOFade(0f, time).SetEase(Ease.OutQuad).onCompleteAsObservable().AsUnitObservable();
		}

		/// <summary>Called when the show animation has finished.</summary>
		protected virtual void ScreenAnimated()
		{
		}

		/// <summary>
		/// Called when a pushed screen above this one is gone: the screen is shown again at full
		/// alpha, which its hide animation took (a screen whose own show animation sets none keeps it).
		/// </summary>
		public virtual void ViewWillAppear()
		{
			canvasGroup.alpha = 1f;
		}

		public virtual void ViewDidAppear()
		{
		}

		public virtual void ViewDidDisappear()
		{
		}

		/// <summary>The back key closed a dialog shown over this screen.</summary>
		public virtual void ViewWillDisapearDialog()
		{
		}

		/// <summary>ScreenManager is leaving this screen by going back.</summary>
		public virtual void onBackPressed()
		{
		}

		/// <summary>The back key was pressed where ScreenManager has no back route of its own.</summary>
		public virtual void OnBackKeyPressed()
		{
		}

		/// <summary>A new screen is about to be set over this one.</summary>
		public virtual IEnumerator ScreenSetAwake()
		{
			yield break;
		}

		/// <summary>A screen is about to be pushed over this one.</summary>
		public virtual IEnumerator ScreenPushAwake()
		{
			yield break;
		}

		/// <summary>The debug "aising" run asks the screen to act on its own.</summary>
		public virtual void AisingAction()
		{
		}

		/// <summary>ScreenManager is about to destroy the screen.</summary>
		public virtual void OnReleaseResources()
		{
			if (root3D != null)
			{
				UnityEngine.Object.Destroy(root3D);
				root3D = null;
			}
		}

		protected virtual void OnDestroy()
		{
			OnClickMenuButton.OnCompleted();
			if (root3D != null)
			{
				UnityEngine.Object.Destroy(root3D);
				root3D = null;
			}
		}

		#endregion

		#region helpers for subclasses

		public IObservable<CONSTPARAM.Screensetting.ENUM_screen_key> OnClickMenuSubject()
		{
			return OnClickMenuButton.AsObservable();
		}

		public IObservable<GameObject> SetNextScreen(int screenId, object arg = null)
		{
			return ScreenManager.Instance.SetNextScreen(screenId, arg);
		}

		public IObservable<GameObject> ShowDialog(GameObject dialogRes, object arg = null, bool closeDialog = false)
		{
			return ScreenManager.Instance.ShowDialog(dialogRes, arg, closeDialog);
		}

		/// <summary>true blocks every touch on the screen, false lets them through again.</summary>
		public void TouchEventKill(bool isKill)
		{
			canvasGroup.blocksRaycasts = !isKill;
			canvasGroup.interactable = !isKill;
		}

		/// <summary>
		/// Starts a coroutine that ends when the source completes (or fails). It runs on the main-thread
		/// dispatcher, as a screen is still inactive while it prepares.
		/// </summary>
		public Coroutine StartCoroutineAsObservable<T>(IObservable<T> source)
		{
			return MainThreadDispatcher.StartCoroutine(WaitObservable(source, null));
		}

		/// <summary>As above, handing each value to onNext.</summary>
		public Coroutine StartCoroutineAsObservable<T>(IObservable<T> source, Action<T> onNext)
		{
			return MainThreadDispatcher.StartCoroutine(WaitObservable(source, onNext));
		}

		private IEnumerator WaitObservable<T>(IObservable<T> source, Action<T> onNext)
		{
			bool done = false;
			var subscription = source.Subscribe(
				x =>
				{
					if (onNext != null)
					{
						onNext(x);
					}
				},
				ex =>
				{
					CodexUtil.ELog(name + " : " + ex);
					done = true;
				},
				() => done = true);
			while (!done)
			{
				yield return null;
			}
			subscription.Dispose();
		}

		/// <summary>Instantiates a 3D object owned by this screen (outside the canvas); destroyed with the screen.</summary>
		public GameObject Add3DObject(GameObject res)
		{
			if (res == null)
			{
				return null;
			}
			if (root3D == null)
			{
				root3D = new GameObject(name + "_3D");
			}
			var obj = UnityEngine.Object.Instantiate(res) as GameObject;
			obj.name = res.name;
			obj.transform.SetParent(root3D.transform, false);
			return obj;
		}

		public IEnumerable<GameObject> Children3dObject()
		{
			if (root3D == null)
			{
				return Enumerable.Empty<GameObject>();
			}
			return root3D.Children().ToArray();
		}

		/// <summary>Plays the opening effects the screen queued; screens without any finish at once.</summary>
		public virtual IObservable<Unit> NewOpenSequence()
		{
			return Observable.ReturnUnit();
		}

		#endregion
	}
}
