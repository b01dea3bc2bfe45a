/*
 * Lists the magic stones received from a sale. The stone array comes in as Argument. The magic
 * stone sprite sheet loads before the cells are built, and the close button shuts the dialog.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Datapool;
using Datapool.Staticdata;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GuardianSaleResultDialog : ScreenBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private GameObject  gridContainer;
		[SerializeField]
		private GameObject  cellRes;

		override protected IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			// A null or non-array Argument leaves stones null, and setGetItemStones then throws.
			var stones = Argument as item_stone_t[];

			//DialogCellSpriteLoad
			yield return SpriteLoader.LoadSpriteSheet (CONSTPARAM.Spritesheet.ENUM_ID.MAGIC_STONE, this)
				.StartAsCoroutine ();

			setGetItemStones (stones);

			closeButton.OnClickAsObservable ().Subscribe (_ =>
			{
				ScreenManager.Instance.CloseDialog (false);
			}).AddTo (this.gameObject);
			yield break;
		}

		override public IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public void setGetItemStones (item_stone_t[] stones)
		{
			// Each stone becomes one reward entry with its id and amount; a stone with num 5 shows
			// as 5.
			var items = stones.Select(stone => new CodexRewardData(stone.id, 2, stone.num));
			foreach (var item in items)
			{
				var cell = gridContainer.Add(cellRes, TransformCloneType.KeepOriginal).GetComponent<RewardDialogCell> ();
				cell.SetReward (item);
			}
		}
	}
}
