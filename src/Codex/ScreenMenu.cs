/*
 * Runs a sliding footer menu that routes button clicks to screen changes through the ScreenManager
 * singleton and keeps notification badges on the buttons current. Start wires every UniRx
 * subscription once: the menu button toggles isOpenMenu, whose changes drive OpenMenu or
 * CloseMenu, and isAnime blocks further toggles until the slide tween finishes. Most destination
 * buttons skip a click when their screen is already the last one, wait for
 * MatchingDialog.CreateMatchingDialog to emit, then start SetNextScreen and close the menu. Home,
 * event and multi share one published click stream split into two branches with opposite
 * conditions. UpdateBadge runs whenever ScreenManager.IsMoveScreenNow emits true.
 */
using UniRx;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using CONSTPARAM.Screensetting;
using UnityEngine;
using UnityEngine.UI;
using CodexMasterData;

namespace Codex
{
	/// <summary>
	/// Implements IScreenAnimation through ShowAnimationAsync and HideAnimationAsync, which tween
	/// the menu button image and toggle canvasGroup.interactable.
	/// </summary>
	public class ScreenMenu : Object2D, IScreenAnimation {

		[SerializeField] UnityEngine.UI.Button menuButton;
		[SerializeField] UnityEngine.UI.Button homeButton;
		[SerializeField] UnityEngine.UI.Button storyButton;
		[SerializeField] UnityEngine.UI.Button eventButton;
		[SerializeField] UnityEngine.UI.Button multiButton;
		[SerializeField] UnityEngine.UI.Button guardianButton;
		[SerializeField] UnityEngine.UI.Button gachaButton;
		[SerializeField] UnityEngine.UI.Button shopButton;
		[SerializeField] UnityEngine.UI.Image homeImage;
		[SerializeField] UnityEngine.UI.Image storyImage;
		[SerializeField] UnityEngine.UI.Image eventImage;
		[SerializeField] UnityEngine.UI.Image multiImage;
		[SerializeField] UnityEngine.UI.Image guardianImage;
		[SerializeField] UnityEngine.UI.Image gachaImage;
		[SerializeField] UnityEngine.UI.Image shopImage;

		/// <summary>
		/// Badge prefabs passed to SetBagde: BadgeOriginal for plain marks (event quest, shop),
		/// BadgeNumOriginal for the count on home and menu, BadgeNewOriginal for gacha and event.
		/// </summary>
		[SerializeField] GameObject BadgeOriginal;
		[SerializeField] GameObject BadgeNumOriginal;
		[SerializeField] GameObject BadgeNewOriginal;

		/// <summary>
		/// Changed by the menu button, Reset and every navigation subscription; the subscription in
		/// Start turns its changes into open or close animations.
		/// </summary>
		private BoolReactiveProperty isOpenMenu = new BoolReactiveProperty (false);
		/// <summary>
		/// True from a toggle until the slide tween completes; menu clicks are dropped while it is
		/// set, and Reset clears it.
		/// </summary>
		private bool isAnime = false;
		/// <summary>
		/// Duration in seconds of the open and close slides.
		/// </summary>
		private float animetime = 0.3f;
		public int currentScreen = (int)ENUM_screen_key.GACHA_SELECT;

		/// <summary>
		/// Count badge on the menu button, hidden while the menu opens and shown again when it
		/// closes.
		/// </summary>
		private GameObject noticeBadgeInstance;

		public bool IsOpenMenu
		{
			get { return isOpenMenu.Value; }
		}

