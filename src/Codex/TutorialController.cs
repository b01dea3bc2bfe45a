/*
 * Drives the game's guided tutorial. It is a state machine over TutorialState that moves forward
 * one step at a time, plus optional menu tutorials that are shown once per flag bit. StartTutorial
 * reads the saved step, and Process runs that step's action, such as a battle, an ADV scene, a
 * scripted show or a name dialog. Each finished action calls NextTutorial, which reports the next
 * step to the server and then runs it. Scripted shows are coroutines built by SetShow and started
 * by PlayShow; they walk Tutorialmenu rows that place a message plate, a cut-out mask around a
 * target UI object, a pointer stick and a looping arrow.
 */
using System;
 
using System.Collections.Generic;

using System.Linq;

using UnityEngine;
 
using System.Collections;
 
using PRJ;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

using UniRx;

namespace Codex
{
    public partial class TutorialController : 
	 SingletonBase<TutorialController>
    {
	 /// <summary>
	 /// stateの初期値Battle
	 /// </summary>
	 private TutorialState _state = TutorialState.Battle;

	 /// <summary>
	 /// マスクウィンドウ
	 /// </summary>
	 [SerializeField]
	 private RectTransform _guideWindow;

	 /// <summary>
	 /// マスク
	 /// </summary>
	 [SerializeField]
	 private GameObject _guideMask;

	 /// <summary>
	 /// ポインティングスティック
	 /// </summary>
	 [SerializeField]
	 private GameObject _pointStick;

	 /// <summary>
	 /// ゲーズ矢印
	 /// </summary>
	 [SerializeField]
	 private GameObject _gazeArrow;

	 /// <summary>
	 /// チュートリアル用
	 /// </summary>
	 [SerializeField]
	 private GameObject _parent;

	 /// <summary>
	 /// チュートリアル中背景
	 /// </summary>
	 [SerializeField]
	 private GameObject backGround;

	 /// <summary>
	 /// Map id passed to the dive effect in AdvGacha1, but only when the last screen was not 15;
	 /// otherwise null is passed.
	 /// </summary>
	 [SerializeField]
	 private int diveFirstMapId = 101;//ダイブ１ステ目は101

	 /// <summary>
	 /// Target anchored position of the looping arrow tween; SetGazaArrow writes it just before
	 /// GazaArrowAnimation reads it.
	 /// </summary>
	 private Vector3 arrowMoveAfter = Vector3.zero;
	 /// <summary>
	 /// チュートリアル用のカメラ
	 /// </summary>
	 private Camera _mainCamera;
	 /// <summary>
	 /// Battle tap value of the current show row, copied in SetTutorial and read from outside
	 /// through GetBattleTap.
	 /// </summary>
	 private int _battle_proc = 0;
 
	 /// <summary>
	 /// Dialog value of the current show row; SetMask reads it, and a value of 1 makes the mask's
	 /// centre hole clickable and forwards the click to the target button.
	 /// </summary>
	 private int _dialog_proc = 0;

	 [SerializeField]
	 private Animator windowAnime = null;

	 /// <summary>
	 /// マスク枠表示
	 /// </summary>
	 public bool maskDebug = false;

	 /// <summary>
	 /// チュートリアル中フラグ
	 /// </summary>
	 private bool isTurtorial = false;

	 /// <summary>
	 /// Coroutine of the current scripted show; SetShow replaces it and PlayShow starts it, so the
	 /// two must be called in that order.
	 /// </summary>
	 private IEnumerator _show = null;
	 /// <summary>
	 /// Raised by the tap-catching button subscribed in Start.
	 /// </summary>
	 public bool isTap = false;
	 /// <summary>
	 /// Raised by NextShow; cleared when a main step advances and when a menu tutorial starts.
	 /// </summary>
	 public bool isNext = false;

	 /// <summary>
	 /// Mask children are looked up on first use by SetMask and cached; SetGazaArrow shows nothing
	 /// until center has been found once.
	 /// </summary>
	 private Image _centerMask = null;
	 private RectTransform center = null;
	 private RectTransform topRect = null;
	 private RectTransform bottomRect = null;
	 private RectTransform leftRect = null;
	 private RectTransform rightRect = null;

	 /// <summary>
	 /// マスク時に押された時の判定
	 /// </summary>
	 [SerializeField]
	 private Button tapEvent = null;

	 /// <summary>
	 /// Reused corner buffers for GetCanvasRect, so no arrays are allocated per call.
	 /// </summary>
	 private readonly Vector3[] m_WorldCorners = new Vector3[4];
	 private readonly Vector3[] m_CanvasCorners = new Vector3[4];

	 /// <summary>
	 /// One-shot target set by SetMaskSelf; SetMask prefers it over the row's object name and
	 /// clears it after use.
	 /// </summary>
	 private Transform objSelf = null;
	 /// <summary>
	 /// Bit set of menu tutorials already shown, one bit per TutorialMenu value.
	 /// </summary>
	 private int menu_tutorial_flg = 0;

	 IEnumerator Start ()
	 {
		// メインカメラの取得
		_mainCamera = GameObject.Find("DefaultCamera").GetComponent<Camera>();
		//チュートリアル背景の非表示
		GuideActive();
		// Loads the persisted bits; OnDestroy and PlayMenuTutorial write them back.
		menu_tutorial_flg = PlayerPrefsData.TutorialMenu;

		// AddTo ends the subscription when this game object is destroyed.
		tapEvent.OnClickAsObservable().Subscribe (_ =>
			{
				this.isTap = true;
			}).AddTo(this.gameObject);
		
		yield break;
	 }

	 protected override void OnDestroy()
	 {
		 base.OnDestroy();
		 PlayerPrefsData.TutorialMenu = menu_tutorial_flg;
	 }

	 /// <summary>
	 /// チュートリアルのウィンドウ表示/非表示の切り替え
	 /// </summary>
	 /// <param name="act">true=表示, false=非表示</param>
	 void GuideActive(bool act = false)
	 {
		 // The window, mask and stick are toggled together; the background image and gaze arrow
		 // are handled separately.
		 this._guideWindow.gameObject.SetActive(act);
		//背景
		this._guideMask.SetActive(act);
		this._pointStick.SetActive(act);
	 }

	 /// <summary>
	 /// チュートリアル開始
	 /// </summary>
	 public void StartTutorial()
	 {
		// The state must be set from user data before Process reads it.
		SetTutorialState();
		Process();
	 }

	 /// <summary>
	 /// ユーザーデータの進行状況から状態を設定
	 /// </summary>
	 public void SetTutorialState()
	 {
		int step = DATAPOOL.ROOT.userdata.tutorial_step;
		// Any saved step numerically below Battle starts at Battle; other values are cast
		// directly, even when no member has that value.
		this._state = step >= (int)TutorialState.Battle
			? (TutorialState)Enum.ToObject(typeof(TutorialState), step)
			: TutorialState.Battle;
	 }

	 /// <summary>
	 /// 次のチュートリアル
	 /// </summary>
	 public void NextTutorial()
	 {
		StartCoroutine(NextTutorialSet());
	 }

	 IEnumerator NextTutorialSet()
	 {
		// Hides the guide before checking, so a finished tutorial still leaves the window, mask
		// and stick hidden.
		GuideActive(false);

		if (!isTutorial()) yield break;

		// Picks the member with the smallest value above the current state, so steps follow
		// numeric enum order, not declaration order.
		TutorialState next =
			 Enum.GetValues(typeof (TutorialState))
			 .Cast<TutorialState>()
			 .Where(e => (int)e > (int)this._state)
			 .OrderBy(e => e)
			 .FirstOrDefault();

		// FirstOrDefault yields the enum's zero value when no member is greater than the current
		// state, which ends the chain here without reporting.
		if (next == default(TutorialState))
		{
			CodexUtil.ELog($"TutorialState is Null");
			yield break;
		}
		//マスク全開
		SetMaskMax();
		//進捗
		yield return ReportTutorial(next);
		//マスク最小
		SetMaskMin();
		//ユーザーデータのタスクチュートリアル進行状況を更新
		DATAPOOL.ROOT.userdata.tutorial_step = (int)next;

		// Reached only after ReportTutorial has finished, with the full mask shrunk again and the
		// saved step updated. isNext is cleared so an earlier advance request does not carry into
		// the new step.
		isNext = false;
		//次の状態にセット
		this._state = next;
		//ログ出力
		CodexUtil.WLog(next.ToString());
		//状態に合わせて処理
		Process();
		yield break;
	}

	 /// <summary>
	 /// Returns false only when there is no user data, or the step equals 100, and no scripted show
	 /// is running. A show started by SetShow keeps this true after the main tutorial ends, so menu
	 /// tutorials use the same advance logic.
	 /// </summary>
	 public bool isTutorial()
	 {
		bool ret = true;
		if (DATAPOOL.ROOT.userdata == null || DATAPOOL.ROOT.userdata.tutorial_step == (int)100)
		{
			if (!isTurtorial) ret = false;
		}
		return ret;
	 }

	 /// <summary>
	 /// 状態に合わせて処理
	 /// </summary>
	 private void Process()
	 {
		// Hides tips before each step; the battle path turns them on again while its requests run.
		SingletonBase<ScreenManager>.Instance.SetTipsView(false, true);

		switch (this._state)
		{
			case TutorialState.Battle:
				TutorialBattle();
				break;
			case TutorialState.Battle_end:
				BackGroundActive (true);
				BackGroundSetColor(Color.black);
				SetShow (23);
				PlayShow ();
				break;
			//ADVチュートリアル
			case TutorialState.AdvHome1:
				BackGroundActive (true);
				BackGroundSetColor(Color.black);
				// The background turns white in the effect's callback, and the ADV starts once the
				// effect observable runs as a coroutine.
				SingletonBase<ScreenManager>.Instance.GenerateScreenEffect("DiveEffect", null, ()=>
							{
								BackGroundSetColor(Color.white);
							}).StartAsCoroutine(e => TutorialADV(8000));
				break;
			case TutorialState.AdvHome2:
				SingletonBase<ScreenManager>.Instance.DestroyScreenEffect();
				BackGroundActive (true);
				BackGroundSetColor(Color.white);
				TutorialADV(8001);
				break;
			case TutorialState.AdvGacha1:
				SetMaskMax();
				BackGroundActive (true);
				BackGroundSetColor(Color.black);
				// The dive effect gets a map id only when coming from a screen other than 15.
				int ? mapid = null;
				if(SingletonBase<ScreenManager>.Instance.getLastScreenId != 15)
					mapid = diveFirstMapId;
				SingletonBase<ScreenManager>.Instance.GenerateScreenEffect("DiveEffect",mapid,()=>
						{
							BackGroundActive (false);
						}).StartAsCoroutine(e => TutorialADV(8002));
				break;
			case TutorialState.AdvGacha2:
				SetMaskMax();
				// When already on screen 15 there is no transition to wait for, so a two-second
				// timer delays the ADV instead.
				if(SingletonBase<ScreenManager>.Instance.getLastScreenId != 15)
					SingletonBase<ScreenManager>.Instance.SetNextScreen(15).StartAsCoroutine(_ => {
							TutorialADV(8003);
						});
				else
					Observable.Timer (TimeSpan.FromSeconds(2.0f)).StartAsCoroutine(_ => {
							TutorialADV(8003);
						});
				break;
			case TutorialState.AdvGacha3:
				SetMaskMax();
				if(SingletonBase<ScreenManager>.Instance.getLastScreenId != 15)
					SingletonBase<ScreenManager>.Instance.SetNextScreen(15).StartAsCoroutine(_ => {
							TutorialADV(8004);
						});
				else
					Observable.Timer (TimeSpan.FromSeconds(2.0f)).StartAsCoroutine(_ => {
							TutorialADV(8004);
						});
				break;
			//ガチャチュートリアル
			case TutorialState.Gacha:
				// Gacha, Map2 and Map3 each move to screen 15 if needed and then play a fixed show
				// scene.
				MainProcessShow (15, 30);
				break;
			case TutorialState.Map2:
				MainProcessShow (15, 35);
				break;
			case TutorialState.Map3:
				MainProcessShow (15, 26);
				break;
			//入力画面
			case TutorialState.Input:
				BackGroundActive (true);
				BackGroundSetColor(Color.white);
				//入力ダイアログ
				AssetLoader.loadPrefab("PlayerNameInputDialog").SelectMany(go => SingletonBase<ScreenManager>.Instance.ShowDialog(go,null,false)).StartAsCoroutine();
				break;
			//チュートリアル終了
			case TutorialState.Complete:
			// Sends an LTV event with a fixed id, then raises isNext.
			SingletonBase<FoxSDKManager>.Instance.SendLtv(8538);
			NextShow();
			break;
		}
	 }

	 /// <summary>
	 /// Switches to next_screen unless it is already the last screen, then builds and starts the
	 /// show; both paths run SetShow before PlayShow.
	 /// </summary>
	 void MainProcessShow(int next_screen, int tutorial_scene)
	 {
		if(SingletonBase<ScreenManager>.Instance.getLastScreenId != next_screen)
		{
			SingletonBase<ScreenManager>.Instance.SetNextScreen (next_screen).
				StartAsCoroutine (obj => {
						SetShow(tutorial_scene);
						PlayShow();
					});
		}
		else
		{
			SetShow(tutorial_scene);
			PlayShow ();
		}
	 }

	 /// <summary>
	 /// チュートリアル実行
	 /// </summary>
	 /// <param name="sid">画面ID</param>
	 public void MenuTutorial(int sid)
	 {
		CodexUtil.WLog("select menu to " + sid);
		// During the main tutorial, screen selections only advance it. Screen 15 in the Battle
		// state moves to the next step, screens 39, 24 and 17 raise isNext, and no menu tutorial
		// plays.
		if (isTutorial()) {
			if (_state == TutorialState.Battle && sid == 15) NextTutorial ();
			if (sid == 39) NextShow ();
			if (sid == 24) NextShow ();
			if (sid == 17) NextShow ();
			return;
		}
		// Outside the main tutorial, each listed screen id maps to one menu tutorial, which
		// PlayMenuTutorial shows at most once.
		switch (sid) {
		case 22:
			PlayMenuTutorial (TutorialMenu.menu_scene5);
			break;
		case 23:
			PlayMenuTutorial (TutorialMenu.menu_scene12);
			break;
		case 25:
			PlayMenuTutorial (TutorialMenu.menu_scene19);
			break;
		case 19:
			PlayMenuTutorial (TutorialMenu.menu_scene9);
			break;
		case 21:
			PlayMenuTutorial (TutorialMenu.menu_scene11);
			break;
		case 73:
			PlayMenuTutorial (TutorialMenu.menu_scene20);
			break;
		case 70:
			PlayMenuTutorial (TutorialMenu.menu_scene21);
			break;
		case 64:
			PlayMenuTutorial (TutorialMenu.menu_scene18);
			break;
		case 5:
			PlayMenuTutorial (TutorialMenu.menu_scene7);
			break;
		case 84:
			PlayMenuTutorial (TutorialMenu.menu_scene8);
			break;
		case 77:
			PlayMenuTutorial (TutorialMenu.menu_scene13);
			break;
		}
	 }

	 //実行確認
	 IEnumerator SetTutorial(int scene)
	 {
		 CodexUtil.WLog("SetTutorial is " + scene);
		 // Rows for this scene in ID order; an empty result skips the loop and goes straight to
		 // NextTutorial.
		 var _tmenu = DATAPOOL.ROOT.Tutorialmenu
			 .Where(x => x.Value.scene == scene)
			 .OrderBy(e => e.Value.ID)
			 .ToArray ();
		//吹き出し
		SetPlate (0, string.Empty);
		//マスクの形状
		SetMask (4, string.Empty, 0, 0);
		// Plate and mask are reset first, and the first row waits one second.
		yield return new WaitForSeconds (1.0f);
		
		for (var i = 0; i < _tmenu.Length; i++)
		 {
			// Each row hides the window, mask and stick, then SetPlate, SetMask and SetGazaArrow
			// show them again as the row requires.
			GuideActive ();
			_battle_proc = _tmenu[i].Value.battle_tap;
			_dialog_proc = _tmenu[i].Value.dialog;
			//吹き出し
			SetPlate(_tmenu[i].Value.window, _tmenu[i].Value.message);

			//マスクの形状
			SetMask(_tmenu[i].Value.control, _tmenu[i].Value.attention_control, _tmenu[i].Value.pointing_stick, _tmenu[i].Value.dialog);
			SetGazaArrow(_tmenu[i].Value.arrow_disp);
			CodexUtil.WLog(_tmenu[i].Value.message + " -- " + _tmenu[i].Value.control);
			// The loop waits on OnTapEvent for the row's control value before moving to the next
			// row.
			yield return OnTapEvent(_tmenu[i].Value.control).StartAsCoroutine(result => {
					CodexUtil.DLog("result = " + result);
					});
		 }

		CodexUtil.WLog ("SetTutorial End");
		// Clearing the flag before NextTutorial lets isTutorial report false again once the main
		// tutorial is finished, so NextTutorialSet stops right after hiding the guide.
		isTurtorial = false;
		NextTutorial ();
	 }

	 public void SetShow(int scene){
		// Stops any show already running so two shows never drive the mask together.
		StopShow ();
		isTurtorial = true;
		_show = SetTutorial (scene);
	 }

	 public void PlayShow(){
		StartCoroutine (_show);
	 }

	 public void NextShow(bool force = false){
		 // force lets the mask's centre button advance even when isTutorial is false.
		 if (isTutorial () || force) {
			 CodexUtil.DLog ("tutorial next show");
			 isNext = true;
		 }
	 }

	 public void StopShow(){
		GuideActive();
		// Stopping by the stored enumerator affects it only if PlayShow started it.
		if (_show != null)
			StopCoroutine (_show);
	 }

	 public int GetBattleTap()
	 {
		return _battle_proc;
	 }

	 /// <summary>
	 /// チュートリアルのバトル
	 /// </summary>
	 private void TutorialBattle ()
	 {
		// The shared stage id is set to 1, while the battle request below uses its own local stage
		// id.
		DATAPOOL.ROOT.stageId = 1;
		StartBattle().StartAsCoroutine ();
	 }

	 private IObservable<Unit> StartBattle()
	 {
		int stageId = 9999;
		string optionFlag = "*TUTORIAL";
		// The requests run one after another: map clear info, quests, gear, guardians, then stage
		// start. An error at any step ends the chain before the screen changes.
		return ObservableJRpc.MapClearInfoRequest ()
			.SelectMany (dp => ObservableJRpc.QuestEnumerate ())
			.SelectMany (dp => ObservableJRpc.GetGearList ())
			.SelectMany (dp => ObservableJRpc.AllGuardianRequest ())
			.SelectMany(dp =>
				{
					SingletonBase<ScreenManager>.Instance.SetTipsView (true, true);
					return ObservableJRpc.StageStart (stageId, optionFlag)
						.Select (_ => new GameInitializeData () { 
							 roomId = "single", 
							 stageId = stageId
						 });
				})
			 		.SelectMany (gameData => 
				 		{
							// 通信の切断
							PhotonManager.offlineMode ();
							// The battle runs in Photon offline mode with the fixed single room id
							// before switching to screen 10.
							PhotonManager.Instance.SetPlayerProperty ();
                            return SingletonBase<ScreenManager>.Instance.SetNextScreen (10, gameData);
				 		}
			 )
			.ForEachAsync (_ => SingletonBase<ScreenManager>.Instance.SetTipsView (false, true));
	 }

	 private void TutorialADV(int id){
		//マスク全開
		SetMaskMax();
		CodexUtil.WLog(id + " Tutorial Adv start");
		SingletonBase<ADVController>.Instance.ADVStart(id);
		// FirstOrDefault takes only the next ADV end event, so NextTutorial runs once per ADV.
		SingletonBase<ADVController>.Instance.ADVEndEventAsObservable().FirstOrDefault().AsUnitObservable().StartAsCoroutine(
			obj =>
			 {
				CodexUtil.WLog("--> Tutorial Adv end");
			  //次へ
			  NextTutorial();
			 });
	 }

	 void BackGroundSetColor(Color color){
		backGround.GetComponent<Image>().color = color;
	 }
	
	 /// <summary>
	 /// 背景初期化
	 /// </summary>
	 /// <param name="act">表示するか</param>
	 public void BackGroundActive(bool act)
	 {
		backGround.GetComponent<Image>().enabled = act;
	 }

	 private void CanvasOrderChange(int order){
		GetComponent<Canvas>().sortingOrder = order;
	 }

	 /// <summary>
	 /// ガイドウィンドウのセット
	 /// </summary>
	 /// <param name="pos">位置 PlatePosition</param>
	 /// <param name="message">説明文</param>
	 private void SetPlate(int pos, string message)
	 {
		 // A zero position or empty message hides the window and leaves its previous layout in
		 // place.
		 if(pos == 0 || String.IsNullOrEmpty(message))
		 {
			 this._guideWindow.gameObject.SetActive(false);
			 return;
		 }
		CodexUtil.WLog (Enum.GetName(typeof(PlatePosition), pos));

		//位置
		float height = Enum.GetName(typeof(PlatePosition), pos).StartsWith(PlatePosition.Top.ToString()) ? 1.0f :
			Enum.GetName(typeof(PlatePosition), pos).StartsWith(PlatePosition.Middle.ToString()) ? 0.5f : 0;

		// height comes from the PlatePosition name prefix: Top gives 1, Middle gives 0.5, and
		// anything else gives 0. Because it sets both anchors and the pivot, a Top plate at
		// position zero sits flush with the top edge and a bottom plate sits flush with the bottom
		// edge.
		this._guideWindow.anchorMin = new Vector2(0, height);
		this._guideWindow.anchorMax = new Vector2(1, height);
		this._guideWindow.pivot = new Vector2(0.5f, height);
		this._guideWindow.anchoredPosition = Vector2.zero;

		//説明文
		this._guideWindow.Find("message").GetComponent<Text>().text = message;

		//表示
		this._guideWindow.gameObject.SetActive(true);
	 }

	 /// <summary>
	 /// マスクのセット
	 /// </summary>
	 /// <param name="type">マスクの種類</param>
	 /// <param name="objname">注目させるオブジェクト名</param>
	 /// <param name="stick">0=ポインティングスティック非表示</param>
	 /// <param name="dialog">0=チュートリアル内から検索</param>
	 private void SetMask(int type, string objname, int stick, int dialog)
	 {
		if (this._centerMask == null) {
			 this._centerMask = _guideMask.transform.FindChild ("center").GetComponent<Image> ();
		 }

		// The centre hole image starts disabled on each call; Point mode or dialog value 1 enable
		// it again below.
		this._centerMask.enabled = false;

		Vector3 stickPos = Vector3.zero;
		Vector3 winPos = Vector3.zero;

		// Target lookup order: a SetMaskSelf object comes first. Otherwise dialog 0 searches under
		// _parent by path, and any other dialog value searches the whole scene by name.
		if(!String.IsNullOrEmpty(objname) || objSelf != null)
		{
			GameObject dialogObj = (objSelf == null && dialog != 0) ? GameObject.Find (objname) : null;
			Transform gobj = (objSelf != null) ? objSelf : 
				( 
				dialog == 0 ? _parent.transform.Find (objname) : 
				 (dialogObj != null ? dialogObj.transform : null)
				);
			if (gobj != null)
		     {
			    var t = gobj.GetComponent<RectTransform>();
				Vector2 curPos = _mainCamera.WorldToScreenPoint(t.position);
				// Target bounds in canvas space; center is anchored at the bottom-left and sized
				// to match.
				var rect = GetCanvasRect(t);
			    if (this.center == null) {
				    this.center =
					    _guideMask.transform.FindChild ("center").GetComponent<RectTransform> ();
			    }
			    var mt = _guideMask.GetComponent<RectTransform>();
			    this.center.anchorMax = new Vector2 (0.0f, 0.0f);
			    this.center.anchorMin = new Vector2 (0.0f, 0.0f);
			    this.center.transform.localPosition = new Vector3 (rect.x, rect.y, 0.0f);
			    this.center.sizeDelta = new Vector2 (rect.width, rect.height);
			    if (this.topRect == null) {
				    this.topRect =
					    _guideMask.transform.FindChild ("top").GetComponent<RectTransform> ();
			    }
			    // The side panels are sized around the hole from center's anchored position and
			    // size. With a 1000 by 2000 mask and a 200 by 100 hole at (100, 300), top is 1600
			    // high, bottom is 300 high, left is 100 wide and right is 700 wide.
			    this.topRect.SetAnchoredPos (0, 0);
			    this.topRect.sizeDelta = new Vector2 (0,
				    mt.rect.height - (this.center.anchoredPosition.y + this.center.sizeDelta.y));

			    if (this.bottomRect == null) {
				    this.bottomRect =
					    _guideMask.transform.FindChild ("bottom").GetComponent<RectTransform> ();
			    }
			    this.bottomRect.SetAnchoredPos (0, 0);
			    this.bottomRect.sizeDelta = new Vector2 (0, this.center.anchoredPosition.y);

			    if (this.leftRect == null) {
				    this.leftRect =
					    _guideMask.transform.FindChild ("left").GetComponent<RectTransform> ();
			    }
			    this.leftRect.SetAnchoredPos (0, 0);
			    this.leftRect.sizeDelta = new Vector2 (this.center.anchoredPosition.x, 0);

			    if (this.rightRect == null) {
				    this.rightRect =
					    _guideMask.transform.FindChild ("right").GetComponent<RectTransform> ();
			    }

			    this.rightRect.SetAnchoredPos (0, 0);
			    this.rightRect.sizeDelta = new Vector2 (mt.rect.width - (this.center.anchoredPosition.x + this.center.sizeDelta.x), 0);
			    // The stick goes to the target's world position; with no target it stays at the
			    // origin.
			    stickPos = gobj.transform.position;
				// The click subscription fires once and passes only when the mask type is Touch.
				// It forces isNext, clicks the target button and restores the window animator.
				if (_dialog_proc == 1)  {
				     _centerMask.enabled = true;
					windowAnime.enabled = false;
					this.center.GetComponent<Button>().OnClickAsObservableOnce().Where(x => type == (int)GuideMaskType.Touch).Subscribe(_ =>
															{
					NextShow(true);
					gobj.GetComponent<Button>().onClick.Invoke();
					_centerMask.enabled = false;
					windowAnime.enabled = true;
															});
				}
			}
			else
			{
				// A missing target falls back to a full mask.
				CodexUtil.ELog("[" + objname + "] not find");
				SetMaskMax();
			}
			// objSelf is consumed even when the lookup failed.
			objSelf = null;
		}

		// color is white; every case below sets its alpha to 0, so the panels are invisible unless
		// maskDebug raises alpha to 0.5.
		var cb = new Color (0.0f, 0.0f, 0.0f, 0.0f);
		var color = Color.white - cb;

		_guideMask.SetActive(true);

		float cord = 0.0f;
		switch((GuideMaskType)type)
		{
			//フリック中
			case GuideMaskType.Flick:
				SetMaskMax();
				color.a = 0.0f;
			break;

			//指定位置
			case GuideMaskType.Point:
					color.a = 0.0f;
					// Point is the only case that gives the centre panel an alpha of 1 through
					// SetMaskColor and turns on the window animator.
					cord = 1.0f;
					_centerMask.enabled = true;
					windowAnime.enabled = true;
				break;

			//タッチ(マスク外タップ)
			case GuideMaskType.Touch:
				color.a = 0.0f;
				break;

			//ラージタッチ画面全体
			case GuideMaskType.Large:
				SetMaskMax();
				color.a = 0.0f;
			break;

			// Any type not listed collapses all panels to zero size.
			default:
				SetMaskMin();
				color.a = 0.0f;
				break;
		}
		if(maskDebug)
		   	color.a = 0.5f;
			
		_pointStick.transform.position = stickPos;
		// The stick is shown for any nonzero stick value.
		_pointStick.SetActive(stick == 0 ? false : true);
		SetMaskColor(color, cord);
	 }

	 private void SetGazaArrow(int arrow_disp){
		_gazeArrow.SetActive(false);
		_gazeArrow.GetComponent<RectTransform>().DOKill(false);
		// Any running arrow tween is killed first; an arrow value of 0, or no cached center,
		// leaves the arrow hidden.
		if (arrow_disp == 0 || center == null) return;

		var trans = _gazeArrow.GetComponent<RectTransform> ();
		float x = 0.0f;
		float y = 0.0f;
		float moveX = 0.0f;
		float moveY = 0.0f;

		// Offsets are measured from the hole's centre. For left, a 200-wide hole and a 40-wide
		// arrow give x of -120 and a tween target of -100, a move of 20 units toward the hole.
		switch (arrow_disp) {
		case (int)ArrowDispPos.left:
			var pos1 = center.sizeDelta;
			x = -(pos1.x / 2.0f) - trans.sizeDelta.x / 2f;
			moveX = x + ARROW_TWEEN_DIFF;
			trans.rotation = Quaternion.Euler(Vector3.zero);
			break;
		case (int)ArrowDispPos.bottom:
			var pos2 = center.sizeDelta;
			y = (pos2.y / 2.0f) + trans.sizeDelta.y / 2f;
			moveY = y - ARROW_TWEEN_DIFF;
			trans.rotation = Quaternion.Euler (0.0f, 0.0f, 270.0f);
			break;
		case (int)ArrowDispPos.right:
			var pos3 = center.sizeDelta;
			x = (pos3.x / 2.0f) + trans.sizeDelta.x / 2f;
			moveX = x - ARROW_TWEEN_DIFF;
			trans.rotation = Quaternion.Euler (0.0f, 0.0f, 180.0f);
			break;
		case (int)ArrowDispPos.top:
			var pos4 = center.sizeDelta;
			y = -(pos4.y / 2.0f) - trans.sizeDelta.y / 2f;
			moveY = y + ARROW_TWEEN_DIFF;
			trans.rotation = Quaternion.Euler (0.0f, 0.0f, 90.0f);
			break;
		}

		trans.SetAnchoredPos (x, y);
		arrowMoveAfter = new Vector3 (moveX, moveY, 0);

		_gazeArrow.SetActive (true);

		GazaArrowAnimation ();
	 }

	 private void GazaArrowAnimation(){
		// Loops forever, restarting from the start position each second; the DOKill in
		// SetGazaArrow is what stops it.
		_gazeArrow.GetComponent<RectTransform>()
			.DOAnchorPos(arrowMoveAfter, 1.0f)
			.SetEase(Ease.Linear)
			.SetLoops(-1);
	 }

	 private const float ARROW_TWEEN_DIFF = 20.0f;

	 public Rect GetCanvasRect(RectTransform t)
	 {
		 // Unity returns corners as bottom-left, top-left, top-right, bottom-right, so indices 0
		 // and 2 give the rect's origin and far corner in the canvas's local space.
		 t.GetWorldCorners (m_WorldCorners);
		 var relativeTo = SingletonBase<ScreenManager>.Instance.CachedCanvas.transform;
		 for (int i = 0; i < 4; i++)
		 {
			 m_CanvasCorners[i] = relativeTo.InverseTransformPoint(m_WorldCorners[i]);
		 }
		 return new Rect (m_CanvasCorners [0].x, m_CanvasCorners [0].y, m_CanvasCorners [2].x - m_CanvasCorners [0].x,
			 m_CanvasCorners [2].y - m_CanvasCorners [0].y);
	 }

	 public void SetMaskSelf(Transform self)
	 {
		CodexUtil.WLog ("SetMaskSelf obj " + self.name);
		// Ignored outside the tutorial, so the target is stored only while a tutorial is active.
		if (!isTutorial()) return;
		objSelf = self;
	 }

	 public void CanvasActive(bool act=true){
		GetComponent<Canvas>().enabled = act;
		if (!act) _pointStick.SetActive(false);
	 }

	 public void ForceDisable(){
		_guideMask.SetActive(false);
		_pointStick.SetActive(false);
	 }

	 private void SetMaskMin()
	 {
		windowAnime.enabled = false;
		_guideMask.SetActive(true);
		// Zero size on every child, centre included, leaves all panels empty.
		foreach (Transform child in _guideMask.transform)
		{
			var rect = child.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(0, 0);
		}
	 }

	 private void SetMaskMax()
	 {
		windowAnime.enabled = false;
		_guideMask.SetActive(true);
		var canvasScaler = SingletonBase<ScreenManager>.Instance.CachedCanvasScaler;

		// Every panel except centre is sized to the scaler's reference resolution, so each side
		// panel is as large as the reference screen.
		foreach (Transform child in _guideMask.transform)
		{
			if (child.name.Contains ("center"))
				continue;

			var rect = child.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y);

			if (maskDebug)
			child.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
		}
		 
	 }

