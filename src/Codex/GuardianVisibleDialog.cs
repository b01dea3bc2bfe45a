/*
 * Lets the player choose which categories to hide: toggles found by name are preset from the int
 * array passed as Argument, and onClickButton reports the chosen keys and closes the dialog. The
 * change button sends the keys of switched-on toggles, the close button sends {9}.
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

    public class GuardianVisibleDialog : ScreenBase {

        [SerializeField] private Button closeButton;
        [SerializeField] private Button changeButton;
        [SerializeField] private Button allButton;
        private List<Toggle> toggleChildren = new List<Toggle>();

        protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable ){

            //前回の設定（buttonがTrue = 非表示）
            int[] oldVisibleKeys = Argument as int[];

            // Only descendants whose name ends in "Toggle" and that carry a Toggle are managed;
            // each is expected to also carry a GuardianVisibleToggle for its key.
            toggleChildren = gameObject.Descendants()
                .Where( go => go.name.EndsWith( "Toggle" ) )
                .OfComponent<Toggle>()
                .ToList();
            SetDisableKeyList( oldVisibleKeys );

            closeButton.OnClickAsObservable().Subscribe( _ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo( gameObject );

            // The all button only switches toggles on; it never clears them.
            allButton.OnClickAsObservable().Subscribe( _ => {
                foreach( Toggle t in toggleChildren ){
                    t.isOn = true;
                }

            }).AddTo( gameObject );

            yield break;
        }

        public override IEnumerator InitialRequestData(){
            yield break;
        }

        private IObservable<int[]> onClickChangeButton(){
            return changeButton.OnClickAsObservable()
                .Select( _ => {
                    //変更対象
                    int[] visibleKeys = toggleChildren
                                        .Where( t => t.isOn == true ) //非表示設定になっているもの
                                        .Select( t => t.GetComponent<GuardianVisibleToggle>())
                                        .Select( t => t.VisbleKey() )
                                        .ToArray();
                    //全部　or　非表示項目が全ての場合は、表示を切り替える
                    if( visibleKeys.Length == toggleChildren.Count() ){
                        // For example, with seven toggles all on, the seven keys are replaced by
                        // the single key 1.
                        visibleKeys = new int[]{ 1 };//今は属性固定
                    }

                    return visibleKeys;
                });
        }

        private IObservable<int[]> onClickCloseButton(){
            return closeButton.OnClickAsObservable()
                .Select( _ => new int[]{ 9 } );
        }

        /// <summary>
        /// Subscribers get {9} for close or the selected keys for change; the dialog is closed as
        /// each value passes.
        /// </summary>
        public IObservable<int[]> onClickButton(){
            return Observable.Merge( onClickCloseButton(), onClickChangeButton() )
                             .Do( x => SingletonBase<ScreenManager>.Instance.CloseDialog() );
        }

        //初期化時、どの項目(属性、タイプ種族)にチェックを初期化する
        private void SetDisableKeyList( int[] keys ){
            // Toggles whose key is in keys are switched on; others keep their current state, and
            // keys with no matching toggle are ignored.
            var targets = toggleChildren.Select( t => t.GetComponent<GuardianVisibleToggle>() )
                                        .Where( t => keys.Any( k => k == t.VisbleKey() ) )
                                        .Select( t => t.GetComponent<Toggle>() );
            foreach( Toggle t in targets ){
                t.isOn = true;
            }
        }
    }

}
