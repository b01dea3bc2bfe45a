/*
 * Counts the distinct treasure drops collected in battle and shows the count as "x" followed by
 * the number.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using Object = UnityEngine.Object;

namespace Codex
{
public class TreasureBox : MonoBehaviour
{
	[SerializeField] Text boxNumText;

	ReactiveProperty<int> boxNum = new ReactiveProperty<int>();
	List<int> treasureIdList = new List<int>();

	private void Start()
	{
		boxNum.Subscribe(x => 
			{
				boxNumText.text = "x" + x;
			}).AddTo(this);

		var battlePlayer = BattlePlayer.Instance;
		// Only items with item_type 2 are counted, and a drop id collected again is not added
		// twice, so the count equals the number of distinct ids.
		battlePlayer.DropItemCollectAsObservable().Select( x => new {dropId = x.dropId, item = DatapoolFinderEx.findById<Item, int> (DATAPOOL.ROOT.Item, x.itemId) })
			.Where(x => x.item.item_type == 2)
			.Subscribe(x => 
			{
				if(!treasureIdList.Contains(x.dropId))
				{
					treasureIdList.Add(x.dropId);
				}

				boxNum.Value = treasureIdList.Count;
			}).AddTo(this);

	}
}
}
