/*
 * Lets the player spend item stones on one guardian. Setup loads two sprite sheets, builds a cell
 * for every owned stone with a count above zero, and fills the guardian header and parameter
 * panel. A cell click opens a quantity dialog; its first decision closes the dialog and sends the
 * use request, and the returned stone updates that cell, the item count, the masks on cells of the
 * same effect type, and a parameter effect animation.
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

    public class ItemScreen : GuardianCommonScreen {

        [SerializeField] private GameObject goContainer;
        [SerializeField] private GameObject resItemcell;

        [SerializeField] private GuardianParam guardianParam;
        [SerializeField] private GuardianSet guardianSet;
        [SerializeField] private GameObject notItemText;

        private List<ItemStoneInfo> haveItems = new List<ItemStoneInfo>();
        private IEnumerable<GuardianItemCell> cellList = new List<GuardianItemCell>();
        private PlayerGuardianInfo guardian;
        private CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// Number of item cells still visible; when it reaches zero ItemNumCheck shows the
        /// empty-list text.
        /// </summary>
        private int itemListNum;

        protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable ){
            IObservable<Unit> loadSpriteSheetForGuardianScreen = SpriteLoader.LoadSpriteSheet(
                                                                     CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this );
            IObservable<Unit> loadSpriteSheetForMajik = SpriteLoader.LoadSpriteSheet(
                                                                     CONSTPARAM.Spritesheet.ENUM_ID.MAGIC_STONE, this );
            // Both sheets load concurrently, and setup continues only after both finish.
            yield return Observable.WhenAll( loadSpriteSheetForGuardianScreen, loadSpriteSheetForMajik ).StartAsCoroutine();

            //対象のガーディアン情報
            guardian = Argument as PlayerGuardianInfo;

            //アイテム系の可視化
            //持ってるアイテム但し、個数が0は除く
            haveItems = DATAPOOL.ROOT.item_stone
                .Where( s => s.num > 0 )
                .Select( s => new ItemStoneInfo( s ) ).ToList();
            itemListNum = haveItems.Count;
            ItemNumCheck();
            foreach( ItemStoneInfo stone in haveItems ){
                var cell = goContainer.Add( resItemcell ).GetComponent<GuardianItemCell>();
                cell.setInfo( stone, guardian );
            }

            // The icon thumbnail is loaded before the header is filled because GuardianSet keeps
            // its old sprite when thumbnail() returns null.
            yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite( guardian.ID, GuardianThumnailType.Icon, this ).StartAsCoroutine();
            //上部
            yield return guardianSet.SetDataAsync( guardian ).StartAsCoroutine();
            guardianParam.SetData( guardian );
        }

        protected override void InitializeScreen(){
            base.InitializeScreen();

            // The click streams come from goContainer's children, so this needs the cells created
            // during setup.
            CellClickEvent();
        }

        //クリックされたアイテム情報からobservableを返す。
        private void CellClickEvent(){
            IObservable<ItemStoneInfo> cellObserver = onClickCellAsObservable();

            // Each clicked item is paired with the dialog component it opened, so the dialog can
            // be filled with that item and this guardian.
            IObservable<UseItemInfo> onClickDecision =
                cellObserver.SelectMany( item => SingletonBase<ScreenManager>.Instance.ShowDialog( 
                    "UseNumSelectDialog" ),
                    ( item, result ) => new { item = item, 
                    dialog = result.GetComponent<UseNumSelectDialog>() } )
                .SelectMany( v => {
                    v.dialog.SetData( v.item, guardian );
                    // Only the first decision from each opened dialog is taken.
                    return v.dialog.OnClickDecision().FirstOrDefault();
                } );

            // The dialog is closed and the effect timing flag set before the use request goes out;
            // the returned stone record drives UpdateCell.
            onClickDecision.SelectMany( useitems => {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
                guardianParam.SetEffectTime( true );
                return ObservableJRpc.GuardianUseStone( useitems.g_unique_id, useitems.item_id, useitems.item_num );
            } ).Subscribe( stone => {
                CodexUtil.DLog( "Item2 = " + stone );
                UpdateCell(stone);
            }).AddTo( this );
        }

        public override IEnumerator InitialRequestData(){
            yield break;
        }

        //アイテム個数分Observableを作成してobservableを返す
        private IObservable<ItemStoneInfo> onClickCellAsObservable(){
            cellList = goContainer.Children().OfComponent<GuardianItemCell>();
            IEnumerable<IObservable<ItemStoneInfo>> cellObservables =
                cellList.Select( cell => cell.onClickCellInfo() );
            return Observable.Merge( cellObservables );
        }

        private void UpdateCell( item_stone_t newItem_t ){
            //更新対象特定
            GuardianItemCell updatecell = cellList.Where( x => x._info.ID == newItem_t.id ).FirstOrDefault();
            if( updatecell == null ){
                return;
            }
            //変化させるエフェクト用ステータスを変更数値を保持させる用
            int useNum = updatecell._info.Num - newItem_t.num;
            //表示上のデータから減らさせて、表示を更新する
            ItemStoneInfo info = new ItemStoneInfo( newItem_t );
            updatecell.setInfo( info, guardian );

            //0になった時に当該アイテム個数行を非アクティブさせる①
            if( updatecell._info.Num == 0 ){
                updatecell.gameObject.SetActive( false );
                itemListNum--;
                ItemNumCheck();
            }

            // Disposing stops any effect still running from an earlier use before a new one
            // starts; a fresh composite is needed because a disposed one disposes anything added
            // to it later.
            if( disposable != null ){
                disposable.Dispose();
                disposable = new CompositeDisposable();
            }

            // Effect type 7 plays the scroll result; every other type plays the item effect.
            if( info.EffType == 7 ){
                Observable.FromCoroutine<Unit>( ( observer, canceltoken ) => guardianParam.UseScrollResult( info, useNum, observer, canceltoken ) )
                    .Subscribe().AddTo( disposable );
            }else{
                Observable.FromCoroutine<Unit>( ( observer, canceltoken ) => guardianParam.UseItemEffectAsync( info, useNum, observer, canceltoken ) )
                    .Subscribe().AddTo( disposable );    
            }

            // Cells sharing the used item's effect type have their mask recomputed for this
            // guardian.
            var cells = cellList.Where( x => x._info.EffType == updatecell._info.EffType );
            if( cells.NullOrEmpty() ){
                return;
            }
            cells.ForEach( cell => {
                cell.setMask( guardian );
            } );
        }

        /// <summary>
        /// Shows the empty-list text only while itemListNum is zero or below.
        /// </summary>
        public void ItemNumCheck(){
            notItemText.SetActive(false);
            if(itemListNum <= 0){
                notItemText.SetActive(true);
            }
        }
    }
}