	public void SetClearMask(){
		objSelf = null;
		GuideActive ();
	}

	 private void SetMaskColor(Color color, float center = 0.0f)
	 {
		foreach (Transform child in _guideMask.transform)
		{
			// Only the centre panel takes the separate alpha.
			if (child.name == "center")
			{
			 	child.GetComponent<Image>().color = new Color(color.r,color.g,color.b,center);
			}
			else
			{
				child.GetComponent<Image>().color = color;
			}
		}
	 }

	 /// <summary>
	 /// サーバーにチュートリアルの進行状態を報告
	 /// </summary>
	 /// <returns></returns>
	 public IEnumerator ReportTutorial(TutorialState state)
	 {
		// The caller's coroutine waits until the server call finishes.
		yield return ObservableJRpc.SetTutorialStep((int)state).StartAsCoroutine();
	 }

	 public IEnumerator ReportTutorialGachaStep()
	 {
		yield return ReportTutorial (TutorialState.AdvGacha2);
	 }

	 public void SkipTutorial(){
		// Reports Complete to the server only; the local state and user data are not changed.
		StartCoroutine(ReportTutorial(TutorialState.Complete));
	 }

	public void PlayMenuTutorial(TutorialMenu menu)
	{
		this.isNext = false;
		// If the bit is already set or matchingDeck is true, the menu tutorial is skipped
		// entirely. Otherwise the bit is saved at once, before the show runs.
		if ((menu_tutorial_flg & (int)menu) == 0 && !DATAPOOL.ROOT.matchSetting.matchingDeck) { //まだ、表示されていないチュートリアルなら
			menu_tutorial_flg |= (int)menu;
			PlayerPrefsData.TutorialMenu = menu_tutorial_flg;
			if (menu == TutorialMenu.menu_scene4)
			{
				SetShow(4);
			}
			if (menu == TutorialMenu.menu_scene5)
			{
				SetShow(5);
			}
			if (menu == TutorialMenu.menu_scene6)
			{
				SetShow(6);
			}
			if (menu == TutorialMenu.menu_scene7)
			{
				SetShow(7);
			}
			if (menu == TutorialMenu.menu_scene8)
			{
				SetShow(8);
			}
			if (menu == TutorialMenu.menu_scene9)
			{
				SetShow(9);
			}
			if (menu == TutorialMenu.menu_scene10)
			{
				SetShow(10);
			}
			if (menu == TutorialMenu.menu_scene11)
			{
				SetShow(11);
			}
			if (menu == TutorialMenu.menu_scene12)
			{
				SetShow(12);
			}
			if (menu == TutorialMenu.menu_scene13)
			{
				SetShow(13);
			}
			if (menu == TutorialMenu.menu_scene14)
			{
				SetShow(14);
			}
			if (menu == TutorialMenu.menu_scene15)
			{
				SetShow(15);
			}
			if (menu == TutorialMenu.menu_scene16)
			{
				SetShow(16);
			}
			if (menu == TutorialMenu.menu_scene17)
			{
				SetShow(17);
			}
			if (menu == TutorialMenu.menu_scene18)
			{
				SetShow(18);
			}
			if (menu == TutorialMenu.menu_scene19)
			{
				SetShow(19);
			}
			// From scene20 on, menu values map to show scenes that differ from their names: 20 to
			// 24, 21 to 25, 22 to 21, 23 to 36 and 24 to 37.
			if (menu == TutorialMenu.menu_scene20)
			{
				SetShow(24);
			}
			if (menu == TutorialMenu.menu_scene21)
			{
				SetShow(25);
			}
			if (menu == TutorialMenu.menu_scene22)
			{
				SetShow(21);
			}if (menu == TutorialMenu.menu_scene23)
			{
				SetShow(36);
			}if (menu == TutorialMenu.menu_scene24)
			{
				SetShow(37);
			}

			this.PlayShow ();
		}
	}

	public void ResetMenuFlg()
	{
		// Clears only the in-memory bits; PlayerPrefsData keeps the old value until a bit is next
		// set or OnDestroy saves.
		this.menu_tutorial_flg = 0;
	}
    }
}
