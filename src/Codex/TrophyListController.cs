/*
 * Builds one room's trophy list as 21 cells under the container, one cell at a time. For each cell
 * it finds the static trophy definition for that room and position, then the server's clear record
 * for that trophy, and hands both to the cell's controller. CreateTrophyListAsObservable wraps the
 * coroutine so that callers can wait for the whole list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;

namespace  Codex
{
	public class TrophyListController : MonoBehaviour
	{
		// Trophy Container
		[SerializeField]
		private GameObject TrophyCell;
		[SerializeField]
		private GameObject ListContainer;

		private static readonly int TrophyCellNum = 21;
		private List<TrophyCellController> cellControllerList = new List<TrophyCellController> ();
		private int index;


		public IObservable<UniRx.Unit> CreateTrophyListAsObservable (int room, bool light =false)
		{
			return Observable.FromCoroutine (() => CreateTrophyList (room, light));
		}

		private IEnumerator CreateTrophyList(int room, bool light)
		{
			for (int i = 0; i < TrophyCellNum; i++) {
				//ListContainer配下にインスタンス化して位置を調整
				var trophyObj = ListContainer.Add (TrophyCell);
				trophyObj.name = "TrophyCell_" + (i + 1);
				trophyObj.SetActive (true);
				var controller = trophyObj.GetComponent<TrophyCellController> ();

				// Positions are 1-based, so loop index i matches position i + 1. If no definition
				// exists, null is passed on.
				var sdTrophyData = (from trp in DATAPOOL.ROOT.Trophy.Select (x => x.Value)
									where trp.room == room && trp.position == i + 1
									select trp).FirstOrDefault();
				//サーバーから取ったトロフィーの条件クリアデータ
				trophy_t trophyData = null;
				// The clear record is looked up only when a definition exists and the server list
				// is loaded; otherwise the cell gets null.
				if (sdTrophyData != null && DATAPOOL.ROOT.trophy != null) {
					trophyData = (from trp in DATAPOOL.ROOT.trophy
								  where trp.trophy_id == sdTrophyData.ID
								  select trp).FirstOrDefault ();
				}
				//作成するコントローラー
				yield return controller.CreateTrophyAsObservable (sdTrophyData, trophyData, light).StartAsCoroutine();
				cellControllerList.Add (controller);
			}
		}

		public void SetLight()
		{
		}
	}
}
