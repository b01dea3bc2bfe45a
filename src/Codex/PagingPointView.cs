/*
 * Page-indicator dots: SetPage shows one child dot per page and SetShowIndex highlights one of
 * them. Both return this, so the calls can be chained.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex
{
	/// <summary>
	/// ページャーのドットのView
	/// </summary>
	public class PagingPointView : Object2D
	{
		[SerializeField] private Sprite mc_page0;
		[SerializeField] private Sprite mc_page1;

		private int pageCount;
		private int currentPageIndex;

		/// <summary>
		/// ページ数をセットする
		/// </summary>
		/// <param name="page">Page.</param>
		public PagingPointView SetPage(int page)
		{
			pageCount = page;
			// All children are hidden first, then the first page of them are shown; with five
			// children, SetPage(3) leaves three visible.
			gameObject.Children().SetActive(false).Take(page).SetActive(true);
			return this;
		}

		/// <summary>
		/// 現在表示しているページ位置を現し、ドットのImageを変更する。
		/// </summary>
		/// <param name="index">Index.</param>
		public PagingPointView SetShowIndex(int index)
		{
			currentPageIndex = index;
			// Every child Image gets mc_page0, then the one at index gets mc_page1. Only children
			// with an Image count toward index, and ElementAt throws when index is out of range.
			gameObject.Children().OfComponent<Image>().SetSprite(mc_page0).ElementAt(index).sprite = mc_page1;
			return this;
		}
	}
}
