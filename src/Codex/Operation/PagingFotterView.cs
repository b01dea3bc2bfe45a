using UnityEngine;
using UnityEngine.UI;
using Codex;

namespace Codex.Operation
{
	/// <summary>The page footer of the deck screen: the page dots and the "page / max" text.</summary>
	public class PagingFotterView : Object2D
	{
		[SerializeField] private PagingPointView pagingPoint;
		[SerializeField] private Text pageText;

		private int maxPage;

		public void SetMaxPage(int page)
		{
			maxPage = page;
			if (pagingPoint != null)
			{
				pagingPoint.SetPage(page);
			}
			SetCurrentPage(0);
		}

		public void SetCurrentPage(int index)
		{
			if (pagingPoint != null && index < maxPage)
			{
				pagingPoint.SetShowIndex(index);
			}
			if (pageText != null)
			{
				pageText.text = (index + 1) + "/" + maxPage;
			}
		}
	}
}
