using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UniRx;
using System.Linq;
using Unity.Linq;
using Codex.Home;

namespace Codex
{
	/// <summary>
	/// Gift box screen: lists unread gifts, claims one or all, then refreshes the player's items
	/// and shows the result.
	/// </summary>
	public class PresentScreen : ScreenBase
	{
		[SerializeField]
		private GameObject presentCell;
		[SerializeField]
		private GameObject scrollContainer;
		[SerializeField]
		private Button presentHistoryButton;
		[SerializeField]
		private Button allItemGetButton;
		[SerializeField]
		private Text NotGetItemNumText;
		[SerializeField]
		private Text NotGift;
		[SerializeField]
		private GameObject FooterView;
		[SerializeField]
		private GameObject getItemDialog;
		[SerializeField]
		private Scrollbar bar;
		[SerializeField]
		private GameObject SingleReadDialog;

		private List<GameObject> CellObjectList = new List<GameObject>();
		private float barPoint;
		/// <summary>
		/// Guards against a second claim starting while one is in flight; it is cleared when the
		/// result dialog closes.
		/// </summary>
		private bool isGetPresent = false;
	

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this);
			var present_lists = ObservableJRpc.GetPresentList().AsUnitObservable();
			// The unread list must be fetched before cells are built from it.
			yield return Observable.WhenAll (sheet2, present_lists).StartAsCoroutine();

            if (DATAPOOL.ROOT.presentbox_enum != null && DATAPOOL.ROOT.presentbox_enum.unread != null)
            {
                var unreads = DATAPOOL.ROOT.presentbox_enum.UnreadArray();
                yield return SpriteLoader.LoadSpriteSheets(unreads.Select(r => r.Tpsheet()), this).StartAsCoroutine();
                CreateCells();
            }

			allItemGetButton.OnClickAsObservable ().Subscribe (_ => GetPresentAll()).AddTo (this);

