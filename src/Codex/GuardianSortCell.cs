/*
 * Turns a Button click into a fixed sort key for the guardian sort dialog; the key is stored per
 * cell in the scene and chosen in the Editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class GuardianSortCell : MonoBehaviour {

        /// <summary>
        /// Each context menu entry on this field in the Inspector calls the private method of the
        /// same name, which writes one fixed value; the numbered list below gives the meaning of
        /// each value.
        /// </summary>
        [ ContextMenuItem( "sortRace", "sortRace" ) ]
        [ContextMenuItem("sortElement", "sortElement")]
        [ContextMenuItem("sortLevel", "sortLevel")]
        [ContextMenuItem("sortRarity", "sortRarity")]
        [ContextMenuItem("sortHp", "sortHp")]
        [ContextMenuItem("sortAtk", "sortAtk")]
        [ContextMenuItem("sortDef", "sortDef")]
        [ContextMenuItem("sortMAtk", "sortMAtk")]
        [ContextMenuItem("sortMDef", "sortMDef")]
        [ContextMenuItem("sortLuck", "sortLuck")]
        [ContextMenuItem("sortReborn", "sortReborn")]
        [ContextMenuItem("sortGet", "sortGet")]
        [SerializeField] private int sortkey = 1;

        //-1 : Close
        //01 : 属性順
        //02 : レベル順
        //03 : レアリティ順
        //04 : HP順
        //05 : 攻撃力順
        //06 : 防御力順
        //07 : 魔法攻撃力順
        //08 : 魔法防御順
        //09 : LUC順
        //10 : 種族順
        //11 : 転生順
        //12 : 入手順

        // Use this for initialization
        void Start () {
            
        }

        /// <summary>
        /// Emits the key held at click time, so changing sortkey later affects later clicks; the
        /// Button must be on the same GameObject.
        /// </summary>
        public IObservable<int> onClick(){
            return GetComponent<Button>().OnClickAsObservable()
                       .Select( _ => sortkey );
        }

        private void sortElement(){
            sortkey = 1;
        }

        private void sortLevel(){
            sortkey = 2;
        }

        private void sortRarity(){
            sortkey = 3;   
        }

        private void sortHp(){
            sortkey = 4;
        }

        private void sortAtk(){
            sortkey = 5;
        }

        private void sortDef(){
            sortkey = 6;
        }

        private void sortMAtk(){
            sortkey = 7;
        }

        private void sortMDef(){
            sortkey = 8;
        }

        private void sortLuck(){
            sortkey = 9;
        }

        /// <summary>
        /// Race sorts by 10 although its menu entry is listed first.
        /// </summary>
        private void sortRace(){
            sortkey = 10;
        }

        private void sortReborn(){
            sortkey = 11;
        }

        private void sortGet(){
            sortkey = 12;
        }
    }

}
