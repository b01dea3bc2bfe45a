/*
 * Lets the player pick another held guardian of the same origin as material for rebirthing the
 * current guardian, then plays the rebirth sequence. setGuardianInfo must come first: it stores
 * the guardian, fills the set and parameter views, and builds one cell per eligible material.
 * BeforeInitializeScreen then waits for the icon sheet and sound effect to load, and wires cell
 * clicks and the apply button into makeDialog. makeDialog confirms the choice, calls the server,
 * and plays the inheritance effect and the stat count-up. It then refreshes both lists and shows
 * the result dialog, with touch input blocked from the server call until that dialog emits.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CodeStage;
using Datapool;
using Datapool.Inventory;
using Datapool.Staticdata;
using Unity.Linq;
using UniRx;
using CONSTPARAM;

namespace Codex
{
	public class GuardianRebornScreen : GuardianCommonScreen
	{
		private const int SE_ID_REBORN = 231;

		[SerializeField]
		private GameObject				goContainer;
		[SerializeField]
		private GameObject				resReborncell;
		[SerializeField]
		private GuardianParam			guardianParam;
		[SerializeField]
		private GuardianSet				guardianSet;
		[SerializeField]
		private ShakeXLoop				xLoop;
		[SerializeField]
		private GameObject				notGuardianText;
		[SerializeField]
		private GameObject				resCheckDialog;
		[SerializeField]
		private GameObject				resSelectDialog;
		[SerializeField]
		private Button					ApplyButton;

		[SerializeField]
		private List<PlayerGuardianInfo>	haveGuardians	= new List<PlayerGuardianInfo>();

		private PlayerGuardianInfo		guardian;
		private int						havaCount;
		private GuardianListCommon      guardianList;

		private IEnumerable<RebornCell>	cellList 		= new List<RebornCell>();

		private GearInheritanceEffecrt	InheritanceEffect;

		/// <summary>
		/// Reads guardian.sd, so setGuardianInfo must already have run; a null guardian throws
		/// here.
		/// </summary>
		override protected IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			// スプライトのロード、SEのロードの待機.
			IObservable<Unit> task1 = SpriteLoader.LoadSpriteSheet(guardian.sd.TpsheetIcon(), this);
			IObservable<Unit> task2 = PreloadEffectSE();
			yield return Observable.WhenAll (task1, task2).StartAsCoroutine();

			// Shared by both streams below: each cell click overwrites it, and makeDialog reads
			// whatever cell was picked last.
			PlayerGuardianInfo selection = null;
			ApplyButton.interactable = false;
			IObservable<Unit> cellClickStream = onClickCellAsObservable ()
				.Do (cell =>
				{
					ApplyButton.interactable = true;
					cellList.ForEach( x => x.SelectionFrameEnable(false));
					cell.SelectionFrameEnable(true);
					selection = cell.gInfo;
					// Previews the bonus for one rebirth past the picked cell's count; a cell at
					// count 2 shows the bonus for 3.
					guardianParam.RebornBonusText(cell.gInfo.RebornCountRP.Value+1);
				} )
				.AsUnitObservable ();

			// Zip pairs the nth cell click with the nth apply click. FirstOrDefault ends the chain
			// after one dialog run, and RepeatUntilDestroy subscribes again for the next round
			// until the screen is destroyed.
			Observable.Zip (cellClickStream, ApplyButton.OnClickAsObservable ())
				.SelectMany (_ => makeDialog (selection))
				.FirstOrDefault ()
				.RepeatUntilDestroy (this)
				.Subscribe (_ =>
				{
					// Runs after each dialog run, whatever its outcome, clearing every frame and
					// disabling apply until a new cell is picked.
					cellList.ForEach( x => x.SelectionFrameEnable(false));
					ApplyButton.interactable = false;
				}).AddTo (this);
			yield break;
		}

		override public IEnumerator InitialRequestData ()
		{
			yield break;
		}

		//システムダイアログのopen
		public override void ViewWillDisapearDialog ()
		{
			// Hides the bonus preview before the base class opens the system dialog.
			guardianParam.RebornBonusTextSetActive (false);
			base.ViewWillDisapearDialog ();
		}

		private IEnumerator makeDialog(PlayerGuardianInfo gInfo)
		{
			GameObject checkDialog = null;
			bool buttonResult = false;

			// A guardian already at count 6 gets the max warning instead of the material check
			// dialog.
			if (guardian.RebornCountRP.Value >= 6)
			{
				//transcendence max warning
				IObservable<bool> task = ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.REBORN_MAX_WARNING)
					.Do(_ => ScreenManager.Instance.CloseDialog(false))
					.Select(db => db == DialogButton.OK ? false : true);
				yield return task.StartAsCoroutine (x => buttonResult = x, CancellationToken.Empty);
			}
			else
			{
				yield return ScreenManager.Instance.ShowDialog (resCheckDialog, new PlayerGuardianInfo[] { guardian, gInfo })
					.StartAsCoroutine (result => checkDialog = result, CancellationToken.Empty);
				var dialog = checkDialog.GetComponent<PersonalCheckDialog>();
				yield return dialog.OnClickButtonsAsObservable()
					.StartAsCoroutine(result => buttonResult = result, CancellationToken.Empty);
			}
			// Hidden on both paths, so the preview never stays over the result.
			guardianParam.RebornBonusTextSetActive (false);

			//確認ダイアログでOKを選択した場合のみ
			if(buttonResult)
			{
				TouchEventKill (true);

				// Gear flags and stats are captured before the server call; IsGearUnlock and
				// CountUpParam compare against them.
				bool[] oldGuardianVal = {guardian.IsLegGearOpen, guardian.IsOtherGearOpen};
				int[] old_guardianParam = { guardian.MaxHp, guardian.MaxLuck, guardian.MaxAtk, guardian.MaxDef, guardian.MaxMagAtk, guardian.MaxMagdef };
				PlayerGuardianInfo newGuardian = null;
				//転生後の転生武器階数を求める
				int afterRebornCount = Mathf.Min(6, guardian.RebornCountRP.Value + gInfo.RebornCountRP.Value + 1);
				//符号リスト取得
				Personalitybonus pBonus = DATAPOOL.ROOT.Personalitybonus.Values.FirstOrDefault(x => x.reincarnation == afterRebornCount);
				
				guardianParam.SetEffectTime (true);
				yield return ObservableJRpc.GuardianRebornScreen (guardian.uniqueId, gInfo.uniqueId, guardian.PersonalId)
					.StartAsCoroutine (result => newGuardian = result, CancellationToken.Empty);

				// Must follow the server call, because it reads newGuardian's gear flags.
				var isGearUnlock = IsGearUnlock (oldGuardianVal, newGuardian);
				yield return InheritanceSeqence (gInfo, isGearUnlock).StartAsCoroutine ();

				//在籍パラメータ差分カウントアップ
				yield return StartCoroutine (guardianParam.CountUpParam (old_guardianParam, newGuardian));
				guardianParam.SetEffectTime (false);
				//攻撃力更新、サーチリストの更新
				guardianList.UpdateListView ();
				//持ち駒リスト更新
				UpdateList();
				//結果ダイアログ表示
				ShowDialog (resSelectDialog, new PersonalSelectInfo (pBonus, guardian, isGearUnlock))
					.Subscribe(_ => TouchEventKill(false))
					.AddTo (this.gameObject);
			}
			// Runs whether or not the player confirmed, so the empty-material message matches
			// havaCount.
			GuardianHaveCheck ();
		}

		bool IsGearUnlock(bool[] oldGd, PlayerGuardianInfo newInfo)
		{
			// old[0] is leg gear and old[1] is other gear, both before rebirth. If both were
			// already open, nothing can unlock.
			if (oldGd [0] && oldGd[1])
			{
				return false;
			}
			// True only when a slot closed before is open after: old {false, true} and new
			// IsLegGearOpen true gives true.
			if ((!oldGd [0] && newInfo.IsLegGearOpen) || (!oldGd [1] && newInfo.IsOtherGearOpen))
			{
				return true;
			}
			return false;
		}

		//装備継承演出
		IObservable<Unit> InheritanceSeqence(PlayerGuardianInfo matGuardian, bool isUnlockGear)
		{
			return AssetLoader.loadPrefab ("GearInheritanceEffecrt")
				.Select (prefab => {
					var canvasObject = ScreenManager.Instance.canvasObject;
					return canvasObject.Add(prefab,TransformCloneType.KeepOriginal).GetComponent<GearInheritanceEffecrt>();
				})
				.SelectMany (effect =>
				{
					// Kept in the field so OnReleaseResources can destroy the effect if the screen
					// is released mid-animation.
					InheritanceEffect = effect;
					SePlayer.Instance.Play (SE_ID_REBORN);
					effect.EffectStart(guardian.sd, matGuardian.sd, isUnlockGear);
					// Completes once the effect signals its end, after destroying the instance and
					// clearing the field.
					return effect.EffectEndAsObservable().ForEachAsync (_ => {
						effect.Destroy();
						InheritanceEffect = null;
					});
				});
		}

		public override void setGuardianCellData (GuardianListCommon guardianList)
		{
			this.guardianList = guardianList;
		}
		public override void setGuardianInfo (PlayerGuardianInfo data)
		{
			this.guardian = data;
			//ガーディアンセットデータ登録.
			guardianSet.SetDataAsync (guardian).Subscribe().AddTo (this);
			//ガーディアンパラメータデータ登録.
			guardianParam.SetData (guardian);
			//持ち駒リスト更新
			UpdateList ();
		}

		private void UpdateList()
		{
			int count = 0;
			goContainer.transform.Children().Destroy (false);
			// Keeps held guardians with the same OriginID, minus the current one.
			haveGuardians = DatapoolExtensionForPlayerGuardian
				.HaveGuardians (DATAPOOL.ROOT)
				.Where (x => x.OriginID == guardian.OriginID)
				.Where (x => x.uniqueId != guardian.uniqueId)
				.ToList ();
			//在籍ガーディアンのキャラと素材選択キャラが一致しているか
			foreach (PlayerGuardianInfo item in haveGuardians)
			{
				// Party members stay in haveGuardians but get no cell and are not counted toward
				// havaCount.
				if(item.isParty)
				{
					continue;
				}
				else
				{
					count++;
					GameObject go = goContainer.Add(resReborncell,TransformCloneType.KeepOriginal);
					var cell = go.GetComponent<RebornCell>();
					cell.SetDataAsync(item).Subscribe().AddTo (this);
				}
			}
			havaCount = count;
			// With zero non-party materials, the empty-material message replaces the list.
			GuardianHaveCheck ();
		}

		private IObservable<RebornCell> onClickCellAsObservable()
		{
			// Stores the cells so the click handlers can clear every selection frame.
			cellList = goContainer.Children().OfComponent<RebornCell>();
			return Observable.Merge (cellList.Select (cell => cell.onClickAsObservable ()));
		}

		protected override void ScreenAnimated ()
		{
			base.ScreenAnimated ();
			xLoop.Set (-5f, 1f);
			xLoop.enabled = true;
		}

		//素材が一つも所持できていないかの判定
		private void GuardianHaveCheck()
		{
			// Reset first, so the message only shows when havaCount is zero or less; xLoop is
			// hidden along with it.
			notGuardianText.SetActive (false);
			if (havaCount <= 0)
			{
				xLoop.gameObject.SetActive (false);
				notGuardianText.SetActive (true);
			}
		}

		private IObservable<Unit> PreloadEffectSE()
		{
			var playSeIds = new int[] { SE_ID_REBORN };
			var seLoads = playSeIds.Select( seId =>
				{
					return SePlayer.Instance.LoadAsync(seId);
				});
			// Completes once every listed effect load has finished.
			return Observable.WhenAll (seLoads);
		}

		public override void OnReleaseResources ()
		{
			base.OnReleaseResources ();
			// Covers release during InheritanceSeqence, when the effect has not yet destroyed
			// itself.
			if (InheritanceEffect != null)
			{
				InheritanceEffect.Destroy ();
				InheritanceEffect = null;
			}
		}
	}
}
