/*
 * Builds the paged chat phrase window. Create lays out the Rpcmessage table with one GridChatGroup
 * per group, collects every button's click stream, and keeps the paging dots and arrow buttons in
 * step with the ScrollRectSnap page index. OnMergeClickAsObservable combines those streams, and a
 * click on the window itself hides it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Codex;
using Codex.Define;
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.UI;
using Codex.Utility;
using Unity.Linq;
using UniRx;
using System;
using UniRx.Triggers;
using UnityEngine.EventSystems;

namespace Codex
{
    public class ChatWindowController : Object2D
    {
        
        [SerializeField]
        private GameObject gridGroupRes;
        [SerializeField]
        private ScrollRectSnap scrollSnap;
        [SerializeField]
        private PagingPointView pagingPointView;
        [SerializeField]
        private Button leftArrowButton;
        [SerializeField]
        private Button rightArrowButton;

        private List<IObservable<Rpcmessage>> chatButtonClickList = new List<IObservable<Rpcmessage>>(); 
        

        protected override IEnumerator Start()
        {
            OnTouchOutside();
            
            yield break;
        }
        public void Create()
        {
            int maxPage = DATAPOOL.ROOT.Rpcmessage.GetMaxPage();
            scrollSnap.InitPageNum(maxPage);

            // Cleared so that calling Create again does not keep streams from the previous build.
            chatButtonClickList.Clear();
            var grouped = DATAPOOL.ROOT.Rpcmessage.Grouping();
            foreach (var list in grouped)
            {
                int key = list.Key;
                GridChatGroup grid = scrollSnap.content.gameObject.Add(gridGroupRes)
                                                    .GetComponent<GridChatGroup>();
                chatButtonClickList.AddRange(grid.SetChatListAsClickList(list.ToArray()));
            }
            // The left arrow shows on every page but the first and the right arrow on every page
            // but the last. With maxPage 3, page 0 shows only the right arrow and page 2 only the
            // left.
            scrollSnap.hIndex.Subscribe(
                prev_index =>
                {
                    pagingPointView.SetShowIndex(prev_index);
                    leftArrowButton.SetActive(prev_index > 0);
                    rightArrowButton.SetActive(prev_index < (maxPage - 1));
                }
            ).AddTo(this);

            pagingPointView.SetPage(maxPage);
            pagingPointView.SetShowIndex(0);

        }
        public IObservable<Rpcmessage> OnMergeClickAsObservable()
        {
            // Merges the list as Create left it, so call this after Create.
            return Observable.Merge(chatButtonClickList);
        }
        /// <summary>
        /// Registers a pointer click handler on the window object; a click that reaches it hides
        /// the window.
        /// </summary>
        private void OnTouchOutside()
        {
            gameObject.SafeAddComponent<ObservableEventTrigger>()
                .OnPointerClickAsObservable()
                .Subscribe(_ =>
                {
                    SetActive(false);
                }
            ).AddTo(this);
        }

    }
}