			presentHistoryButton.OnClickAsObservable ()
				.SelectMany (_ => ScreenManager.Instance.SetNextScreenRemoveHistory (CONSTPARAM.SCREEN_NAME.PRESENT_ARCHIVE))
				.Subscribe ()
				.AddTo (this);
		}

		public void CreateCells() {
			// The scroll position is saved here and restored at the end so a rebuild does not jump
			// the list back to the top.
			barPoint = bar.value;
			if (CellObjectList != null) {
				foreach (var i in CellObjectList) Destroy (i);
			}

            if (DATAPOOL.ROOT.presentbox_enum.unread != null)
            {
                var reward = DATAPOOL.ROOT.presentbox_enum.UnreadArray().ToArray();
                // Cells are paired by index, so UnreadArray must give one entry per unread element
                // in the same order.
                for (int i = 0; i < DATAPOOL.ROOT.presentbox_enum.unread.Length; i++)
                {
                    var cell = scrollContainer.Add(presentCell).GetComponent<PresentCell>();
                    CellObjectList.Add(cell.gameObject);
                    cell.SetParam(reward[i], DATAPOOL.ROOT.presentbox_enum.unread[i], gameObject, true);
                    cell.OnClickAsObservable()
                        .Where ( p => p.is_expire == 0)
                        .Where ( p => !isGetPresent)
                        .Subscribe (stats => GetPresent (stats))
                        .AddTo (this);
                }
            }
            // This assumes unread is not null, though the loop above checks it.
            NotGetItemNumText.text = DATAPOOL.ROOT.presentbox_enum.unread.Length.ToString();
			// Once the list is empty the footer is hidden and the no-gift message shown; nothing
			// here turns them back.
			if (DATAPOOL.ROOT.presentbox_enum.unread.Length == 0) {
				FooterView.gameObject.SetActive(false);
				NotGift.gameObject.SetActive(true);
			}

			bar.value = barPoint;
		}

		public override IEnumerator InitialRequestData() 
		{
			yield break;
		}


		/// <summary>
		/// Claims every gift at once. Each result path clears isGetPresent only after its dialog
		/// closes.
		/// </summary>
		private void GetPresentAll()
		{
			if (isGetPresent) {
				return;
			}
			isGetPresent = true;

			ObservableJRpc.GetPresentAll ("*")
				.Do (_ => ScreenManager.Instance.UpdateBadge ())
				.Subscribe (result => {

					// On success items are reloaded before the received dialog is shown and the
					// cells rebuilt.
					if (result == ObservableJRpc.PRESENT_RESULLT.SUCCESS) {
						UpdateRequsts ()
                            .Subscribe (_ => {
								ScreenManager.Instance.ShowDialog (getItemDialog)
									.DoOnCompleted (() => isGetPresent = false)
									.Subscribe ()
									.AddTo (this);
								CreateCells ();
							}).AddTo (this);
					} else if (result == ObservableJRpc.PRESENT_RESULLT.F_CAPACITY) {
						ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.PRESENT_ITEM_OVER)
							.Subscribe (dialogbutton => {
								ScreenManager.Instance.CloseDialog();
								isGetPresent = false;
							}).AddTo (this);
					} else if (result == ObservableJRpc.PRESENT_RESULLT.F_EXPIRE) {
						ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.PRESENT_ITEM_EXPIRED)
							.Subscribe (dialogbutton => {
								ScreenManager.Instance.CloseDialog();
								isGetPresent = false;
							}).AddTo (this);
						CreateCells();
					} else {
						ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.PRESENT_ITEM_EXPIRED)
							.Subscribe (dialogbutton => {
								ScreenManager.Instance.CloseDialog();
								isGetPresent = false;
							}).AddTo (this);
						CreateCells();
					}
				}).AddTo (this);
			
			
		}

		/// <summary>
		/// Claims one gift. Unlike GetPresentAll, the isGetPresent check happens in the click
		/// filter, not here.
		/// </summary>
		private void GetPresent (presentbox_enum_box_t stats)
		{
			isGetPresent = true;
			ObservableJRpc.GetPresent (stats.box_id)
				.Do (_ => ScreenManager.Instance.UpdateBadge ())
				.Subscribe (result => {

					if (result == ObservableJRpc.PRESENT_RESULLT.SUCCESS) {
						UpdateRequsts ()
							.Subscribe (_ => {
								ScreenManager.Instance.ShowDialog (SingleReadDialog)
									.DoOnCompleted (() => isGetPresent = false)
									.Subscribe ()
									.AddTo (this);
								CreateCells ();
							}).AddTo (this);
					} else if (result == ObservableJRpc.PRESENT_RESULLT.F_CAPACITY) {
						ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.PRESENT_ITEM_OVER)
							.Subscribe (dialogbutton => {
								ScreenManager.Instance.CloseDialog();
								isGetPresent = false;
							}).AddTo (this);
					} else if (result == ObservableJRpc.PRESENT_RESULLT.F_EXPIRE) {
						ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.PRESENT_ITEM_EXPIRED)
							.Subscribe (dialogbutton => {
								ScreenManager.Instance.CloseDialog();
								isGetPresent = false;
							}).AddTo (this);
						CreateCells();
					} else {
						isGetPresent = false;
					}
				}).AddTo (this);
		}

		private IObservable<Unit> UpdateRequsts()
		{
			return Observable.FromCoroutine (
				() => OpenBoxAndUpdate ()
			);
		}

		/// <summary>
		/// Reloads only the item groups touched by the opened gifts; Distinct makes each request
		/// run once even for many gifts of one type.
		/// </summary>
		private IEnumerator OpenBoxAndUpdate()
		{
            var type = DATAPOOL.ROOT.presentbox_open.success.Select(s => s.item_type).Distinct();
            foreach (var item_type in type)
			{
				switch (item_type)
				{
				// Item types not listed here trigger no reload.
				case 2:
					yield return ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.Stone).StartAsCoroutine();
					break;
				case 3:
					yield return ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.Ticket).StartAsCoroutine();
					break;
				case 5:
					yield return ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.Guardian).StartAsCoroutine();
					break;
				case 4:
					yield return ObservableJRpc.AllGuardianRequest().StartAsCoroutine();
					break;
				case 6:
					yield return ObservableJRpc.GetGearList().StartAsCoroutine();
					break;
				}
			}
		}
	}
}
