/*
 * Feeds a vertical infinite scroll of guardian items laid out two per row. Setting Screen records
 * the GuardianMaterialize whose ItemGuardians supply the data and works out the row count.
 * OnPostSetupItems registers OnUpdateItem with the InfiniteScroll, sizes the content for every row
 * and collects the ItemLine rows. OnUpdateItem then fills or hides each row object the scroll
 * hands it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Codex
{
	public class ScrollContainer : UIBehaviour , IInfiniteScrollSetup
	{
		private GuardianMaterialize screen = null;
		private int HorizontalListCount = 20;
		static readonly int HorizontalCellNum = 2;
		private System.Collections.Generic.List<ItemLine> itemLines = new System.Collections.Generic.List<ItemLine>();

		public GuardianMaterialize Screen
		{
			get
			{
				return screen;
			}
			set
			{
				screen = value;
				// Rows are rounded up: 5 guardians at 2 per row give 3 rows.
				HorizontalListCount = Mathf.CeilToInt((float)screen.ItemGuardians.Count / (float)HorizontalCellNum);
			}
		}

		public System.Collections.Generic.List<ItemLine> ItemLines
		{
			get
			{
				return itemLines;
			}
			private set
			{
				itemLines = value;
			}
		}

		public void CreateCells()
		{
			foreach(ItemLine i in itemLines)
			{
				i.UpdateItemCells(screen);
			}
			OnPostSetupItems();
		}

		public void OnPostSetupItems()
		{
            // Screen must be set before this runs, since the row count reads its ItemGuardians.
            HorizontalListCount = Mathf.CeilToInt((float)screen.ItemGuardians.Count / (float)HorizontalCellNum);
            InfiniteScroll scroll = base.GetComponent<InfiniteScroll>();
            // The listener is removed first, so calling this again leaves a single one.
            scroll.onUpdateItem.RemoveListener(new UnityEngine.Events.UnityAction<int, UnityEngine.GameObject>(OnUpdateItem));
            scroll.onUpdateItem.AddListener(new UnityEngine.Events.UnityAction<int, UnityEngine.GameObject>(OnUpdateItem));
            var scrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scrollRect != null)
            {
                scrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;
            }
            var viewTransform = base.GetComponent<RectTransform>();
            var anchored = viewTransform.anchoredPosition;
            anchored.x = 0;
            viewTransform.anchoredPosition = anchored;
            var delta = viewTransform.sizeDelta;
            // Content height is ItemScale per row: an ItemScale of 120 with 3 rows gives 360.
            delta.y = scroll.ItemScale * HorizontalListCount;
            viewTransform.sizeDelta = delta;

            var list = base.gameObject.GetComponent<InfiniteScroll>().m_itemList;
            // Each object in the scroll's item list that carries an ItemLine is appended to
            // itemLines.
            foreach (var tmp in list)
            {
                var line = tmp.gameObject.GetComponent<ItemLine>();
                if (line != null)
                {
                    itemLines.Add(line);
                }
            }
        }

        public void OnUpdateItem(int itemCount, GameObject obj)
        {
            // Any index outside 0 to rows minus 1 is hidden rather than filled; with 3 rows, index
            // 3 is hidden.
            if (itemCount < 0 || itemCount >= HorizontalListCount)
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
                var i = obj.GetComponentInChildren<ItemLine>();
                i.UpdateItemCells(itemCount, screen);
            }
        }

    }
}
