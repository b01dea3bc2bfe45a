/*
 * Shows one item in a guardian item list and reports its clicks. A cell is filled either by set,
 * from raw values, or by setInfo, which also calls setMask to decide whether the item can be used
 * on the given guardian. That decision sets clickEnable, the button's enabled state and a mask
 * overlay. The two click streams differ: one checks clickEnable on every click, the other only
 * once, when the stream is built.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
		public class GuardianItemCell : MonoBehaviour {
				[SerializeField] private Image itemThumbnail;
				[SerializeField] private Text stackText;
				[SerializeField] private Text itemName;
				[SerializeField] private Text itemExplain;
				[SerializeField] private Image availableMark;
				[SerializeField] private Image Mask;
				[SerializeField] private Button selfButton;

				/// <summary>
				/// Assigned by setInfo, then read by setMask and by onClickCellInfo at each click.
				/// </summary>
				public ItemStoneInfo _info;
				/// <summary>
				/// Value emitted by onClickCell. It is changed only when set receives a positive
				/// count.
				/// </summary>
				private int item;
				private bool clickEnable;

				void Start(){
				}

		/// <summary>
		/// The filter reads clickEnable on every click, so later calls to setEnable or setMask
		/// affect an existing subscription.
		/// </summary>
		public IObservable<ItemStoneInfo> onClickCellInfo() {
			return selfButton.OnClickAsObservable()
				.Select(_ => _info)
				.Where(_ => clickEnable);
		}

				/// <summary>
				/// clickEnable is read once, when this method is called. A stream built while
				/// disabled keeps emitting -1. A stream built while enabled keeps emitting the
				/// current item on every click, even if clickEnable later turns false.
				/// </summary>
				public IObservable<int> onClickCell(){
			return clickEnable ? selfButton.OnClickAsObservable()
				.Select(_ => item) : selfButton.OnClickAsObservable()
				.Select(_ => - 1);
		}

		/// <summary>
		/// A count of zero or less hides the whole cell and leaves item and all texts unchanged.
		/// With isMaterialize, a count of 3 shows as "3" followed by a smaller "/10".
		/// </summary>
		public void set(int _item, int num, string name, string thumbnail, string explain = null, bool mark = false, bool isMaterialize = false)
		{
			if (num > 0) {
				item = _item;
				stackText.text = num.ToString() + (isMaterialize ? "<size=22>/10</size>" : string.Empty);
				itemName.text = name;
				itemThumbnail.sprite = SpriteLoader.loadSprite(thumbnail);
				itemThumbnail.material = SpriteLoader.MaskMat(thumbnail);
				itemExplain.text = explain;
				availableMark.enabled = mark;
			}
			else gameObject.SetActive(false);

		}

		public void setInfo(ItemStoneInfo info, PlayerGuardianInfo pgInfo){
			// _info must be assigned before setMask, because setMask switches on its EffType.
			_info = info;
			setMask(pgInfo);
			stackText.text = info.Num.ToString();
			itemName.text = info.Name;
			itemThumbnail.sprite = info.sd.Sprite();
			itemThumbnail.material = info.sd.Material();
			itemExplain.text = info.Explain;
			availableMark.enabled = false;
		}

		public void setEnable(bool _isEnable)
		{
			clickEnable = _isEnable;
		}

		/// <summary>
		/// Effect types 1 to 7 each read one value of the guardian, from AddedMaxHp through
		/// NecessaryExp, and a value of zero or less disables the item. For example, EffType 1 with
		/// AddedMaxHp 0 disables the button and shows the mask. Any other EffType leaves the item
		/// enabled.
		/// </summary>
		public void setMask(PlayerGuardianInfo pgInfo){
			bool isEnable = true;

			switch(_info.EffType){
				case 1:
					int maxHp = pgInfo.AddedMaxHp;
					if (maxHp <= 0) isEnable = false;
					break;

				case 2:
					int maxAtk = pgInfo.AddedMaxAtk;
					if (maxAtk <= 0) isEnable = false;
					break;

				case 3:
					int maxDef = pgInfo.AddedMaxDef;
					if(maxDef <= 0) isEnable = false;
					break;

				case 4:
					int maxMagAtk = pgInfo.AddedMaxMagAtk;
					if (maxMagAtk <= 0) isEnable = false;
					break;

				case 5:
					int maxMagDef = pgInfo.AddedMaxMagDef;
					if (maxMagDef <= 0) isEnable = false;
					break;

				case 6:
					int maxLuck = pgInfo.AddedMaxLuck;
					if (maxLuck <= 0) isEnable = false;
					break;

				case 7:
					int exp = pgInfo.NecessaryExp;
					if (exp <= 0 ) isEnable = false;
					break;

			}
			// This overwrites whatever setEnable set earlier.
			clickEnable = isEnable;
			selfButton.enabled = isEnable;
			Mask.enabled = !isEnable;
		}
		}
}
