/*
 * Runs the post-battle result screen. Before the screen opens, BeforeInitializeScreen reads the
 * battleresult_t argument and fetches the friend list if it is not yet held. It groups the luck
 * rewards, sums coin rewards into TemporarilySaved, runs achievement checks and waits for every
 * sprite sheet the layers need. After initialization, ResultCoroutineCore shows the reward layer,
 * the luck layer when a bonus was earned, the level-up layer and the friend layer in turn, each
 * waiting for its animation and button before hiding. The owner path then sends the player to a
 * screen chosen by NextScreenOwner from quest progress and the area's event flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Advance;
using CodexProtocol;
using CodexPacketHandler;
using Datapool.Staticdata;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Codex
{
	public class ResultController : ScreenBase
	{
		[SerializeField]
		private RewardLayer rewardLayer;

		[SerializeField]
		private ResultLuckLayer luckLayer;

		[SerializeField]
		private LevelupLayer levelupLayer;

		[SerializeField]
		private ResultFriendLayer friendLayer;

		[SerializeField]
		private GameObject multiLayer;

		[SerializeField]
		private GameObject resReviewPromoDialog;

		private battleresult_t resultInfo;

		private List<BattleRewardData> rewardItems;

		private List<BattleRewardData[]> rewardLuckList;

		private ResultGuardianData guardianData;

		private Datapool.Staticdata.Arealist sdArea;

		public bool isRoomCreater = true;

		public int stageId;

		private ResultPlayerGuardianData[] guardians;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// All four layers start hidden so none shows while data and sprites load;
			// ResultCoroutineCore turns them on one at a time.
			this.rewardLayer.SetActive(false);
			this.luckLayer.SetActive(false);
			this.levelupLayer.SetActive(false);
			this.friendLayer.SetActive(false);
			// The screen argument must be a battleresult_t, since every later step reads
			// resultInfo.
			this.resultInfo = (base.Argument as battleresult_t);
			this.levelupLayer.IsUpbringing(this.resultInfo.isSinglePlay);
			if (DATAPOOL.ROOT.friend == null)
			{
				// The friend list is requested only when none is cached, so an existing list is
				// reused.
				yield return Observable.StartAsCoroutine<DATAPOOL>(ObservableJRpc.GetFriendList(), default(CancellationToken));
			}
			this.rewardItems = this.resultInfo.RewardItemList();
			// Luck rewards are grouped by nameplate into one array per nameplate, e.g. rewards
			// with nameplates A, A, B give [A, A] and [B] in order of first appearance.
			this.rewardLuckList = Enumerable.ToList<BattleRewardData[]>(from data in this.resultInfo.LuckRewardArray()
			group data by data.nameplate into x
			select x.ToArray<BattleRewardData>());
			this.guardianData = this.resultInfo.ResultGuardian();
			ResultPlayerGuardianData[] guardianArray = this.guardianData.guardians;
			// Coin rewards are REWARD_POINT items with item id 1001; their Num values are summed,
			// e.g. 100 and 50 give 150. With no match the saved value is left as it was.
			BattleRewardData[] rewardCoins = this.rewardItems.Where((BattleRewardData x) => x.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT && x.rewardData.ItemId() == 1001).ToArray<BattleRewardData>();
			if (!rewardCoins.NullOrEmpty<BattleRewardData>())
			{
				TemporarilySaved.battleResultGetCoin = (from x in rewardCoins
				select x.Num).Sum();
			}
			// Gathers every sprite sheet the layers draw from (guardians, rewards, luck rewards,
			// each guardian's rewards, the treasure box and friend icons); Distinct makes each
			// sheet load once.
			IEnumerable<string> tpsheets = (from g in guardianArray
			select g.tpsheet).Concat(from r in this.rewardItems
			select r.Tpsheet()).Concat(from r in this.rewardLuckList
			from s in r
			select s.Tpsheet()).Concat(from g in guardianArray
			from r in g.rewardItems
			select r.Tpsheet()).Concat(new string[]
			{
				"TreasureBox"
			}).Concat(from f in this.resultInfo.ToFriendPageData().friendData
			select f.sdata.TpsheetIcon()).Distinct<string>();
			List<IObservable<Unit>> spriteLoadList = new List<IObservable<Unit>>();
			spriteLoadList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLE_RESULT, this));
			spriteLoadList.Add(SpriteLoader.LoadSpriteSheets(tpsheets, this));
			this.BattleAchievement();
			// WhenAll completes only after both the result sheet and the collected sheets have
			// loaded.
			yield return Observable.StartAsCoroutine<Unit>(Observable.WhenAll(spriteLoadList), default(CancellationToken));
			// SetGuardians must run before SetMultiMode, because loadGuardianLayer reads
			// this.guardians when its prefab arrives.
			this.SetGuardians(guardianArray);
			this.SetMultiMode(!this.resultInfo.isSinglePlay);
			CodexUtil.DLog("resultInfo = \n" + CodexUtil.DebugToJson(this.resultInfo));
			CodexUtil.DLog("quest_otukai_progress = \n" + CodexUtil.DebugToJson(DATAPOOL.ROOT.quest_otukai_progress));
			yield break;
		}

		public void SetMultiMode(bool isMulti)
		{
			// Return(isMulti) filtered on true emits nothing in single play, so neither prefab
			// loads. In multiplayer the chat button loads first, then the guardian layer. The
			// subscription ends with this gameObject.
			ObservableExtensions.Subscribe<GameObject>(Observable.SelectMany<GameObject, GameObject>(Observable.SelectMany<bool, GameObject>(Observable.Where<bool>(Observable.Return<bool>(isMulti), (bool flag) => flag == true), (bool _) => this.loadChatButton()), (GameObject _) => this.loadGuardianLayer())).AddTo(base.gameObject);
		}

		private IObservable<GameObject> loadChatButton()
		{
			// The loaded prefab is added under multiLayer keeping its original transform.
			return Observable.Select<GameObject, GameObject>(AssetLoader.loadPrefab("ChatButton"), (GameObject res) => this.multiLayer.Add(res, TransformCloneType.KeepOriginal, null, null));
		}

		private IObservable<GameObject> loadGuardianLayer()
		{
			return Observable.Do<GameObject>(Observable.Select<GameObject, GameObject>(AssetLoader.loadPrefab("ResultGuardianLayer"), (GameObject res) => this.multiLayer.Add(res, TransformCloneType.KeepOriginal, null, null)), delegate(GameObject go)
			{
				// Passes the guardian array stored by SetGuardians to the new layer.
				go.GetComponent<ResultGuardianLayer>().SetGuardians(this.guardians);
			});
		}

		public void SetGuardians(ResultPlayerGuardianData[] g)
		{
			this.guardians = g;
		}

		/// <summary>
		/// No request is made here; all data comes from the screen argument in
		/// BeforeInitializeScreen.
		/// </summary>
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();
			ObservableEventTrigger observableEventTrigger = base.gameObject.SafeAddComponent<ObservableEventTrigger>();
			ObservableExtensions.Subscribe<PointerEventData>(observableEventTrigger.OnPointerDownAsObservable(), delegate(PointerEventData _)
			{
			}).AddTo(base.gameObject);
			// The layer sequence starts only after base initialization.
			base.StartCoroutine(this.ResultCoroutineCore());
		}

		/// <summary>
		/// Restarts the BGM with id 6, disconnects Photon and routes through NextScreenOwner
		/// whatever isRoomCreater holds, then runs the base action.
		/// </summary>
		public override void AisingAction()
		{
			Datapool.Staticdata.Bgm findById = DatapoolFinderEx.findById<Datapool.Staticdata.Bgm, int>(DATAPOOL.ROOT.Bgm, 6);
			Observable.StartAsCoroutine<Unit>(Observable.ToObservable(SingletonBase<BGMPlayer>.Instance.LoadLoop(findById.name, false), false), default(CancellationToken));
			SingletonBase<BGMPlayer>.Instance.LoopPlayStart();
			PhotonManager.Instance.PhotonDisconnect();
			this.NextScreenOwner();
			base.AisingAction();
		}

		private IEnumerator ResultCoroutineCore()
		{
			this.rewardLayer.SetActive(true);
			// Each layer follows the same pattern: play its animation, wait for its next button,
			// then hide it.
			yield return Observable.StartAsCoroutine<Unit>(this.rewardLayer.ShowAnimation(this.rewardItems), default(CancellationToken));
			yield return Observable.StartAsCoroutine<Unit>(this.rewardLayer.nextButtonClick(), default(CancellationToken));
			this.rewardLayer.SetActive(false);
			if (this.resultInfo.IsGetLuckBonus())
			{
				this.luckLayer.SetActive(true);
				// The luck values come from luck_reward in order and are passed together with the
				// grouped reward arrays.
				int[] lucks = (from x in this.resultInfo.luck_reward
				select x.luck).ToArray<int>();
				yield return Observable.StartAsCoroutine<Unit>(this.luckLayer.ShowAnimation(this.rewardLuckList, lucks, this.guardianData), default(CancellationToken));
				yield return Observable.StartAsCoroutine<Unit>(this.luckLayer.nextButtonClick(), default(CancellationToken));
				this.luckLayer.SetActive(false);
			}
			// multiLayer is hidden from the level-up step on, so the chat button and guardian
			// layer are no longer shown.
			this.multiLayer.SetActive(false);
			this.levelupLayer.SetActive(true);
			yield return Observable.StartAsCoroutine<Unit>(this.levelupLayer.onCompleteAsync(this.resultInfo.PlayerChanges(), this.guardianData), default(CancellationToken));
			this.levelupLayer.SetActive(false);
			// In the tutorial the friend layer, BGM, disconnect and next-screen decision are
			// skipped, and screen 15 is set directly.
			if (SingletonBase<TutorialController>.Instance.isTutorial())
			{
				ObservableExtensions.Subscribe<GameObject>(SingletonBase<ScreenManager>.Instance.SetNextScreen(15, null)).AddTo(base.gameObject);
			}
			else
			{
				this.friendLayer.SetActive(true);
				// SetFriendData finishes filling the layer before its completion is awaited.
				yield return base.StartCoroutine(this.friendLayer.SetFriendData(this.resultInfo.ToFriendPageData()));
				yield return Observable.StartAsCoroutine<Unit>(this.friendLayer.OnCompleteAsync(), default(CancellationToken));
				this.friendLayer.SetActive(false);
				// The tips view turned on here is turned off again in OnDestroy.
				SingletonBase<ScreenManager>.Instance.SetTipsView(true, false);
				Datapool.Staticdata.Bgm bgmData = DatapoolFinderEx.findById<Datapool.Staticdata.Bgm, int>(DATAPOOL.ROOT.Bgm, 6);
				yield return Observable.StartAsCoroutine<Unit>(Observable.ToObservable(SingletonBase<BGMPlayer>.Instance.LoadLoop(bgmData.name, false), false), default(CancellationToken));
				SingletonBase<BGMPlayer>.Instance.LoopPlayStart();
				PhotonManager.Instance.PhotonDisconnect();
				string appReviewVersion = PlayerPrefsData.AppReviewVersion;
				string appVersionName = ApplicationVersion.GetAppVersionName();
				// The promo flag is set only for multiplayer, when no review version is stored or
				// the stored one differs from the current app version name; single play always
				// gives false.
				TemporarilySaved.isPlayPromo = (!this.resultInfo.isSinglePlay && (string.IsNullOrEmpty(appReviewVersion) || appReviewVersion != appVersionName));
				// The room owner goes through quest-based routing, while a guest goes straight to
				// screen 49.
				if (this.isRoomCreater)
				{
					this.NextScreenOwner();
				}
				else
				{
					this.NextScreenGest();
				}
			}
			yield break;
		}

		private void NextScreenGest()
		{
			Observable.StartAsCoroutine<GameObject>(base.SetNextScreen(49, null), default(CancellationToken));
		}

		private void NextScreenOwner()
		{
			// Resolves the stage and then its area; sdArea is kept for ActionTypeDecision and for
			// the history and screen choices below.
			Datapool.Staticdata.Stagelist sdStage = DatapoolFinderEx.findById<Datapool.Staticdata.Stagelist, int>(DATAPOOL.ROOT.Stagelist, this.stageId);
			this.sdArea = DatapoolFinderEx.findById<Datapool.Staticdata.Arealist, int>(DATAPOOL.ROOT.Arealist, sdStage.area_id);
			Codex.Quest.QuestOtukaiInfo advQuest = null;
			Codex.Quest.QuestOtukaiInfo updateQuest = null;
			// Without questReceives, both quests stay null and the choice rests on the area's
			// event flag alone.
			if (DATAPOOL.ROOT.questReceives != null)
			{
				List<Codex.Quest.QuestReceiveInfo> questList = DATAPOOL.ROOT.questReceives.quests;
				// Each quest with an uncleared open otukai of clear_type 6 overwrites advQuest
				// with its first such entry, so the last matching quest wins, e.g. Q1 giving a and
				// Q2 giving b leaves b.
				questList.ForEach(delegate(Codex.Quest.QuestReceiveInfo quest)
				{
					List<Codex.Quest.QuestOtukaiInfo> list = (from x in (from x in quest.OpenOtukaiList()
					where !x.isClear
					select x).Where((Codex.Quest.QuestOtukaiInfo x) => x.sdata.clear_type == 6)
					select x).ToList<Codex.Quest.QuestOtukaiInfo>();
					if (!list.NullOrEmpty<Codex.Quest.QuestOtukaiInfo>())
					{
						advQuest = list.FirstOrDefault<Codex.Quest.QuestOtukaiInfo>();
					}
				});
				// Takes the last cleared otukai across all quests that belongs to this stage or
				// area and has clear_type 3, 4 or 1.
				updateQuest = (from x in questList.SelectMany((Codex.Quest.QuestReceiveInfo quest) => quest.ClearOtukaiList())
				where x.isRegionStage(this.stageId) || x.isRegionArea(sdStage.area_id)
				where x.sdata.clear_type == 3 || x.sdata.clear_type == 4 || x.sdata.clear_type == 1
				select x).LastOrDefault<Codex.Quest.QuestOtukaiInfo>();
				// An updateQuest whose ID is already among the cleared entries of the cached quest
				// array is dropped. The cache is then cleared whether or not it matched, so the
				// comparison is made once.
				if (!TemporarilySaved.CacheQuestArray.NullOrEmpty<Codex.Quest.QuestReceiveInfo>() && updateQuest != null)
				{
					bool flag = (from x in TemporarilySaved.CacheQuestArray.SelectMany((Codex.Quest.QuestReceiveInfo quest) => quest.ClearOtukaiList())
					where x != null && x.sdata != null
					where x.sdata.ID == updateQuest.sdata.ID
					select x).Any<Codex.Quest.QuestOtukaiInfo>();
					if (flag)
					{
						updateQuest = null;
					}
					TemporarilySaved.CacheQuestArray = null;
				}
			}
			// History is cleared first so the single entry pushed below (49 or 15) is the only
			// back target.
			SingletonBase<ScreenManager>.Instance.RemoveAllHistory();
			// An advQuest takes precedence over an updateQuest.
			ResultController.NEXT_SCENE_ACTION nextAction = this.ActionTypeDecision(advQuest != null, updateQuest != null);
			switch (nextAction)
			{
			case ResultController.NEXT_SCENE_ACTION.ADV_START:
				TemporarilySaved.stage_updatequestid = advQuest.sdata.quest_id;
				TemporarilySaved.stage_updateid = advQuest.sdata.ID;
				// Event areas push 49 and other areas push 15, then screen 73 opens with the area
				// ID.
				SingletonBase<ScreenManager>.Instance.AddScreenHistory((this.sdArea.is_event != 0) ? 49 : 15);
				Observable.StartAsCoroutine<GameObject>(SingletonBase<ScreenManager>.Instance.SetNextScreen(73, this.sdArea.ID), default(CancellationToken));
				break;
			case ResultController.NEXT_SCENE_ACTION.QUEST_UPDATE:
				TemporarilySaved.stage_updatequestid = updateQuest.sdata.quest_id;
				TemporarilySaved.stage_updateid = updateQuest.sdata.ID;
				SingletonBase<ScreenManager>.Instance.AddScreenHistory((this.sdArea.is_event != 0) ? 49 : 15);
				Observable.StartAsCoroutine<GameObject>(SingletonBase<ScreenManager>.Instance.SetNextScreen(73, this.sdArea.ID), default(CancellationToken));
				break;
			case ResultController.NEXT_SCENE_ACTION.TO_EVENT_SCREEN:
				SingletonBase<ScreenManager>.Instance.AddScreenHistory(49);
				// For the event and stage list routes, ShowUI is also called on the
				// StageSelectScreen once screen 73 has loaded.
				Observable.StartAsCoroutine<Unit>(Observable.SelectMany<GameObject, Unit>(SingletonBase<ScreenManager>.Instance.SetNextScreen(73, this.sdArea.ID), (GameObject screen) => screen.GetComponent<StageSelectScreen>().ShowUI()), default(CancellationToken));
				break;
			case ResultController.NEXT_SCENE_ACTION.TO_STAGELIST_SCREEN:
				SingletonBase<ScreenManager>.Instance.AddScreenHistory(15);
				Observable.StartAsCoroutine<Unit>(Observable.SelectMany<GameObject, Unit>(SingletonBase<ScreenManager>.Instance.SetNextScreen(73, this.sdArea.ID), (GameObject screen) => screen.GetComponent<StageSelectScreen>().ShowUI()), default(CancellationToken));
				break;
			}
		}

		/// <summary>
		/// Returns an empty observable, so this screen plays no slide animation.
		/// </summary>
		protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
		{
			return Observable.Empty<Unit>();
		}

		private bool IsAreaClear()
		{
			map_t map = DATAPOOL.ROOT.map.FirstOrDefault((map_t x) => x.map_id == this.sdArea.map_id);
			if (map == null)
			{
				return false;
			}
			area_t area = map.area.FirstOrDefault((area_t x) => x.id == this.sdArea.ID);
			if (area == null)
			{
				return false;
			}
			bool result = UnlockConditionChecker.IsClearedArea(area, this.sdArea);
			return result;
		}

		/// <summary>
		/// Priority is advQuest, then updateQuest, then event area, then stage list. Only the event
		/// route sets home_option_id to 1, e.g. (false, false) in an event area gives
		/// TO_EVENT_SCREEN.
		/// </summary>
		private ResultController.NEXT_SCENE_ACTION ActionTypeDecision(bool isAdv, bool isUpdate)
		{
			bool is_event = this.sdArea.is_event != 0;
			if (isAdv)
			{
				return ResultController.NEXT_SCENE_ACTION.ADV_START;
			}
			if (isUpdate)
			{
				return ResultController.NEXT_SCENE_ACTION.QUEST_UPDATE;
			}
			if (is_event)
			{
				TemporarilySaved.home_option_id = 1;
				return ResultController.NEXT_SCENE_ACTION.TO_EVENT_SCREEN;
			}
			return ResultController.NEXT_SCENE_ACTION.TO_STAGELIST_SCREEN;
		}

		/// <summary>
		/// Runs the achievement checks in a fixed order before the sprite load is awaited.
		/// </summary>
		private void BattleAchievement()
		{
			AchievementManager.CheckAchievementRank();
			AchievementManager.CheckAchievementBattle();
			AchievementManager.CheckAchievementBattleClear();
			AchievementManager.CheckAchievementNoconClear();
			AchievementManager.CheckAchievementEventBattle();
			AchievementManager.CheckAchievementEventClear();
			AchievementManager.CheckAchievementMultiPlay();
			AchievementManager.CheckAchievementMultiHost();
			AchievementManager.CheckAchievementMultiGuest();
			AchievementManager.CheckAchievementDestination();
		}

		protected override void OnDestroy()
		{
			// Turns off the tips view that the friend-layer path turned on.
			base.OnDestroy();
			SingletonBase<ScreenManager>.Instance.SetTipsView(false, false);
		}

		private enum NEXT_SCENE_ACTION
		{
			TO_MAP_SCREEM,
			ADV_START,
			TO_EVENT_SCREEN,
			TO_STAGELIST_SCREEN,
			QUEST_UPDATE
		}
	}
}
