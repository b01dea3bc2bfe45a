/*
 * Builds a paged grid of fixed-phrase chat buttons from static data when it starts, adding one
 * grid group per page key, and exposes all button clicks as one merged stream of the clicked
 * messages. The scroll snap's page index drives the paging dots and hides the arrow at either end.
 * Show and Hide switch the parent object on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Codex;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using Datapool.Staticdata;

namespace Codex.Matching {
    public class MatchingChatWindow : Object2D {

        [SerializeField]
        GameObject chatGridGroupRes;
        [SerializeField]
        GameObject chatButtonRes;
        [SerializeField]
        Button leftArrowButton;
        [SerializeField]
        Button rightArrowButton;
        [SerializeField]
        private PagingPointView pagingPointView;
        [SerializeField]
        GameObject chatButtonGrid;
        [SerializeField]
        ScrollRectSnap scrollSnap;

		/// <summary>
		/// ページめくり開始地点
		/// </summary>
        private int pageIndex = 0;
        private List<IObservable<Rpcmessage>> chatButtonClickList = new List<IObservable<Rpcmessage>>();

        protected override IEnumerator Start () {

            int maxPage = DATAPOOL.ROOT.Rpcmessage.GetMaxPage ();
            scrollSnap.InitPageNum (maxPage);
            chatButtonClickList.Clear ();
			var rpcGroups = DATAPOOL.ROOT.Rpcmessage.Grouping ();
            foreach (var rpc in rpcGroups) {
                int page = rpc.Key;
                var gridGroup = chatButtonGrid.Add (chatGridGroupRes);
                foreach (var r in rpc) {
                        var chatButton = gridGroup.Add (chatButtonRes).GetComponent<MatchingChatButton> ();
                        chatButton.SetButton (r);
                        // Each button's click stream is kept so that OnClickChatButton can merge
                        // them into a single stream.
                        chatButtonClickList.Add (chatButton.OnClickAsObservable ());
                }
            }

			scrollSnap.hIndex
					  .Subscribe(page => {
						  pagingPointView.SetShowIndex(page);
						  leftArrowButton.SetActive(page > 0);
						  // Example: with maxPage 3, page 0 hides the left arrow, page 2 hides the
						  // right arrow, and page 1 shows both.
						  rightArrowButton.SetActive(page < maxPage - 1);
					   })
					  .AddTo(gameObject);

			pagingPointView.SetPage (maxPage)
						   .SetShowIndex (0);
            yield break;
        }

        public IObservable<Rpcmessage> OnClickChatButton () {
            return Observable.Merge (chatButtonClickList);
        }

        public void Show () {
            // The parent is toggled rather than this object, so the whole container appears or
            // hides together.
            this.gameObject.Parent ().SetActive (true);
        }
        public void Hide () {
            this.gameObject.Parent ().SetActive (false);
        }

        IObservable<Unit> onClickLeftArrow () {
            return leftArrowButton.OnClickAsObservable ();
        }

        IObservable<Unit> onClickRightArrow () {
            return rightArrowButton.OnClickAsObservable ();
        }
    }
}
