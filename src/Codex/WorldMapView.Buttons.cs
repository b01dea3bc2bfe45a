using System.Collections;
using Datapool.Staticdata;
using Unity.Linq;

namespace Codex
{
	public partial class WorldMapView
	{
		/// <summary>
		/// Puts a button on the map for every map opened before this visit (CheckNewMap's
		/// OpendMapIds); maps opened now get theirs from the unlock effect.
		/// </summary>
		private IEnumerator CreateMapButton()
		{
			foreach (var mapId in OpendMapIds)
			{
				var map = DatapoolFinderEx.findById<Maplist, int>(DATAPOOL.ROOT.Maplist, mapId);
				if (map == null)
				{
					CodexUtil.ELog("Maplist has no map [id]" + mapId);
					continue;
				}
				var button = ButtonLayer.Add(ResMapButton).GetComponent<WorldMapCell>();
				button.SetData(map, UnlockConditionChecker.IsQuestBadgeVisible(map.ID, true));
				buttonList.Add(button);
			}
			yield break;
		}
	}
}
