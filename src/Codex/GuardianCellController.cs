/*
 * Drives one guardian thumbnail cell in a list. It fills sprites and materials either from a
 * PlayerGuardianInfo or from a static Player_guardian record, and it toggles the cover, selection,
 * lock, not-for-sale and deck overlays. Click and long-press streams emit the cell itself.
 * Selection numbers are read from the static ListCellManager.guardianSaleChecked map. Several
 * overlays share Cover, so each method that hides it first checks the overlays that still need it.
 * Methods that read guardianInfo without a null check need CreateGuardianAsObservable,
 * SetThumbnail or SetRoomListCell to run first.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GuardianCellController : MonoBehaviour {

		/// <summary> ボタン </summary>
		[SerializeField]
		private Button selfButton;

		/// <summary> サムネイル </summary>
		[SerializeField]
		private Image Thumnail;

		// 属性アイコン
		[SerializeField]
		private Image Element;

		// レアリティアイコン
		[SerializeField]
		private Image Rare;

		[SerializeField]
		private Image TextBack;

		/// <summary> ガーディアンレベル </summary>
		[SerializeField]
		private GameObject Lv;

		/// <summary> ガーディアンレベル数値 </summary>
		[SerializeField]
		private Text Level;

		/// <summary> カバー </summary>
		public Image Cover;

		/// <summary> デッキ登録アイコン </summary>
		public Image DeckSetIcon;

		/// <summary> 選択時アイコン </summary>
		[SerializeField]
		private Image Select;

		/// <summary> 限界突破アイコン </summary>
		[SerializeField]
		private Image NoticeMark;

		[SerializeField]
		private Image notSale;

		/// <summary> クエストアイコン </summary>
		[SerializeField]
		private Image questIcon;

		/// <summary> 戦闘グループアイコン </summary>
		[SerializeField]
		private Image Organization;

		[SerializeField]
		ObservableLongPointerDownTrigger longDown;

		/// <summary> ロックマーク </summary>
		public Image Lock;


		// 《 プライベート変数 》
		// =================================

		/// <summary> ガーディアン情報 </summary>
		[SerializeField, ReadOnly]
		private PlayerGuardianInfo guardianInfo;

		public int cellIndex;

		/// <summary> ロックマーク購読 </summary>
		private System.IDisposable lockSubscription;

		public PlayerGuardianInfo GuardianInfo {
			get { return this.guardianInfo;}
		}

		/// <summary>
		/// このセルのviewの更新用ストリーム
		/// </summary>
		/// <returns>The view update as observable.</returns>
		public IObservable<Unit> CreateGuardianAsObservable(PlayerGuardianInfo data, bool isDialog = false) {
			// Nothing runs until the returned observable is subscribed.
			return Observable.FromCoroutine(() => CreateGuardian(data, isDialog));
		}

		private IEnumerator CreateGuardian(PlayerGuardianInfo data, bool isDialog){
			this.guardianInfo = data;

			// In dialog mode the selection icon keeps whatever state it already has.
			if (!isDialog) {
				// 選択アイコンの表示切分け
				if (ListCellManager.guardianSaleChecked.ContainsKey (guardianInfo)) {
					// Index 1 of the stored entry is the selection number. For example, an entry
					// whose second element is 2 shows the "g_selection_2" sprite.
					var selectNo = ListCellManager.guardianSaleChecked [guardianInfo] [1];
					setSelectionIcon (selectNo);
				} else {
					unsetSelectionIcon ();
				}
			}

			/* サムネイル */
			Thumnail.enabled = false;
			// If the guardian has no thumbnail, the sprite already on the image stays in place.
			Thumnail.sprite = guardianInfo.thumbnail() != null ? guardianInfo.thumbnail() : Thumnail.sprite;
			Thumnail.material = guardianInfo.sd.Material();
			Thumnail.enabled = true;
			/* 属性アイコン */
			Element.sprite = guardianInfo.elementSprite ();
			/* ロック */
			Lock.sprite = SpriteLoader.loadSprite ("g_thumbnail_favoriteicon");
			// Renames the GameObject after the guardian.
			this.name = guardianInfo.Name;

			// The lock icon follows IsSelectionRP. The subscription is tied to this object, and
			// the previous guardian's subscription is disposed before a new one is made.
			if (lockSubscription != null) {
				lockSubscription.Dispose ();
			}
			// Lock is passed as state, so the lambda captures nothing.
			lockSubscription = guardianInfo.IsSelectionRP.SubscribeWithState (Lock, (flag, img) => img.enabled = flag)
				.AddTo (this);

			/* レア度　*/
			Rare.sprite = guardianInfo.sd.raritySprite();

			// There is no wait before this point, so the coroutine and its observable finish after
			// a single pass.
			yield break;
		}

		// ガーディアン情報を取得
		public void SetPlayerGuardian(Datapool.Staticdata.Player_guardian guardian){
			// This path leaves guardianInfo as it was. The optional parts are null-checked before
			// being hidden.
			Thumnail.sprite = guardian.thumbnail ();
			Thumnail.material = guardian.Material ();
			Element.sprite = guardian.elementSprite ();
			if (Lock != null) {
				Lock.sprite = null;
				Lock.enabled = false;
			}
			Rare.sprite = guardian.raritySprite();
			if (Level != null) {
				Level.enabled = false;
			}
			if (Lv != null) {
				Lv.SetActive (false);
			}
			if (TextBack != null) {
				TextBack.enabled = false;
			}
		}

		/// <summary>
		/// Only the thumbnail, material and element change. guardianInfo is replaced, but the
		/// selection, lock and level displays are not refreshed.
		/// </summary>
		public void SetThumbnail(PlayerGuardianInfo guardian){
			this.guardianInfo = guardian;
			Thumnail.sprite = guardian.thumbnail ();
			Thumnail.material = guardian.sd.Material();
			Element.sprite = guardian.elementSprite ();
		}

		/// <summary>
		/// Types 1 to 3 pick a quest sprite. Any other value hides the icon's GameObject, and none
		/// of the cases calls SetActive(true).
		/// </summary>
		public void SetQuestIcon(int type) {
			switch (type) {
			case 1: 	// メイン	
				questIcon.sprite = SpriteLoader.loadSprite ("quest1_main");
				break;
			case 2: 	// サブ	
				questIcon.sprite = SpriteLoader.loadSprite ("quest1_sub");
				break;
			case 3: 	// 期間限定	
				questIcon.sprite = SpriteLoader.loadSprite ("quest1_limited");
				break;
			default: 		// それ以外なら表示しない	
				questIcon.gameObject.SetActive (false);
				break;
			}
		}

		/// <summary>
		/// ルーム一覧のセルにガーディアンとレベルを表示するファンクション。
		/// </summary>
		/// <param name="guardian">ガーディアン</param>
		/// <param name="level">レベル</param>
		public void SetRoomListCell(Datapool.Staticdata.Player_guardian guardian, string level){
			// Wraps the static record so that guardianInfo is not null for later calls.
			guardianInfo = new PlayerGuardianInfo (guardian);
			Thumnail.sprite = guardian.thumbnail ();
			Thumnail.material = guardian.Material ();
			Element.sprite = guardian.elementSprite ();
			Level.text = level;
			Lock.sprite = null;
			Lock.enabled = false;
			Rare.sprite = null;
			Rare.enabled = false;
			Level.enabled = true;
			Lv.SetActive (true);
			TextBack.enabled = true;
		}

		/// <summary>
		/// セルがクリックされたときに発行されるオブザーバブル
		/// </summary>
		/// <returns>The click as observable.</returns>
		public IObservable<GuardianCellController> onClickAsObservable() {
			// Each click emits this cell, so one subscriber can tell many cells apart.
			return selfButton.OnClickAsObservable()
				.Select(_ => this);
		}

		public IObservable<GuardianCellController> onLongDownAsObservable() {
			// Long presses are dropped while TutorialController reports that the tutorial is
			// running.
			return longDown.OnLongPointerDownAsObservable()
				.Where(_ => !SingletonBase<TutorialController>.Instance.isTutorial())
				.Select(_ => this);
		}

		/// <summary>
		/// Holds the last index passed to setSelectionIcon. unsetSelectionIcon does not reset it.
		/// </summary>
		public int selectionId {
			get;
			set;
		}

		/// <summary>
		/// セルに表すアイコンと1~3のidをセットする
		/// これで選択状態だというアイコンを出す
		/// </summary>
		/// <param name="index">Index.</param>
		public void setSelectionIcon(int index){
			// The sprite name is built from the index, so 3 loads "g_selection_3". The cover is
			// shown together with the mark.
			Select.sprite = SpriteLoader.loadSprite ("g_selection_" + index);
			Select.enabled = true;
			Cover.enabled = true;
			selectionId = index;
		}

		public void updateSelectionIcon() {
			// Returns early if no guardian has been assigned yet.
			if (guardianInfo == null) {
				return;
			}
			// 選択アイコンの表示切分け
			if (ListCellManager.guardianSaleChecked.ContainsKey (guardianInfo)) {
				var selectNo = ListCellManager.guardianSaleChecked [guardianInfo] [1];
				this.setSelectionIcon (selectNo);
			} else {
				unsetSelectionIcon ();
			}
		}

		/// <summary>
		/// One flag drives both the cover and the battle-group icon. DeckSetIcon is not touched
		/// here.
		/// </summary>
		public void DeckSetting(bool isdeck){
			Cover.enabled = isdeck;
			Organization.enabled = isdeck;
		}

		public void unsetSelectionIcon() {
			Select.enabled = false;
			// The cover stays while the battle-group icon or the not-for-sale marker still needs
			// it.
			if (Organization.enabled || notSale.gameObject.activeSelf) {
				;
			} else {
				Cover.enabled = false;
			}
		}


		public void SelectMaxAction() {
			// Shows the cover without changing Select or selectionId.
			Cover.enabled = true;
		}

		public void SelectAllResetAction() {
			// The cover is removed only if neither the not-for-sale marker nor a selection holds
			// it. Organization is not checked here.
			if (!notSale.gameObject.activeSelf && !Select.enabled) {
				Cover.enabled = false;
			}
		}

		public void setDisable() {
			// Blocks clicks, shows the cover and turns on the not-for-sale marker. setEnable
			// reverses these three steps.
			selfButton.interactable = false;
			Cover.enabled = true;
			notSale.gameObject.SetActive (true);
		}

		public void setEnable() {
			selfButton.interactable = true;
			// A selected cell keeps its cover when it is re-enabled.
			if (Select.enabled) {
				;
			} else {
				Cover.enabled = false;
			}
			notSale.gameObject.SetActive (false);
		}

		public void setSaleDialogMode() {
			selfButton.interactable = false;
			TextBack.enabled = false;
			Level.enabled = false;
			Lv.SetActive(false);
			Rare.enabled = true;
			Lock.enabled = false;
			// NoticeMark is turned on only for isRarityOver4 guardians, and nothing in this method
			// turns it off.
			if (guardianInfo.isRarityOver4) {
				NoticeMark.enabled = true;
			}
		}

		public void SetSortStatusMode(int sortkey) {
			// Key 3 shows rarity. Keys 1, 2 and 12 show the level through LevelStr. Keys 4 to 9
			// and 11 write a stat into Level with the Lv label hidden. Key 10 writes the race
			// name. Any other key leaves the cell unchanged. For example, key 5 writes
			// MaxAtkRP.Value into Level.
			switch (sortkey) {
			case 3:
				TextBack.enabled = false;
				Level.enabled = false;
				Lv.SetActive (false);
				Rare.enabled = true;
				break;
			case 1:
			case 2:
			case 12:
				guardianInfo.LevelStr (Level);
				Lv.SetActive (true);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 4:
				Level.text = this.guardianInfo.MaxHpRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 5:
				Level.text = this.guardianInfo.MaxAtkRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 6:
				Level.text = guardianInfo.MaxDefRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 7:
				Level.text = guardianInfo.MaxMagAtkRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 8:
				Level.text = guardianInfo.MaxMagDefRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 9:
				Level.text = guardianInfo.MaxLuckRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 10:
				Level.text = guardianInfo.RaceName;
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			case 11:
				Level.text = this.guardianInfo.RebornCountRP.Value.ToString ();
				Lv.SetActive (false);
				TextBack.enabled = true;
				Level.enabled = true;
				Rare.enabled = false;
				break;
			}
		}

		/// <summary>
		/// ガーディアン売却のダイアログ表示時に
		/// 照会するオブザーバー
		/// </summary>
		/// <returns>The view as observable.</returns>
		public IObservable<bool> UpdateViewAsObservable() {
			// Throws if guardianInfo was never assigned.
			return guardianInfo.IsSelectionRP.AsObservable ();
		}

		/// <summary>
		/// 売却ダイアログ上で選んだガーディアンに対して
		/// サムネイルとレベルを表示
		/// </summary>
		/// <param name="guardian">Guardian.</param>
		/// <param name="level">Level.</param>
		public void CreateThumnailAndLv(Datapool.Staticdata.Player_guardian guardian, string level){
			// Unlike SetRoomListCell, this leaves guardianInfo, element, rarity and lock
			// untouched.
			Thumnail.sprite = guardian.thumbnail ();
			Thumnail.material = guardian.Material ();
			Level.text = level;
			Level.enabled = true;
			Lv.SetActive (true);
			TextBack.enabled = true;
		}
	}
}
