/*
 * Lists owned gears for one of eight modes chosen by GearScreenSetting.Type, using a shared
 * GearScreenCommon list prefab to draw them. Setup instantiates the list and wires its click
 * subject to this screen. It then loads two sprite sheets, subscribes the click handlers and
 * filters the gear list before building the cells. Types 1–6 list one part type and open an equip
 * dialog on click. Type 7 opens slot selection and pushes screen 85 in type 8. Type 8 records the
 * chosen data as the base gear's material and pushes screen 62.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;

namespace Codex
{
    public class GuardianGearScreen : ScreenBase
    {
        [SerializeField] GameObject gearListPrefab;
		[SerializeField] Image Title;
        
        [SerializeField] GameObject resGearEquipDialog;

        /// <summary>
        /// Shared with GearScreenCommon: list cells push their clicks here, and ClickEvent splits
        /// them by mode.
        /// </summary>
        Subject<GearListCell> onClickCellAsObservable = new Subject<GearListCell>();
        List<GearInfo> gearPartsList;

        /// <summary>
        /// Holds the guardian's uniqueId when the setting carries a guardian, and otherwise keeps
        /// its default.
        /// </summary>
        [HideInInspector] public string g_uid;
        GearScreenSetting setting;

        /// <summary>
        /// Stays true for types 1–6; GearPartsList sets it to false for types 7 and 8 before it is
        /// passed to CreateScreenAsync.
        /// </summary>
        bool isEquip = true;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            var listObj = gameObject.Add(gearListPrefab);
			var gearListCommon = listObj.GetComponent<GearScreenCommon>();
			gearListCommon.parent = this;
            // The argument must be a GearScreenSetting, because setting is dereferenced on the
            // next line.
            setting = Argument as GearScreenSetting;
            if (setting.gdInfo != null)
                g_uid = setting.gdInfo.uniqueId;
            gearListCommon.ScreenType = setting.Type;

			var spriteLoadGuardianScreen = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
			var spriteLoadEarth = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GEAR, this);
			// WhenAll continues only after both sprite sheets have finished loading.
			yield return Observable.WhenAll(spriteLoadGuardianScreen, spriteLoadEarth).StartAsCoroutine();

            gearListCommon.OnClickAsObservable = onClickCellAsObservable;
			
			ClickEvent();
			
			// Must run before CreateScreenAsync, since it fills gearPartsList and may clear
			// isEquip.
			GearPartsList ();

            yield return gearListCommon.CreateScreenAsync(gearPartsList, isEquip).StartAsCoroutine();
        }
		
		void GearPartsList ()
		{
			// A Type outside 1–8 matches no case, so gearPartsList stays unassigned and the title
			// keeps its current sprite.
			switch (setting.Type) 
			{
				// Types 1–6 keep only the gears whose PartsType equals Type; for example, Type 3
				// lists only PartsType 3 gears.
				case 1:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_21"); break;
				case 2:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_23"); break;
				case 3:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_22"); break;
				case 4:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_24"); break;
				case 5:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_25"); break;
				case 6:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().Where (x => x.PartsType == setting.Type).ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_26"); break;
                // Types 7 and 8 start from every owned gear, and the equip flag is turned off.
                case 7:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_20"); 
                    isEquip = false;
                    break;
                case 8:
					gearPartsList = DATAPOOL.ROOT.HaveGears ().ToList ();
					Title.sprite = SpriteLoader.loadSprite ("g_title_selection_obi_19"); 
                    isEquip = false;
                    break;
            }

            // Drops gears the guardian already wears, with a null EquipGears treated as empty. If
            // the guardian wears A and B and the player owns A, B and C, only C remains.
            if (setting.gdInfo != null)
                gearPartsList = gearPartsList.Where(x => !(setting.gdInfo.EquipGears() ?? new GearInfo[0]).Select(d => d.uniqueId).Contains(x.uniqueId)).ToList();
            
            // With a base gear set, the list drops entries whose uniqueId contains the base gear's
            // uniqueId and keeps only those with the base gear's SeriesType.
            if (setting.BaseGear != null)
            {
                var gBase = setting.BaseGear.info;
                gearPartsList = gearPartsList.Where(x => !x.uniqueId.Contains(gBase.uniqueId)).Where(x => x.SeriesType == gBase.SeriesType).ToList();
            }
        }

		void ClickEvent()
		{
			// Publish().RefCount() shares a single subscription to the click subject among the
			// three mode branches below.
			var cellClicked = onClickCellAsObservable.Publish().RefCount ();
			// Types 1–6 open the equip dialog for the clicked cell and then wait for its button.
			// Item1 is the gear and Item2 is the chosen action.
			cellClicked.Where (_ => setting.Type != 7 && setting.Type != 8).SelectMany (cell => ShowDialog (resGearEquipDialog, cell)).SelectMany(go => go.GetComponent<GearEquipCheckDialog>().OnClickButtonAsObservable())
                .Subscribe (data =>
                    {
                        var info = data.Item1;

                        if (data.Item2 == 1)
                        {
                            // Action 1 asks for confirmation with common dialog entry 15. The left
                            // button only closes the dialog with true. The right button equips the
                            // gear, then goes back and closes with true.
                            var dialog = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, 15);
                            ObservableDialog.Create(dialog).Subscribe(result =>
                            {
                                if (result == DialogButton.BUTTON_L)
                                {
                                    ScreenManager.Instance.CloseDialog(true);
                                }
                                else if (result == DialogButton.BUTTON_R)
                                {
                                    ObservableJRpc.GearEquip(setting.gdInfo.uniqueId, info.uniqueId)
                                        .Do(_ =>
                                        {
                                            ScreenManager.Instance.OnBackPressed();
                                            ScreenManager.Instance.CloseDialog(true);
                                        })
                                        .Subscribe()
                                        .AddTo(gameObject);
                                }
                            }).AddTo(gameObject);
                        }
                        else if (data.Item2 == 2)
                        {
                            // Action 2 equips the gear without asking, then goes back and closes
                            // the dialog with false.
                            ObservableJRpc.GearEquip(setting.gdInfo.uniqueId, info.uniqueId)
                                .Do(_ =>
                                    {
                                        ScreenManager.Instance.OnBackPressed();
                                        ScreenManager.Instance.CloseDialog(false);
                                    })
                                .Subscribe()
                                .AddTo(gameObject);
                        }
                        else
                        {
                            // Any other action value closes the dialog without equipping.
                            ScreenManager.Instance.CloseDialog(false);
                        }                        
                    }).AddTo(this);

            // Type 7 opens the slot selection dialog with true as its second argument.
            // Publish().RefCount() lets the close and slot subscriptions below share that dialog
            // instance. FirstOrDefault completes after one dialog, and Repeat subscribes again for
            // the next click.
            var gearSlotSelect = cellClicked
                .Where(_ =>
                    {
                        return setting.Type == 7;
                    })
                .SelectMany(cell =>
                    {
                        return ScreenManager.Instance.ShowDialog("GearSlotSelectionDialog", new GearSlotSelectSetting(cell.info, true), false);
                    })
                .Select(go => go.GetComponent<GearSlotSelectionScreen>())
                .Publish()
                .RefCount()
                .FirstOrDefault()
                .Repeat();

            gearSlotSelect
                .SelectMany(dialog => dialog.OnCloseButton())
                .Subscribe(_ =>
                    {
                        ScreenManager.Instance.CloseDialog(false);
                    })
                .AddTo(gameObject);

            // Choosing a slot pushes screen 85 in type 8 mode, passing the slot data as the base
            // gear.
            gearSlotSelect
                .SelectMany(dialog => dialog.OnClickSlotButton())
                .SelectMany(data => ScreenManager.Instance.PushScreen(85, new GearScreenSetting(8, null, data)))
                .Subscribe()
                .AddTo(this);


            // Type 8 follows the same pattern, but passes false to the slot selection dialog.
            var gearSlotSelect2 = cellClicked
                .Where(_ =>
                    {
                        return setting.Type == 8;
                    })
                .SelectMany(cell =>
                    {
                        return ScreenManager.Instance.ShowDialog("GearSlotSelectionDialog", new GearSlotSelectSetting(cell.info, false), false);
                    })
                .Select(go => go.GetComponent<GearSlotSelectionScreen>())
                .Publish()
                .RefCount()
                .FirstOrDefault()
                .Repeat();

            gearSlotSelect2
                .SelectMany(dialog => dialog.OnCloseButton())
                .Subscribe(_ =>
                {
                    ScreenManager.Instance.CloseDialog(false);
                })
                .AddTo(gameObject);

            gearSlotSelect2
                .SelectMany(dialog => dialog.OnClickSlotButton())
                .SelectMany(data => 
                    {
                        // Requires a BaseGear, which type 8 receives from the type 7 flow. The
                        // chosen data becomes its MaterialGear before screen 62 opens with that
                        // base gear.
                        setting.BaseGear.info.MaterialGear = data;
                        return ScreenManager.Instance.PushScreen(62, new InheritanceSetting(setting.BaseGear));
                    })
                .Subscribe()
                .AddTo(this);
        }
			
		/// <summary>
		/// Needs no server data before it is shown.
		/// </summary>
		public override IEnumerator InitialRequestData ()
		{
			yield break;
        }

        /// <summary>
        /// Type picks the mode (1–8). gdInfo is the guardian whose worn gears are excluded and who
        /// receives equips. BaseGear filters the list and carries the material choice in type 8.
        /// </summary>
        public class GearScreenSetting
        {
            public int Type;
            public PlayerGuardianInfo gdInfo;
            public GearInheritanceData BaseGear;

            public GearScreenSetting(int type, PlayerGuardianInfo info = null, GearInheritanceData baseGear = null)
            {
                Type = type;
                gdInfo = info;
                BaseGear = baseGear;
            }
        }
    }
}
