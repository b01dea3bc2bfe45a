/*
 * Builds a menu screen whose buttons open other screens, an external page and two web-view
 * dialogs. InitializeScreen turns multi-touch off and starts a guardian thumbnail preload kept in
 * preloadCoroutineList; OnDestroy stops whatever is still listed and turns multi-touch back on.
 * BeforeInitializeScreen waits for the bridge user info and a sprite sheet before showing the
 * backup icon and wiring the buttons, and ViewWillAppear recomputes that icon each time the screen
 * appears.
 */
namespace Codex
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UniRx;
using DG.Tweening;
using UnityEngine.UI;

public class OtherScreenTop : ScreenBase
{
	[SerializeField] private Button backUpButton;
	[SerializeField] private Button helpButton;
	[SerializeField] private Button loginButton;
	[SerializeField] private Button copyButton;
	[SerializeField] private Button optionButton;
	[SerializeField] private Button KosButton;
	[SerializeField] private Button creditButton;
	[SerializeField] private Button RecommendedGameButton;
	[SerializeField] private Button ReturnTitleButton;
	[SerializeField] private Button TermsOfServiceButton;
	[SerializeField] private Button PrivacyPolicyButton;
	[SerializeField] private GameObject OtherBackUpIcon;
	[SerializeField] private Text OtherBackUpIconText;

	// プレロード中のコルーチン
	private List<UnityEngine.Coroutine> preloadCoroutineList = new List<UnityEngine.Coroutine>();

	protected override void InitializeScreen()
	{
		// マルチタップを無効化
		Input.multiTouchEnabled = false;

		base.InitializeScreen();

		// ガーディアンのサムネイルのプレロード
		StartLoad();
	}

	protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
	{
		// ブリッジ情報の取得
		var task1 = ObservableJRpc.GetBridgeUserInfo();
		var task2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);

		// WhenAll runs both requests together and resumes only after both complete, so the check
		// below runs after them.
		yield return Observable.WhenAll(task1, task2).StartAsCoroutine();

		// The icon shows only while people_get.userId and registreward_stamp are both 0;
		// CreateText receives "100" as its argument.
		if (DATAPOOL.ROOT.people_get.userId == 0 && DATAPOOL.ROOT.userdata.registreward_stamp == 0)
		{
			OtherBackUpIcon.SetActive(true);
			OtherBackUpIconText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_A_05, "100");
		}

		// SelectMany starts one transition per click, and each subscription ends with this object.
		backUpButton.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.PushScreen(79))
			.Subscribe()
			.AddTo(gameObject);
		
		helpButton.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.PushScreen(66))
			.Subscribe()
			.AddTo(this);

		loginButton.OnClickAsObservable()
			.SelectMany(_ => SetNextScreen(67))
			.Subscribe()
			.AddTo(this);
		
		copyButton.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.PushScreen(80))
			.Subscribe()
			.AddTo(gameObject);
		
		optionButton.OnClickAsObservable()
			.SelectMany(_ => SetNextScreen(68))
			.Subscribe()
			.AddTo(this);
		
		KosButton.OnClickAsObservable()
			.SelectMany(_ => SetNextScreen(69))
			.Subscribe()
			.AddTo(this);

		creditButton.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.PushScreen(81))
			.Subscribe()
			.AddTo(gameObject);

		ReturnTitleButton.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen(75))
			.Subscribe()
			.AddTo(this);

		RecommendedGameButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				Application.OpenURL(DatapoolApi.DALTALOR_BRIDGE_WEBSITE_URL);
			})
			.AddTo(this);

		TermsOfServiceButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				// The inner subscription is also tied to gameObject, so it ends with this screen.
				ObservableDialog.CreateWebView(DatapoolApi.DALTALOR_TERMS, "dialog_title120")
					.Subscribe()
					.AddTo(gameObject);
			})
			.AddTo(gameObject);

		PrivacyPolicyButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				ObservableDialog.CreateWebView(DatapoolApi.DALTALOR_POLICIES, "dialog_title121")
					.Subscribe()
					.AddTo(gameObject);
			})
			.AddTo(gameObject);
	}

	public override IEnumerator InitialRequestData()
	{
		yield break;
	}

	// スプライトの読み込みを開始する
	private void StartLoad()
	{
		// Preload runs only when counter.gd.t1 is positive; ids are every Player_guardian entry
		// whose dictionary_id equals t1, t2 or t3, so one value may match several entries.
		if (DATAPOOL.ROOT.userdata.counter.gd.t1 > 0)
		{
			var gdata = DATAPOOL.ROOT.userdata.counter.gd;
			var ids = DATAPOOL.ROOT.Player_guardian.Values
				.Where(g => (g.dictionary_id == gdata.t1 || g.dictionary_id == gdata.t2 || g.dictionary_id == gdata.t3))
				.Select(v => v.ID)
				.ToArray();
			var coroutine = ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(ids, GuardianThumnailType.Icon, this)
				.StartAsCoroutine();
			// Kept so OnDestroy can stop the load if the screen goes away first.
			preloadCoroutineList.Add(coroutine);
		}

		// プレロードが終了したかチェック
		StartCoroutine(CheckPreloadDone());
	}

	// プレロードが終了したかチェック
	private IEnumerator CheckPreloadDone()
	{
		// Waits on each preload in turn, then empties the list; with no preload the list is
		// cleared at once.
		foreach (var c in preloadCoroutineList)
		{
			yield return c;
		}

		preloadCoroutineList.Clear();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// CheckPreloadDone clears the list once all loads finish, so only loads still running are
		// stopped here.
		foreach (var coroutine in preloadCoroutineList)
		{
			StopCoroutine(coroutine);
		}
		preloadCoroutineList.Clear();
		
		// マルチタップを有効化
		Input.multiTouchEnabled = true;
	}

	public override void ViewWillAppear()
	{
		base.ViewWillAppear();

		// Same condition as in BeforeInitializeScreen, so the icon follows the current values on
		// every appearance.
		OtherBackUpIcon.SetActive(DATAPOOL.ROOT.people_get.userId == 0 && DATAPOOL.ROOT.userdata.registreward_stamp == 0);
	}
}
}
