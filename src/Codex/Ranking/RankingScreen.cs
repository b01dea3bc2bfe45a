using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex.Ranking
{
	/// <summary>
	/// Screen 87 (home's ranking button): the trophy ranking (TOTAL) or the current event's, the rows
	/// near the player or the top ones, as the ranking caches hold them; a table is fetched again only
	/// when IsNeedUpdateRankingTable says so. The ranking's rules open in RankingWebviewDialog.
	/// </summary>
	public class RankingScreen : ScreenBase
	{
		[SerializeField] private RankingTableView tableView;
		[SerializeField] private Button trophyRankingButton;
		[SerializeField] private Button eventRankingButton;
		[SerializeField] private Button nearButton;
		[SerializeField] private Button topButton;
		[SerializeField] private Button ruleButton;
		[SerializeField] private Text titleText;
		[SerializeField] private Text updateText;

		private RANKING_VIEW_TYPE viewType = RANKING_VIEW_TYPE.TOTAL;
		private RANKING_TABLE_TYPE tableType = RANKING_TABLE_TYPE.NEAR;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			trophyRankingButton.OnClickAsObservable().SelectMany(_ => Observable.FromCoroutine(() => ShowTable(RANKING_VIEW_TYPE.TOTAL, tableType))).Subscribe().AddTo(this);
			eventRankingButton.OnClickAsObservable().SelectMany(_ => Observable.FromCoroutine(() => ShowTable(RANKING_VIEW_TYPE.EVENT, tableType))).Subscribe().AddTo(this);
			nearButton.OnClickAsObservable().SelectMany(_ => Observable.FromCoroutine(() => ShowTable(viewType, RANKING_TABLE_TYPE.NEAR))).Subscribe().AddTo(this);
			topButton.OnClickAsObservable().SelectMany(_ => Observable.FromCoroutine(() => ShowTable(viewType, RANKING_TABLE_TYPE.TOP))).Subscribe().AddTo(this);
			ruleButton.OnClickAsObservable().SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("RankingWebviewDialog", Shown().rule)).Subscribe().AddTo(this);
			yield return ShowTable(viewType, tableType);
		}

		private IEnumerator ShowTable(RANKING_VIEW_TYPE view, RANKING_TABLE_TYPE table)
		{
			// Both caches start from the info of both rankings, which an event request is checked against.
			if (DATAPOOL.ROOT.cacheTrophyRanking == null || DATAPOOL.ROOT.cacheEventRanking == null)
			{
				yield return ObservableJRpc.GetRankingTable(RANKING_REQUEST_TYPE.INFO).StartAsCoroutine();
			}
			// Without a running event only the trophy ranking is shown.
			viewType = view = DATAPOOL.ROOT.cacheEventRanking.info.IsValidEvent() ? view : RANKING_VIEW_TYPE.TOTAL;
			tableType = table;
			var type = view == RANKING_VIEW_TYPE.TOTAL
				? (table == RANKING_TABLE_TYPE.NEAR ? RANKING_REQUEST_TYPE.TROPHY_NEAR : RANKING_REQUEST_TYPE.TROPHY_TOP50)
				: (table == RANKING_TABLE_TYPE.NEAR ? RANKING_REQUEST_TYPE.EVENT_NEAR : RANKING_REQUEST_TYPE.EVENT_TOP50);
			bool isNeed = false;
			yield return ObservableJRpc.IsNeedUpdateRankingTable(type).StartAsCoroutine(need => isNeed = need);
			if (isNeed)
			{
				yield return ObservableJRpc.GetRankingTable(type).StartAsCoroutine();
			}
			// After rc_ranking_changed both caches are gone: the table keeps its rows and the next choice starts over.
			var cache = view == RANKING_VIEW_TYPE.TOTAL ? DATAPOOL.ROOT.cacheTrophyRanking : DATAPOOL.ROOT.cacheEventRanking;
			tableView.CreateTableData(cache.RankingTableList(table, view), true);
			tableView.MoveScrollBarPos(table == RANKING_TABLE_TYPE.NEAR ? -1 : 0);
			titleText.text = Shown().name;
			updateText.text = cache != null ? cache.info.LastUpdateDateStr() : string.Empty;
			eventRankingButton.gameObject.SetActive(DATAPOOL.ROOT.cacheEventRanking != null && DATAPOOL.ROOT.cacheEventRanking.info.IsValidEvent());
		}

		/// <summary>The shown ranking's name and rules page (without .html, as RankingWebviewDialog takes it).</summary>
		private (string name, string rule) Shown()
		{
			var info = viewType == RANKING_VIEW_TYPE.TOTAL ? DATAPOOL.ROOT.cacheTrophyRanking?.info : DATAPOOL.ROOT.cacheEventRanking?.info;
			if (info == null) return (string.Empty, string.Empty);
			if (viewType == RANKING_VIEW_TYPE.TOTAL)
			{
				var trophy = DATAPOOL.ROOT.Trophyranking.findById(info.current_rid);
				return (trophy?.name ?? string.Empty, trophy?.link_rule);
			}
			var ev = info.CurrenEventSD();
			return (ev?.name ?? string.Empty, ev?.link_rule);
		}
	}
}
