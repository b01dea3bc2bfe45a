/*
 * Fills a guardian summary panel from a PlayerGuardianInfo: element, name, thumbnail, race, a
 * favorite marker tied to the selection flag, and rarity stars. SetDataAsync runs the SetData
 * coroutine as an observable so callers can wait for it, and each fill also wires a long press
 * that opens the detail screen.
 */
using System.Collections;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class GuardianSet : Object2D {
        [SerializeField] private Image iElement = null;
        [SerializeField] private Text texName = null;
        [SerializeField] private Image iThumnail = null;
        [SerializeField] private GameObject iFavorite = null;
        [SerializeField] private GameObject goRarity = null;
        [SerializeField] private GameObject goStar = null;
        [SerializeField] private Text texRace = null;

        [SerializeField] private ObservableLongPointerDownTrigger longDown;

        /// <summary>
        /// Last data passed to SetData; the long-press stream reads it when the press fires, not
        /// when the stream is built.
        /// </summary>
        private PlayerGuardianInfo gInfo;

        private IObservable<PlayerGuardianInfo> onLongDownAsObservable(){
            return longDown.OnLongPointerDownAsObservable()
                .Select(_ => {
                    return gInfo;
                });
        }

        public IObservable<Unit> SetDataAsync( PlayerGuardianInfo data )
        {
            return Observable.FromCoroutine( ()=>SetData(data) );
        }

        private IEnumerator SetData(PlayerGuardianInfo data)
        {
            // The panel stays hidden while it is rebuilt across the yielded frame, and is shown
            // again at the end.
            gameObject.SetActive(false);
            gInfo = data;
            iElement.sprite = data.elementSprite();
            data.NameRP.SubscribeToText( texName ).AddTo( this );
            // Keeps the sprite already on the Image when the data has no thumbnail.
            iThumnail.sprite = data.thumbnail() != null ? data.thumbnail() : iThumnail.sprite;
            iThumnail.material = data.sd.Material();

            data.IsSelectionRP.SubscribeWithState( iFavorite, ( v, view ) => view.SetActive( v ) ).AddTo( this );

            goRarity.Children().Destroy( true );
            yield return null;

            // One star object per rarity point, e.g. Rarity 3 adds three children under goRarity.
            for( int rarity = 0; rarity < data.Rarity; rarity++ ){
                goRarity.Add( goStar );
            }

            texRace.text = data.RaceName;

            onLongDownAsObservable()
                .SelectMany( (cell) =>  SingletonBase<ScreenManager>.Instance.PushScreen( 25, new GuardianDetailScreen.GuardianDetailSetting(cell, false) , LoadSceneMode.Single) )
                .Subscribe().AddTo( this );
            
            gameObject.SetActive(true);

            yield break;

        }
    }
}
