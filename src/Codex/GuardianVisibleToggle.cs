/*
 * Holds the filter key that GuardianVisibleDialog reads from each toggle, set in the Inspector
 * through context menu entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex {
    public class GuardianVisibleToggle : MonoBehaviour {

        /// <summary>
        /// Each entry calls its same-named private method, which writes a value from 2 to 8; none
        /// writes 1 or 9, the values GuardianVisibleDialog sends for its all-selected and close
        /// cases.
        /// </summary>
        [ContextMenuItem("setVisibleKeyMachine", "setVisibleKeyMachine")]
        [ContextMenuItem("setVisibleKeyWood", "setVisibleKeyWood")]
        [ContextMenuItem("setVisibleKeyLight", "setVisibleKeyLight")]
        [ContextMenuItem("setVisibleKeyWater", "setVisibleKeyWater")]
        [ContextMenuItem("setVisibleKeyFire", "setVisibleKeyFire")]
        
        [ContextMenuItem("setVisibleKeySelect", "setVisibleKeySelect")]
        [ContextMenuItem("setVisibleKeyDark", "setVisibleKeyDark")]
        [SerializeField] private int visible_key = 8;

    	/// <summary>
    	/// Read by GuardianVisibleDialog both to preset toggles and to build the result array.
    	/// </summary>
    	public int VisbleKey(){
            return visible_key;
        }

        private void setVisibleKeySelect(){
            visible_key = 8;
        }

        private void setVisibleKeyFire(){
            visible_key = 2;
        }

        private void setVisibleKeyMachine(){
            visible_key = 5;
        }

        private void setVisibleKeyWater(){
            visible_key = 3;
        }

        private void setVisibleKeyLight(){
            visible_key = 6;
        }

        private void setVisibleKeyWood(){
            visible_key = 4;
        }

        private void setVisibleKeyDark(){
            visible_key = 7;
        }
    }
}
