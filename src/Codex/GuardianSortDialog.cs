/*
 * Shows the sort choices and reports the chosen key: every descendant whose name contains "Cell"
 * and that carries a GuardianSortCell contributes its click stream, the close button adds -1, and
 * any emission closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using UniRx;

namespace Codex {

    public class GuardianSortDialog : ScreenBase {

        [SerializeField] private DialogCommon dialogCommon;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject GetTime;

        protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable ){
            yield break;
        }

        public override IEnumerator InitialRequestData(){
            yield break;
        }



        public IObservable<int> ObservableSortKey( bool helper = false ){
            // GetTime is hidden only when helper is true, and shown again on any call without it.
            if( helper ){
                GetTime.SetActive( false );
            }else{
                GetTime.SetActive( true );   
            }

            List<IObservable<int>> sortKeys = new List<IObservable<int>>();

            var childrenRObs = gameObject.Descendants()
                                        .Where( go => go.name.Contains( "Cell") )
                                        .OfComponent<GuardianSortCell>();
            foreach( var status in childrenRObs ){
                sortKeys.Add( status.onClick() );
            }

            sortKeys.Add( 
                closeButton.OnClickAsObservable().Select( _ => -1 )
            );

            // Do closes the dialog before each key reaches the subscriber, including the -1 from
            // the close button.
            return Observable.Merge( sortKeys ).Do( onClickButton );
    	}

        private void onClickButton( int sortKey ){
            SingletonBase<ScreenManager>.Instance.CloseDialog();
        }
    }

}
