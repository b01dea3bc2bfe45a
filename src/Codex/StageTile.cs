/*
 * Shows one tile of a stage-route map (a stage, quest, stairs, treasure box or connecting road)
 * and plays its unlock and reward animations. SetUpTile must run first: it stores the tile data,
 * sets masks and visibility, then fills in the sprites and texts for the tile's type. UpdateTile
 * is called later to move an already set-up tile to its next state, with a DOTween animation that
 * the caller can wait on as a coroutine. OnClickTileAsObservable exposes taps on whichever button
 * the tile type uses. isStairDrawQuest scans other floors' stage data to decide whether a stair
 * shows the quest notice icon.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using System.Collections.Generic;
using Unity.Linq;
using Codex.Quest;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Codex
{
    #region モジュール
    #endregion
    #region 本体
    public class StageTile : Object2D
    {
    	#region [SerializeField]フィールド
    	[SerializeField]
    	Image Arrow;            // 矢印
    	[SerializeField]
    	Image vFill;            // 縦方向の塗りつぶし
    	[SerializeField]
    	Image hFill;            // 横方向の塗りつぶし
    	[SerializeField]
    	Image NewIcon;          // New!アイコン
    	[SerializeField]
    	Image gotRewardIcon;    // 獲得済みアイコン
    	[SerializeField]
    	Image Mask;             // 未踏破時のステージ用半透明マスク
    	[SerializeField]
    	Image EventIcon;        // 階段かイベントクエストのアイコン
    	[SerializeField]
    	Image EventIconMask;    // イベント未開放時の半透明マスク
    	[SerializeField]
    	Image QuestIcon;        // クエストアイコン
    	[SerializeField]
    	Image EventQuestIcon;   // イベント中に開く新しいクエスト通知アイコン
    	[SerializeField]
    	Image B_EffectMask;     // 未踏破時のステージ解放エフェクト用マスク
    	[SerializeField]
    	Image E_EffectMask;     // イベント解放エフェクト用
    	[SerializeField]
    	Image SpeedClearIcon;   // すばやさイベント用速攻クリアアイコン
    	[SerializeField]
    	Image BossIcon;         // ボスアイコン
    	[SerializeField]
    	Image ClearIcon;        // クリアアイコン
    	[SerializeField]
    	Button SelfButton;      // ステージボタン
    	[SerializeField]
    	Button SelfEventButton; // イベントボタン
    	[SerializeField]
    	Text Number;            // ステージ番号のタイトル
    	[SerializeField]
    	Text Lv;                // ステージ番号のテキスト1
    	[SerializeField]
    	Text Stamina;           // ステージ番号のテキスト2
    	[SerializeField]
    	CanvasGroup cGroup;     // 全体を制御する透明度
    	#endregion
    
    	#region 定数
    	#endregion
    
    	#region publicメンバ変数
    	/// <summary>
    	/// Tile data set by SetUpTile; nearly every other method reads it, so they must not run
    	/// before SetUpTile.
    	/// </summary>
    	public StageTileInfo Info;
    	/// <summary>
    	/// Only ever set to true here, by SetUpTile.
    	/// </summary>
    	public bool isActive = false; // trueならタッチ可能状態
    	/// <summary>
    	/// Set by TypeStage from the same check that turns on BossIcon; it stays false for other
    	/// tile types.
    	/// </summary>
    	public bool isBossStage = false;
    	#endregion
    
    	#region privateメンバ変数
    	/// <summary>
    	/// Stored by SetUpTile and read only by isStairDrawQuest to choose which floors to scan.
    	/// </summary>
    	bool isDownStage = false;     //地下か？
    	#endregion
    
    	#region プロパティ
    	#endregion
    
    	#region "public/protectedメソッド（オーバーライド）"
    
    	protected override IEnumerator Start()
    	{
    		// Outside the JP app, a stage name longer than 4 characters is moved 15 units right.
    		// The check reads Number.text only at the moment Start runs.
    		if (!ApplicationManager.IsJpApp)
    		{
    			//バトン対応
    			if (Number == null)
    			{
    			    yield break;
    			}
    			Vector3 basePos = Number.gameObject.transform.localPosition;
    			if (4 < Number.text.Length)
    			{
    				Number.gameObject.transform.localPosition = new Vector3(basePos.x + 15, basePos.y, basePos.z);
    			}
    		}
    	}
    
    	#endregion
    
    	#region privateメソッド
    
    	/// <summary>
    	/// Tile画像生成
    	/// </summary>
    	/// <param name="info"></param>
    	/// <param name="isDown"></param>
    	public void SetUpTile(StageTileInfo info, bool isDown)
    	{
    		isActive = true;
    		Info = info;
    		isDownStage = isDown;
    
    		// SetMask goes before HideObject; with force false, first-unlock tiles keep their
    		// default mask state until UpdateTile forces it.
    		SetMask();
    		HideObject();
    		switch (Info.Type)
    		{
    			case CONSTANT.TILE_TYPE.STAGE:
    				TypeStage(info.StageData);
    				break;
    			case CONSTANT.TILE_TYPE.QUEST:
    				TypeQuest();
    				break;
    			case CONSTANT.TILE_TYPE.STAIRS:
    				TypeStairs();
    				break;
    			case CONSTANT.TILE_TYPE.TREASURE_BOX:
    				TypeTreasure();
    				break;
    			case CONSTANT.TILE_TYPE.ROAD:
    				TypeRoad();
    				break;
    			default:
    				CodexUtil.ELog("規定外のタイプが指定されています");
    				break;
    		}
    	}
    
    	/// <summary>
    	/// Tile画像の次の状態
    	/// </summary>
    	/// <returns></returns>
    	public IEnumerator UpdateTile(bool isGetReward)
    	{
    		//非表示だったStage,Event画像用
    		SetMask(true);
    		// Logs the tile id and the name of the root object of this tile's hierarchy.
    		CodexUtil.DLog(string.Format("マス更新ID:{0},name:{1}", Info.Id, gameObject.Ancestors().LastOrDefault().name));
    		switch (Info.Type)
    		{
    			case CONSTANT.TILE_TYPE.STAGE:
    				yield return StartCoroutine(UnlockStageEffect());
    				break;
    			case CONSTANT.TILE_TYPE.QUEST:
    				TypeQuest();
    				yield return StartCoroutine(UnlockEventEffect());
    				break;
    			case CONSTANT.TILE_TYPE.ROAD:
    				// A hidden road arrow starts at alpha 0 (set in HideObject) and fades in over
    				// 1 second.
    				if(Info.isHide)
    				{
    					var seq = DOTween.Sequence()
    					.Append(Arrow.DOFade(1f, 1f));
    					yield return seq.onCompleteAsObservable().StartAsCoroutine();
    				}
    				break;
    			case CONSTANT.TILE_TYPE.TREASURE_BOX:
    				// isGetReward chooses between the reward-taken animation and the unlock glow
    				// used for quest tiles.
    				if (isGetReward)
    				{
    					yield return StartCoroutine(GetReward());
    				}
    				else
    				{
    					yield return StartCoroutine(UnlockEventEffect());
    				}
    				break;
    			default:
    				break;
    		}
    	}
    
    	#region 更新処理
    	/// <summary>
    	/// 道を指定
    	/// </summary>
    	void TypeRoad()
    	{
    		Arrow.gameObject.SetActive(true);
    		// The sprite name uses Value padded to two digits, e.g. Value 3 gives
    		// "m_stage_line_03", or "m_stage_l_line_03" when isButtonPos is set.
    		Arrow.sprite = SpriteLoader.loadSprite(!Info.isButtonPos ? "m_stage_line_" + Info.Value.ToString("D2") : "m_stage_l_line_" + Info.Value.ToString("D2"));
    	}
    
    	/// <summary>
    	/// ステージを指定
    	/// </summary>
    	/// <param name="data"></param>
    	void TypeStage(MapStageInfo data)
    	{
    		SelfButton.gameObject.SetActive(true);
    		if (data == null)
    		{
                CodexUtil.ELog("StageData is Null[id]" + Info.Value);
    			return;
    		}
    		// Clear and New icons are set here only for unlocked or cleared tiles that are not
    		// newly unlocked. For first unlocks, UnlockStageEffect turns on the New icon during
    		// its animation.
    		if (Info.isUorC && !Info.isFirstUnlock)
    		{
    			var anim = NewIcon.GetComponent<Animator>();
    			if (data.isClear)
    			{
    				ClearIcon.enabled = true;
    			}
    			else if (data.isNew)
    			{
    				anim.enabled = true;
    				NewIcon.enabled = true;
    			}
    			else
    			{
    				ClearIcon.enabled = false;
    				NewIcon.enabled = false;
    			}
    		}
    
    		Number.text = Info.StageName;
    		Stamina.text = data.useStamina.ToString();
    		Lv.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_STAGE_01, data.RecommendLevel);
    		QuestIconChenge(QuestIcon, StageUtil.QuestIconCheck(data.sd));
    		// Shown only when SpeedClearNum is nonzero.
    		SpeedClearIcon.enabled = data.SpeedClearNum == 0 ? false : true;
    
    		// One StageUtil.IsBossStage result sets both the icon and the public flag.
    		BossIcon.enabled = isBossStage = StageUtil.IsBossStage(data.sd);
    	}
    
    	/// <summary>
    	/// クエストを指定
    	/// </summary>
    	void TypeQuest()
    	{
    		SelfEventButton.gameObject.SetActive(true);
    		// The material loads asynchronously, so EventIcon gets it in the callback, possibly
    		// after this method has returned.
    		AssetLoader.loadMaterial("QuestIcon")
    			.StartAsCoroutine(mat =>
    			{
    				EventIcon.material = mat;
    			});
    		var questReceive = DATAPOOL.ROOT.questReceives.quests.FirstOrDefault(x => x.ID == Info.Value);
    		var questClearInfo = DATAPOOL.ROOT.questClearInfo != null ?
    			DATAPOOL.ROOT.questClearInfo.ClearQuestList().Any(x => x.ID == Info.Value) :
    			false;
    
    		// クリア済みの場合はイベントマスは表示しない
    		if (questClearInfo)
    		{
    			SelfEventButton.enabled = false;
    			EventIcon.enabled = false;
    			return;
    		}
    
    		// 受注可能クエストの場合表示変更
    		if (questReceive != null)
    		{
    			// 表示状態でなければイベントマスは表示しない
    			if (questReceive.OpenLastOtukai.sdata.clear_type != 2)
    			{
    				SelfEventButton.enabled = false;
    				EventIcon.enabled = false;
    				return;
    			}
    			QuestIconType iconType = questReceive.OpenLastOtukai.sdata.ProgressType();
    			var stateName = questReceive.Quest.GetQuestIconSpriteName(iconType);
    			EventIcon.sprite = SpriteLoader.loadSprite(stateName);
    		}
    		else
    		{
    			// Without a receive record, the icon comes from the static quest list in its Start
    			// state.
    			Datapool.Staticdata.Questlist questlist = DatapoolFinderEx.findById(DATAPOOL.ROOT.Questlist, Info.Value);
    			var stateName = questlist.GetQuestIconSpriteName(QuestIconType.Start);
    			EventIcon.sprite = SpriteLoader.loadSprite(stateName);
    		}
    		// Reached only when the icon is shown; the early returns above skip resizing.
    		EventIcon.SetNativeSize();
    	}
    
    	/// <summary>
    	/// 宝箱を指定
    	/// </summary>
    	void TypeTreasure()
    	{
    		SelfEventButton.gameObject.SetActive(true);
    		AssetLoader.loadMaterial("TreasureBox")
    			.StartAsCoroutine(mat =>
    			{
    				EventIcon.material = mat;
    			});
    		// Only the first reward entry decides the chest sprite; an empty reward list logs an
    		// error and leaves the icon unset.
    		var reward = Info.TreasureData.reward.FirstOrDefault();
    		if (reward == null)
    		{
    			CodexUtil.ELog("TreasureData is Null [Id]" + Info.Value);
    			return;
    		}
    		var icon = new Datapool.Staticdata.CodexRewardData(reward.id, reward.type, reward.value);
    		EventIcon.sprite = icon.TreasureBox(false);
    		EventIcon.SetNativeSize();
    		// Already-cleared chests show the taken icon right away. GetReward animates the same
    		// icon when a chest is taken later.
    		if (Info.isClear) gotRewardIcon.enabled = true;
    	}
    
    	/// <summary>
    	/// 階段を指定
    	/// </summary>
    	void TypeStairs()
    	{
    		SelfEventButton.gameObject.SetActive(true);
    		// An up stair (IsDownFloor false) uses "m_stage_stair_1" and a down stair uses
    		// "m_stage_stair_0".
    		string iconName = !Info.IsDownFloor ? "m_stage_stair_1" : "m_stage_stair_0";
    		EventIcon.sprite = SpriteLoader.loadSprite(iconName);
    		EventIcon.SetNativeSize();
    		EventQuestIcon.enabled = isStairDrawQuest();
    	}
    
    	/// <summary>
    	/// ステージーイベント種別と開放状態でマスク表示切替
    	/// </summary>
    	void SetMask(bool force = false)
    	{
    		// Roads have no button or mask, so nothing is toggled for them.
    		if (Info.Type == CONSTANT.TILE_TYPE.ROAD)
    		{
    			return;
    		}
    
    		// Without force, newly unlocked tiles are skipped so that their reveal animation can
    		// change the masks itself.
    		if (Info.isFirstUnlock && !force) return;
    		//ステージ
    		if (Info.Type == CONSTANT.TILE_TYPE.STAGE)
    		{
    			Mask.enabled = !Info.isUorC;
    			SelfButton.enabled = Info.isUorC;
    		}
    		//宝箱
    		else if (Info.Type == CONSTANT.TILE_TYPE.TREASURE_BOX)
    		{
    			// Treasure boxes are gated on isUnlock, while stages and the other event tiles use
    			// isUorC.
    			EventIconMask.enabled = !Info.isUnlock;
    			SelfEventButton.enabled = Info.isUnlock;
    		}
    		//イベント
    		else
    		{
    			EventIconMask.enabled = !Info.isUorC;
    			SelfEventButton.enabled = Info.isUorC;
    		}
    	}
    
    	/// <summary>
    	/// クエストマスの画像切替
    	/// </summary>
    	/// <param name="img"></param>
    	/// <param name="type"></param>
    	void QuestIconChenge(Image img, int type)
    	{
    		img.gameObject.SetActive(true);
    		// Type 1 is main, 2 is sub and 3 is limited. Any other value, including 0 for "no
    		// quest", deactivates the image.
    		switch (type)
    		{
    			case 1:
    				img.sprite = SpriteLoader.loadSprite("quest1_main");
    				break;
    			case 2:
    				img.sprite = SpriteLoader.loadSprite("quest1_sub");
    				break;
    			case 3:
    				img.sprite = SpriteLoader.loadSprite("quest1_limited");
    				break;
    			default:
    				img.gameObject.SetActive(false);
    				break;
    		}
    	}
    
    	/// <summary>
    	/// マス表示・非表示制御
    	/// </summary>
    	void HideObject()
    	{
    		// A tile is hidden only while it is flagged hidden and is neither unlocked nor
    		// cleared. Roads fade only the arrow; other tiles fade the whole CanvasGroup.
    		var isHide = Info.isHide && !Info.isUorC;
    		if (Info.Type == CONSTANT.TILE_TYPE.ROAD)
    		{
    			Arrow.SetAlpha(isHide ? 0f : 1f);
    		}
    		else
    		{
    			cGroup.alpha = isHide ? 0f : 1f;
    		}
    
    
    		//ステージが新規開放されていて、道が非表示なら全体を非表示
    		if (Info.isFirstUnlock && Info.isHide)
    		{
    			if (Info.Type == CONSTANT.TILE_TYPE.ROAD)
    			{
    				Arrow.SetAlpha(0f);
    			}
    			else
    			{
    				cGroup.alpha = 0f;
    			}
    			return;
    		}
    	}
    	#endregion 更新処理
    
    	#region ロック解除演出
    	/// <summary>
    	/// 未踏破ステージの開放エフェクト
    	/// 明るく→ぼんやりと光る
    	/// </summary>
    	/// <returns></returns>
    	IEnumerator UnlockStageEffect()
    	{
    		// If any of these references is missing, the coroutine ends at once without changing
    		// alpha or masks.
    		if (B_EffectMask == null || Mask == null || NewIcon == null)
    		{
    			yield break;
    		}
    		// Reset the scale so that every play starts from the same size after an earlier 1.1
    		// end scale.
    		B_EffectMask.rectTransform.localScale = Vector3.one;
    		// Phase one snaps the tile visible, then brightens the effect mask to full while it
    		// grows to 1.05 over 0.3 seconds.
    		var seq = DOTween.Sequence()
    			.Append(cGroup.DOFade(1, 0f))
    			.Append(B_EffectMask.DOFade(1, 0.3f))
    			.Join(B_EffectMask.rectTransform.DOScale(1.05f, 0.3f));
    		yield return seq.onCompleteAsObservable().StartAsCoroutine();
    
    		NewIcon.enabled = true;
    		var anim = NewIcon.GetComponent<Animator>();
    		anim.enabled = true;
    		// Phase two removes the dark mask at once, settles the glow back to scale 1 and alpha
    		// 0.7 over 0.2 seconds, then spreads it to 1.1 while it fades out over 1 second; the
    		// whole effect takes about 1.5 seconds.
    		seq = DOTween.Sequence()
    			.Append(Mask.DOFade(0, 0f))
    			.Join(B_EffectMask.rectTransform.DOScale(1f, 0.2f))
    			.Join(B_EffectMask.DOFade(0.7f, 0.2f))
    			.Append(B_EffectMask.rectTransform.DOScale(1.1f, 1f))
    			.Join(B_EffectMask.DOFade(0f, 1f));
    		yield return seq.onCompleteAsObservable().StartAsCoroutine();
    
    	}
    
    	/// <summary>
    	/// イベント（宝箱、階段、イベントクエスト）の開放エフェクト
    	/// 明るく→ぼんやりと光る
    	/// </summary>
    	/// <returns></returns>
    	IEnumerator UnlockEventEffect()
    	{
    		if (E_EffectMask == null || EventIconMask == null )
    		{
    			yield break;
    		}
    		E_EffectMask.rectTransform.localScale = Vector3.one;
    		// Uses the same timing as UnlockStageEffect (0.3, 0.2 and 1 second phases) but runs as
    		// one sequence, removing EventIconMask where the stage version removes Mask.
    		var seq = DOTween.Sequence()
    			.Append(cGroup.DOFade(1, 0f))
    			.Append(E_EffectMask.DOFade(1, 0.3f))
    			.Join(E_EffectMask.rectTransform.DOScale(1.05f, 0.3f))
    			.Append(EventIconMask.DOFade(0, 0f))
    			.Join(E_EffectMask.rectTransform.DOScale(1f, 0.2f))
    			.Join(E_EffectMask.DOFade(0.7f, 0.2f))
    			.Append(E_EffectMask.rectTransform.DOScale(1.1f, 1f))
    			.Join(E_EffectMask.DOFade(0f, 1f));
    		yield return seq.onCompleteAsObservable().StartAsCoroutine();
    	}
    	#endregion
    
    	#region 宝箱獲得演出
    	/// <summary>
    	/// 宝箱獲得演出
    	/// </summary>
    	/// <returns></returns>
    	IEnumerator GetReward()
    	{
    		gotRewardIcon.enabled = true;
    		// Both images are enabled at alpha 0, then fade to full over 0.3 seconds. The button
    		// is disabled first, so the chest cannot be tapped again while it animates.
    		gotRewardIcon.color = new Color32(255, 255, 255, 0);
    		EventIconMask.enabled = true;
    		EventIconMask.color = new Color32(255, 255, 255, 0);
    
    		SelfEventButton.enabled = false;
    		var seq = DOTween.Sequence()
    			.Append(EventIconMask.DOFade(1, 0.3f))
    			.Join(gotRewardIcon.DOFade(1, 0.3f));
    		yield return seq.onCompleteAsObservable().StartAsCoroutine();
    	}
    
    	#endregion
    	#endregion
    
    	#region "publicメソッド"
    
    	/// <summary>
    	/// イベント開始用コールバック
    	/// </summary>
    	/// <returns></returns>
    	public IObservable<StageTile> OnClickTileAsObservable()
    	{
    		// Stage tiles report taps from SelfButton and every other type from SelfEventButton.
    		// Each emission is this tile, so a single subscriber can handle many tiles.
    		if (Info.Type == CONSTANT.TILE_TYPE.STAGE)
    		{
    			return SelfButton.OnClickAsObservable().Select(_ => this);
    		}
    		return SelfEventButton.OnClickAsObservable().Select(_ => this);
    	}
    
    	/// <summary>
    	/// 階段を描画するかどうか
    	/// クエスト開放済み かつ
    	/// 開放状態で 次の階層へ 登る 階段かどうか
    	/// </summary>
    	/// <returns></returns>
    	public bool isStairDrawQuest()
    	{
    		// Unlocked or cleared stairs never show the notice.
    		if (Info.isUorC)
    		{
    			return false;
    		}
    
    		var mapData = DATAPOOL.ROOT.stageRouteData;
    
    		// Chooses floors by key. In three of the four stage/stair combinations it takes floors
    		// below Info.Floor; for a down stair on an underground map it takes floors above. For
    		// example, an up stair on floor 3 of a surface map checks floors 1 and 2. The result
    		// is true if any stage tile there has a nonzero quest icon type.
    		var aliveQuest = mapData.StageTileDicList
    			.Where(x =>
    				(!isDownStage && !Info.IsDownFloor && x.Key < Info.Floor) ||
    				(isDownStage && !Info.IsDownFloor && x.Key < Info.Floor) ||
    				(!isDownStage && Info.IsDownFloor && x.Key < Info.Floor) ||
    				(isDownStage && Info.IsDownFloor && x.Key > Info.Floor)
    				)
    			.SelectMany(x => x.Value)
    			.Where(tile => tile.Type == CONSTANT.TILE_TYPE.STAGE)
    			.Where(tile => tile.StageData != null)
    			.Select(tile => tile.StageData)
    			.Any(stage => StageUtil.QuestIconCheck(stage.sd) != 0);
    
    		return aliveQuest;
    	}
    
    	#endregion
    
    	#region イベントハンドラ
    
    	#endregion
    
    	#region 廃止予定
    	//受け取り可能報酬に使った箇所がDestroyされない為
    	protected override void OnDestroy()
    	{
    		// Clears the sprite and material references on EventIcon before the base teardown.
    		if (EventIcon != null)
    		{
    			EventIcon.sprite = null;
    			EventIcon.material = null;
    		}
    		base.OnDestroy();
    	}
    	#endregion
    }
    #endregion
}
