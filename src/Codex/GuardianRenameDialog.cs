/*
 * Shows the passed guardian's details and sends a new name to the server. BeforeInitializeScreen
 * reads the guardian from Argument, loads its sprite sheet, fills the labels and builds the
 * guardian cell. Handlers that depend on the initial request are wired only once that request
 * emits: the lock icon, the decide button and the input tracking. SetDetailDatas must be called
 * before then, because the lock icon reads the flag it sets.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Datapool.Staticdata;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using OutGameDataCache;

namespace Codex
{
	public class GuardianRenameDialog : ScreenBase
	{
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Button decideButton;
		[SerializeField]
		private Image Thumbnail;
		[SerializeField]
		private Image Element;
		[SerializeField]
		private Image Rarity;
		[SerializeField]
		private Text Name;
		[SerializeField]
		private Text MaxLevel;
		[SerializeField]
		private Text CurrentLevel;
		[SerializeField]
		private Text Type;
		[SerializeField]
		private InputField inputField;

		[SerializeField]
		private GuardianCellController guardianCell;

		private Text	           changedName;
		private string newName = string.Empty;
		private PlayerGuardianInfo guardianInfo;
		private bool isLockGuardian;

		override protected IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			// Argument must be a PlayerGuardianInfo; any other type gives null, and the sprite
			// load below throws.
			guardianInfo = Argument as PlayerGuardianInfo;
			//スプライトロード待機
			yield return	SpriteLoader.LoadSpriteSheet(guardianInfo.tpsheet,this)
				.StartAsCoroutine ();

			setPlayerGuardianInfo ();
			yield return guardianCell.CreateGuardianAsObservable (guardianInfo, true).StartAsCoroutine ();

			cancelButton.OnClickAsObservable ().Subscribe (_ => {
				ScreenManager.Instance.CloseDialog (false);
			}).AddTo (this.gameObject);

			// Lock state and button handlers wait for the initial request, so isLockGuardian must
			// be set by then.
			initialRequestDataAsObservable.Subscribe (xx => {
				if(isLockGuardian)
				{
					guardianCell.Lock.gameObject.SetActive(true);
				}
				else
				{
					guardianCell.Lock.gameObject.SetActive(false);
				}

				// Each decide click sends guardianInfo's id with the latest text. On success this
				// dialog closes and a completion dialog opens, which itself closes on its first
				// button result.
				decideButton.OnClickAsObservable()
					.SelectMany(_ => ObservableJRpc.SetName(guardianInfo.uniqueId,newName))
					.Subscribe(dp =>
				{
					ScreenManager.Instance.CloseDialog (false);
					ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.GUARDIAN_RENAME_COMPLETE,newName)
						.FirstOrDefault()
						.StartAsCoroutine(db =>
						{
							ScreenManager.Instance.CloseDialog(true);
						});
				}).AddTo (this);

				// Both value changes and end-of-edit write newName, so decide uses the current
				// field text.
				inputField.OnValueChangedAsObservable().Subscribe(value =>
				{
					newName = value;
				}).AddTo(this.gameObject);

				inputField.OnEndEditAsObservable().Subscribe(value =>
				{
					newName = value;
				}).AddTo(this.gameObject);
			}).AddTo (this.gameObject);
			yield break;
		}

		override public IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public void setPlayerGuardianInfo ()
		{
			Thumbnail.sprite = guardianInfo.thumbnail ();
			Thumbnail.material = guardianInfo.sd.IconMaterial();

			Element.sprite = guardianInfo.elementSprite ();

			Rarity.sprite = guardianInfo.sd.raritySprite ();

			Name.text = guardianInfo.Name;
			guardianInfo.LevelStr(CurrentLevel);
			// LevelCap 80 shows as "/80", next to the current level text.
			MaxLevel.text = "/" + guardianInfo.LevelCap.ToString();

			Type.text = guardianInfo.PersonalNameRP.Value;
		}

		//details get data
		public void SetDetailDatas(Text textName , bool isLock)
		{
			changedName = textName;
			isLockGuardian = isLock;
		}
	}
}
