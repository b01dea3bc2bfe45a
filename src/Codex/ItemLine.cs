/*
 * Shows one row of item cells out of the screen's ItemGuardians list: the row index picks which
 * slice of the list fills its fixed cells, and each shown cell's click is forwarded into the
 * screen's OnClickAsObservable. Rebinding first disposes the previous binding's click
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Codex
{
    public class ItemLine : MonoBehaviour
    {
        [SerializeField] private GameObject[] cells;
        /// <summary>
        /// Row index from the last UpdateItemCells call, reused by the overload that takes only the
        /// screen.
        /// </summary>
        private int myItemCountIndex;
        private List<System.IDisposable> disposableList = new List<System.IDisposable>();

        public List<GuardianItemCell> GuardianItemCellControllers(){
            List<GuardianItemCell> cellControllers = new List<GuardianItemCell>();
            //nullチェック
            if( cells != null ){
                foreach( GameObject go in cells ){
                    cellControllers.Add( go.GetComponent<GuardianItemCell>() );
                }
            }
            return cellControllers;
        }

        public void SetUpCell( GuardianOrbInfo info, GuardianItemCell itemcell, GuardianMaterialize screen ){
            itemcell.name = info.sd.name;
            itemcell.set( info.id, info.num, info.sd.name, info.thumbnail, string.Empty, info.isMark, true );
            itemcell.setEnable( info.isMark );
            //消える可能性あり
            if( screen.OnClickAsObservable != null ){
                var sub = itemcell.onClickCell().Subscribe( 
                    cell => { screen.OnClickAsObservable.OnNext( cell ); }
                ).AddTo( this.gameObject );
                disposableList.Add( sub );
            }
        }

        public void UpdateItemCells( GuardianMaterialize screen ){
            UpdateItemCells( myItemCountIndex, screen );
        }

        public void UpdateItemCells( int itemCount, GuardianMaterialize screen ){
            myItemCountIndex = itemCount;
            //更新前の設定をクリア
            foreach( System.IDisposable dispose in disposableList ){
                dispose.Dispose();//解除
            }
            disposableList.Clear();

            var items = screen.ItemGuardians;

            for( int i = 0; i < cells.Length; i++ ){
                GuardianItemCell itemcell = cells[i].GetComponent<GuardianItemCell>();
                // Row index times row width plus column: with four cells, row 2 covers items 8 to
                // 11, and if there are only 10 items the last two cells are hidden.
                int itemIndex = itemCount * cells.Length + i;
                if( itemIndex >= items.Count ){
                    //存在しないグレーになるため、非表示セットする
                    itemcell.gameObject.SetActive( false );
                }else{
                    var info = items[itemIndex];
                    SetUpCell( info, itemcell, screen );
                    itemcell.gameObject.SetActive( true );
                }
            }
        }
    }
}