		protected override IEnumerator Start () {

			SingletonBase<ScreenManager>.Instance.SetTipsView(false, false); // 画面遷移になるのでヒント非表示

			// Subscription lives as long as the GameObject, so badges are refreshed on each screen
			// move.
			SingletonBase<ScreenManager>.Instance.IsMoveScreenNow
				.Where(x => x == true)
				.Subscribe(_ =>
					{
						UpdateBadge();
					})
				.AddTo(gameObject);

			// メニュー
			menuButton.OnClickAsObservable()
				.Where(_ => !isAnime) //アニメーション時でなければ
				.Subscribe(_ =>
					{
						isOpenMenu.Value = !isOpenMenu.Value;
					})
				.AddTo(this);

			// ObserveEveryValueChanged polls Value each frame and emits only on change; Skip(1)
			// drops the initial false so no close animation plays on startup.
			isOpenMenu
				.ObserveEveryValueChanged(x => x.Value)
				.Skip(1)
				.Subscribe(isOpen =>
					{

						// Advances the tutorial on every toggle; the tween completion in OpenMenu
						// or CloseMenu advances it again.
						TutorialView("isOpenMenu");
						// Set before the tween starts so clicks arriving during the animation are
						// filtered out until the completion handler clears it.
						isAnime = true;

						if(isOpen)
						{
							OpenMenu();
						}
						else
						{
							CloseMenu();
						}

					})
				.AddTo(this);
			
			// ホーム
			IObservable<Unit> homeStream = homeButton
				.OnClickAsObservable()
				.Publish()
				.RefCount();
			
			// ID:49→39：リロードも戻る扱い
			// ID:49→49：リロードも戻る扱い
			homeStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId == (int)ENUM_screen_key.MATCHING_SETTING)
				.Do(_ => Debug.Log("//home--0LastPushScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.LastPushScreenId)))
				.Where(_ => SingletonBase<ScreenManager>.Instance.LastPushScreenId != 0)
				.Do(_ => Debug.Log("//home--1"))
				.Do(_ => SingletonBase<ScreenManager>.Instance.ClearPushHistory())
				.Subscribe(_ =>
					{
						// Reached only when the last screen is MATCHING_SETTING and a push history
						// exists; the history is cleared before OnBackPressed runs.
						SingletonBase<ScreenManager>.Instance.OnBackPressed();
					})
				.AddTo(this);
			// Condition is the exact opposite of the first branch, so each home click goes down
			// one branch only.
			homeStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.MATCHING_SETTING)
				.Do(_ => Debug.Log("//home--2lastScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.getLastScreenId)))
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ =>
					{
						SetTipsView(true);
						// The menu is closed as soon as the transition starts, not when it
						// finishes.
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.MATCHING_SETTING).StartAsCoroutine();
						isOpenMenu.Value = false;
					})
				.AddTo(this);

			// ストーリー
			storyButton
				.OnClickAsObservable()
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.STORY_SELECT)
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ =>
				{
					SetTipsView(true);
					// The callback runs when the transition emits; in tutorial it hides the tips
					// view again and steps the tutorial forward.
					SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.STORY_SELECT).StartAsCoroutine(obj =>
					{
						if(SingletonBase<TutorialController>.Instance.isTutorial())		// チュートリアル時はページングをオフに
						{
							SetTipsView(false);
							SingletonBase<TutorialController>.Instance.NextShow();
						}
					});
					isOpenMenu.Value = false;
				})
				.AddTo(this);

			// イベント
			IObservable<Unit> eventStream = eventButton
				.OnClickAsObservable()
				.Publish()
				.RefCount();
			
			// ID:39→49：選べる画面に戻る
			eventStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.MATCHING_SETTING || (SingletonBase<ScreenManager>.Instance.getLastScreenId==(int)ENUM_screen_key.MATCHING_SETTING && DATAPOOL.ROOT.matchSetting.matchingDeck))
				.Do(_ => Debug.Log("//event--0lastScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.getLastScreenId)))
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ =>
					{
						// Value 1 marks entry through the event button and 2 through the multi
						// button, both going to the same MATCHING_SETTING screen.
						TemporarilySaved.home_option_id = 1; 
						SetTipsView(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.MATCHING_SETTING).StartAsCoroutine();
						isOpenMenu.Value = false;
					})
				.AddTo(this);

			// ID:39→49，戻る扱い：リロードも戻る扱い
			eventStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId == (int)ENUM_screen_key.MATCHING_SETTING && !DATAPOOL.ROOT.matchSetting.matchingDeck)
				.Do(_ => Debug.Log("//event--1 LastPushScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.LastPushScreenId)))
				.Where(_ => SingletonBase<ScreenManager>.Instance.LastPushScreenId != (int)ENUM_screen_key.SELECT_GAME_MODE)
				.Subscribe(x=>
					{
						// Taken only when already on MATCHING_SETTING with matchingDeck false and
						// the last push screen is not SELECT_GAME_MODE; the first event branch
						// covers every other case.
						SingletonBase<ScreenManager>.Instance.SendMenuButtonAction(ENUM_screen_key.EVENT_SELECT);	// レガシーからのポートで使われていたのをそのまま持ってきた
					})
				.AddTo(this);


			// マチング
			IObservable<Unit> multiStream = multiButton
				.OnClickAsObservable()
				.Publish()
				.RefCount();

			// Same MATCHING_SETTING transition as home, but also records option 2 before leaving.
			multiStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.MATCHING_SETTING)
				.Do(_ => Debug.Log("//multi--0 lastScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.getLastScreenId)))
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ =>
					{
						TemporarilySaved.home_option_id = 2;
						SetTipsView(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.MATCHING_SETTING).StartAsCoroutine();
						isOpenMenu.Value = false;
					})
				.AddTo(this);

			// When already on MATCHING_SETTING, sends the search-setting action unless the last
			// push screen is MATCHING_SELECT_GAME_MODE.
			multiStream
				.Where(_ => SingletonBase<ScreenManager>.Instance.getLastScreenId == (int)ENUM_screen_key.MATCHING_SETTING)
				.Do(_ => Debug.Log("//multi--1 LastPushScreenId:" + (ENUM_screen_key)ENUM_screen_key.ToObject(typeof(ENUM_screen_key), SingletonBase<ScreenManager>.Instance.LastPushScreenId)))
				.Where(_ => SingletonBase<ScreenManager>.Instance.LastPushScreenId != (int)ENUM_screen_key.MATCHING_SELECT_GAME_MODE)
				.Subscribe(x=>
					{
						SingletonBase<ScreenManager>.Instance.SendMenuButtonAction(ENUM_screen_key.MATCHING_SEARCH_SETTING);	// レガシーからのポートで使われていたのをそのまま持ってきた
					})
				.AddTo(this);
				

			// ギルド
			guardianButton
				.OnClickAsObservable()
				.Where (_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.GUILD_SELECT)
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ => 
					{
						// Same pattern as the story button, without the tutorial callback.
						SetTipsView(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.GUILD_SELECT).StartAsCoroutine();
						isOpenMenu.Value = false;
					}
				)
				.AddTo(this);

			// 云石召唤
			gachaButton
				.OnClickAsObservable()
				.Where (_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.PLAY_GACHA_TOP)
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ => 
					{
						SetTipsView(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.PLAY_GACHA_TOP).StartAsCoroutine();
						isOpenMenu.Value = false;
					}
				)
				.AddTo(this);

			// ショップ
			shopButton
				.OnClickAsObservable()
				.Where (_ => SingletonBase<ScreenManager>.Instance.getLastScreenId != (int)ENUM_screen_key.SHOP_TOP)
				.SelectMany(_ => MatchingDialog.CreateMatchingDialog())
				.Subscribe(_ => 
					{
						SetTipsView(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ENUM_screen_key.SHOP_TOP).StartAsCoroutine();
						isOpenMenu.Value = false;
					}
				)
				.AddTo(this);

			// Start ends at once after wiring; all further work happens in the subscriptions.
			yield break;
		}
			
		// バッジ
		public void UpdateBadge()
		{
			// Both counts are read once and summed for the home and menu badges.
			int presentCount 	= CodexUtil.GetBadgeNum (BADGE_TYPE.PRESENT);
			int friendCount 	= CodexUtil.GetBadgeNum (BADGE_TYPE.FRIEND);

			if(CodexUtil.GetBadgeNum (BADGE_TYPE.GACHA) != 0)
			{
				//云石召唤
				gachaButton.gameObject.SetBagde (BadgeNewOriginal, new Vector2 (120.0f, 25.0f), 0, "Badge");
			}
			else
			{
				gachaButton.gameObject.DeleteBagde ("Badge");
			}

			if(CodexUtil.GetBadgeNum (BADGE_TYPE.EVENT) != 0)
			{
				//活动
				eventButton.gameObject.SetBagde (BadgeNewOriginal, new Vector2 (120.0f, 29.0f), 0, "Badge");
			}
			else
			{
				eventButton.gameObject.DeleteBagde ("Badge");
			}

			// The event button can carry two badges at once, told apart by the names "Badge" and
			// "EVENT_QUEST".
			if(CodexUtil.GetBadgeNum (BADGE_TYPE.EVENT_QUEST) != 0)
			{
				//活动
				eventButton.gameObject.SetBagde (BadgeOriginal, new Vector2 (90.0f, -10.0f), 0, "EVENT_QUEST");
			}
			else
			{
				eventButton.gameObject.DeleteBagde ("EVENT_QUEST");
			}

			if(CodexUtil.GetBadgeNum (BADGE_TYPE.SHOP) != 0)
			{
				//商店
				shopButton.gameObject.SetBagde (BadgeOriginal, new Vector2 (91.0f, 0.0f), 0, "Badge");
			}
			else
			{
				shopButton.gameObject.DeleteBagde ("Badge");
			}

			// With 3 presents and 2 friend notices, home and menu both show 5; with both at 0 both
			// badges are removed.
			if ((presentCount) != 0 || friendCount != 0) 
			{
				// フッター：ホームのボタン
				homeButton.gameObject.SetBagde (BadgeNumOriginal, new Vector2(91, 0), presentCount+friendCount, "Badge");

				// フッター：メニューボタン
				GameObject o = menuButton.gameObject.SetBagde (BadgeNumOriginal, new Vector2(158, 100), presentCount+friendCount, "Badge");
				// Keeps the previous instance when SetBagde returns null.
				noticeBadgeInstance = o != null ? o : noticeBadgeInstance ;		// アニメーションの制御に使用

			} 
			else 
			{
				homeButton.gameObject.DeleteBagde ("Badge");
				menuButton.gameObject.DeleteBagde ("Badge");
			}
		}

		/// <summary>
		/// msg is ignored; every call advances the tutorial once.
		/// </summary>
		private void TutorialView(string msg = "")
		{
			SingletonBase<TutorialController>.Instance.NextShow(); 
		}

		/// <summary>
		/// Turns off all seven button images; nothing here turns them back on.
		/// </summary>
		public void ChangeMenuButton()
		{
			homeImage.enabled = false;
			storyImage.enabled = false;
			eventImage.enabled = false;
			multiImage.enabled = false;
			guardianImage.enabled = false;
			gachaImage.enabled = false;
			shopImage.enabled = false;
		}

		public void Reset(){
			// Only a change from true emits, which then runs CloseMenu through the subscription on
			// the next poll.
			isOpenMenu.Value = false;
			isAnime = false;
		}

		public void SetTipsView(bool isActive) {
			// Called with true before each transition and with false in the story tutorial
			// callback.
			SingletonBase<ScreenManager>.Instance.SetTipsViewBlack (isActive);
		}

		void OpenMenu()
		{
			((RectTransform)menuButton.image.rectTransform).DOAnchorPosX (0, animetime).SetEase(Ease.OutQuint)
				.onCompleteAsObservable ()
				.Subscribe(_ => { 
					// Clearing isAnime here re-enables the menu button once the menu is fully
					// open.
					TutorialView("OpenMenu");
					isAnime = false; 
				})
				.AddTo(gameObject);


			// 開くアニメーション中はバッジもアニメーションさせない
			if (noticeBadgeInstance != null) {
				// Hidden for the open slide and shown again in CloseMenu.
				noticeBadgeInstance.SetActive (false);
			}	
		}
		/// <summary>
		/// The closed position x = -277 matches where ShowAnimationAsync leaves the menu.
		/// </summary>
		public void CloseMenu()
		{
			Debug.Log ("closemenu");
			((RectTransform)menuButton.image.rectTransform).DOAnchorPosX (-277, animetime).SetEase(Ease.OutQuint)
				.onCompleteAsObservable()
				.Subscribe(_ => {
					TutorialView("CloseMenu");
					isAnime = false;
					// When reached from a toggle the value is already false, so this emits
					// nothing.
					isOpenMenu.Value = false;
				})
				.AddTo(this);


			if (noticeBadgeInstance != null) {
				// Badge is shown again as the close slide starts.
				noticeBadgeInstance.SetActive (true);
			}

		}

		public IObservable<Unit> ShowAnimationAsync(ENUM_transition_type type)
		{
			// An inactive menu returns an observable that completes without emitting, so the
			// caller does not wait.
			if (!gameObject.GetActive()) {
				return Observable.Empty<Unit>();
			}
			// Made interactable before the slide so clicks work as soon as it appears.
			canvasGroup.interactable = true;
			float showTime = ScreenManager.ScreenShowAnimationTime;

			RectTransform menuRect = menuButton.image.rectTransform;
			// Slide to -277 and fade in run together; the observable emits once when the sequence
			// completes.
			return DOTween.Sequence()
				.Append(menuRect.DOAnchorPosX(-277f, showTime)
					.SetEase (Ease.OutQuint)
				).Join(menuButton.image.DOFade(1.0f, showTime).SetEase(Ease.OutQuint))
				.onCompleteAsObservable()
				.AsUnitObservable ();
		}

		public IObservable<Unit> HideAnimationAsync(ENUM_transition_type type)
		{
			// Input is blocked at once, before the hide tween starts.
			canvasGroup.interactable = false;
			float showTime = ScreenManager.ScreenHideAnimationTime;

			RectTransform menuRect = menuButton.image.rectTransform;
			// Target x is minus the width minus 10, for example a width of 300 gives x = -310.
			return DOTween.Sequence()
				.Append(menuRect.DOAnchorPosX(-menuRect.sizeDelta.x - 10.0f, showTime)
					.SetEase(Ease.InQuad)
				).Join(menuButton.image.DOFade(0.0f, showTime).SetEase(Ease.InQuad))
				.onCompleteAsObservable()
				.AsUnitObservable();
		}
	}
}
