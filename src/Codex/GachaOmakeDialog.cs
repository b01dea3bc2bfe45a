/*
 * Dialog that lists extra gacha rewards handed in as its Argument. BeforeInitializeScreen builds
 * one GachaOmakeReward cell per entry under Container, then wires the close button.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Codex.Gacha;
using Unity.Linq;
using SRPG;

namespace Codex
{
	public class GachaOmakeDialog : ScreenBase
	{
		[SerializeField] Button closeButton;
		[SerializeField] GameObject Container;
		[SerializeField] GameObject cellRes;
		protected override IEnumerator BeforeInitializeScreen (IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// スクリーン初期化前にしたい処理を書く

			var items = (Argument as GachaExtraData[]);
			SetGetItems(items);
			closeButton.OnClickAsObservable ()
				.Subscribe (_ =>
				            {
				            	SingletonBase<ScreenManager>.Instance.CloseDialog();
				            }).AddTo (gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData ()
		{
			// 初期APIリクエスト処理を書く(APIが無くても空のコルーチンは必要)
			yield break;
		}

		public void SetGetItems(GachaExtraData[] items)
		{
			foreach(var item in items)
			{
				// The cellRes prefab must carry a GachaOmakeReward, or cell is null here.
				var cell = Container.Add(cellRes).GetComponent<GachaOmakeReward>();
				cell.SetItem(item);
			}
		}
	}
}
