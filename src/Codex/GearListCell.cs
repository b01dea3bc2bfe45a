/*
 * Shows one gear item in a list: its icon, name, rank slots, lock state and equipped guardian, and
 * it masks itself when the item can't be picked on the current screen. SetData fills the cell and
 * subscribes to the item's lock property, so later lock changes rerun the mask logic. Each call to
 * SetData replaces that subscription. On the sale screen, selection state comes from the shared
 * ListCellManager.gearSaleChecked dictionary, where the second element of an entry is the number
 * shown on the cell. Clicks and long presses are exposed as observables that emit the cell itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using UniRx;

using System;

namespace Codex
{
    public class GearListCell : Object2D
    {       
    	[SerializeField]
    	private Image GearIcon;

        [SerializeField]
        private Image PartsIcon;

        [SerializeField]
        private Image CantSelectImage;

        [SerializeField]
        private Image CantSaleImage;

        [SerializeField]
        private Image Select;

        [SerializeField]
        private Button SelfButton;

        [SerializeField]
        private Text NameText;

        [SerializeField]
        private Text totalRankText;

        [SerializeField]
        private GameObject Mask;

        [SerializeField]
        private Image LockIcon;

        [SerializeField]
        private Image Thumbnail;

        [SerializeField]
        private Image Element;

        [SerializeField]
        private ObservableLongPointerDownTrigger longDown;


        [SerializeField]
        private GearRankCell MainSlotRank;

        [SerializeField]
        private GearRankCell[] subSlotRank; 

        public GearInfo info;

        public int cellIndex;

        private IDisposable lockSubscription;

        protected override IEnumerator Start()
        {
            yield break;
        }

        public void SetData(GearInfo gear, int screenType)
        {
            // info must be set before SetMask runs, because SetMask reads its lock and equip
            // flags.
            this.info = gear;        	
        	GearIcon.sprite = info.thumbnail;
            PartsIcon.sprite = info.gearMain.typeIcon();           
            NameText.text = info.Name;
            LockIcon.enabled = info.isLock;
            SetMask(screenType);

            totalRankText.text = info.TotalRankText;


            MainSlotRank.SetData(info.gearMainProc);
            // Sub slots match subSlotRank entries by index, so subSlotRank needs at least as many
            // entries as gearSubProc. Locked slots are hidden and get no data.
            foreach(var r in info.gearSubProc.Indexed())
            {
                var active = r.Element.SlotState() != SLOT_STATE.LOCK;

                subSlotRank[r.Index].gameObject.SetActive(active);
                if(active == true)
                { 
                    subSlotRank[r.Index].SetData(r.Element);
                }
            }

            // Selection is restored only on the sale screen. For example, an entry whose second
            // element is 3 shows the sprite "g_selection_3".
            if (screenType == (int)SCREEN_TYPE.GEAR_SALE) {
                if (ListCellManager.gearSaleChecked.ContainsKey(gear)) {
                    int index = ListCellManager.gearSaleChecked [gear] [1];
                    setSelectionIcon (index);
                } else {
                    unsetSelectionIcon ();
                }
            }

            var equip = info.EquipGuardian();
            if (equip != null) {
                Thumbnail.sprite = equip.thumbnail ();
                Element.sprite = equip.elementSprite ();
                Thumbnail.gameObject.SetActive(true);
            } else {
                Thumbnail.gameObject.SetActive(false);
            }

            // Disposing the earlier subscription stops a reused cell from reacting to the lock
            // changes of the gear it showed before.
            if (lockSubscription != null) {
                lockSubscription.Dispose ();
            }
            lockSubscription = info.IsLockRP.Subscribe (value =>
                                {
                                    LockIcon.enabled = value;
                                    SetMask (screenType);
                });
                
            // Once 20 or more gears are checked, the cell is masked even if it is selectable. This
            // step comes last, so it overrides the mask state set above.
            if (ListCellManager.gearSaleChecked.Count >= 20) {
                SelectMaxAction ();
            }
        }


        public IObservable<GearListCell> OnClickCellAsObservable()
        {
            // Each click is mapped to this cell, so subscribers know which cell was tapped.
            return SelfButton.OnClickAsObservable().Select(_ => this);
        }


        

        private void SetMask(int screenType)
        {
        	// A selected cell keeps its mask. Returning early stops the reset below from clearing
        	// it.
        	if(Select.enabled == true)
            	return;           

            Mask.SetActive(false);
            SelfButton.enabled = true;
            CantSaleImage.enabled = false;
            CantSelectImage.enabled = false;


        	// Locked or equipped gear is blocked only on the sale and setting screens. On other
        	// screen types the cell stays enabled after the reset above.
        	if(info.isLock == true || info.isEquip == true)
        	{
                switch((SCREEN_TYPE)screenType)
            	{
            		case SCREEN_TYPE.GEAR_SALE:
            			Mask.SetActive(true);
            			SelfButton.enabled = false;
            			CantSaleImage.enabled = true;
                        CantSelectImage.enabled = false;
            			break;
            		case SCREEN_TYPE.GEAR_SETTING:
            			Mask.SetActive(true);
            			SelfButton.enabled = false;
            			CantSaleImage.enabled = false;
                        CantSelectImage.enabled = true;
            			break;
            	}
            }
        }

        public IObservable<GearListCell> onLongDownAsObservable() {
            return longDown.OnLongPointerDownAsObservable ().Select (_ => this);
        }

        public int selectionId { get; set; }

        public void setSelectionIcon(int index)
        {
            // The sprite name is built from the selection number, so each index needs a matching
            // sprite.
            Select.sprite = SpriteLoader.loadSprite ("g_selection_" + index.ToString());
            Select.enabled = true;
            Mask.SetActive(true);
            selectionId = index;
        }

        public void updateSelectionIcon()
        {
            if (info != null) {
                if (ListCellManager.gearSaleChecked.ContainsKey (info)) {
                    int index = ListCellManager.gearSaleChecked [info] [1];
                    setSelectionIcon (index);
                } else {
                    unsetSelectionIcon ();
                }
            }
        }

        public void SelectMaxAction() {
            Mask.SetActive (true);
        }

        /// <summary>
        /// Clears the mask left by SelectMaxAction only on cells that are unlocked, unequipped and
        /// not selected.
        /// </summary>
        public void SelectAllResetAction() {
            if (info != null) {
                if (info.isLock == false && info.isEquip == false && !Select.enabled) {
                    Mask.SetActive (false);
                }
            }
        }

        /// <summary>
        /// Locked or equipped gear keeps its mask after deselection.
        /// </summary>
        public void unsetSelectionIcon()
        {
            Select.enabled = false;
            if (info != null) {
                if (info.isLock == false && info.isEquip == false) {
                    Mask.SetActive (false);
                }
            }
        }
    }
}
