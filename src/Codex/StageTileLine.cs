/*
 * Fills one row of the stage-select screen with tile views. Each tile record goes into the slot
 * for its column, and road and non-road tiles are handled in separate calls. Start raises a
 * one-time signal that other code can await through InstantiatedAsObservable.
 */
namespace Codex
{
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;


	public class StageTileLine : Object2D
	{
		[SerializeField]
		private StageTile[] Tiles;

		[HideInInspector]
		public StageSelectScreen screen;


		private Subject<Unit> instantiatedSubject = new Subject<Unit>();


		public StageTileLine()
		{
		}


		public StageTile[] TileInstances
		{
			get
			{
				// Leaves out slots that SetUpLineTile never filled.
				return Tiles.Where(x => x.Info != null).ToArray();
			}
		}


		private void Start()
		{
			// Completes right after the single emission. A subscriber that arrives later still
			// receives one value, because FirstOrDefault emits the default Unit when the sequence
			// completes.
			instantiatedSubject.OnNext(Unit.Default);
			instantiatedSubject.OnCompleted();
		}


		public void SetUpLineTile(StageTileInfo[] infos, bool isRoad, bool isDown)
		{
			foreach (var obj in infos)
			{
				if (isRoad)
				{
					if (obj.Type == (int)ENUM.TILETYPE.ROAD)
					{
						// Column 1 maps to index 0. Only tiles that match the isRoad filter are
						// placed here.
						Tiles[obj.vLine - 1].SetUpTile(obj, isDown);
					}
				}
				else
				{
					if (obj.Type != (int)ENUM.TILETYPE.ROAD)
					{
						Tiles[obj.vLine - 1].SetUpTile(obj, isDown);
					}
				}
			}
		}


		public IObservable<Unit> InstantiatedAsObservable()
		{
			return this.instantiatedSubject
				.AsObservable()
				.FirstOrDefault();
		}
	}
}
