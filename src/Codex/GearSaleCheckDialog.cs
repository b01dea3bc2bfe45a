/*
 * Shows the gears passed in as the screen argument as a confirmation list before selling them.
 * Cells are built once the gear sprite sheet has loaded, and they are sorted by TotalRank from
 * highest to lowest. Cancel closes the dialog. Sale sends every listed gear's uniqueId to
 * ObservableJRpc.GearSale. The response's second item goes out through SaledIdsAsObservable, and
 * its first item is handed to the sale result dialog.
 */
using UnityEngine;
using Unity.Linq;
using System.Collections;
using UniRx;
using System.Linq;
using Datapool.Staticdata;
using UnityEngine.UI;

namespace Codex
{
    public class GearSaleCheckDialog : ScreenBase
    {
        [SerializeField] GameObject resGearIcon;
        [SerializeField] CustomScrollView CustomScrView;
        [SerializeField] Button SaleButton;
        [SerializeField] Button cancelButton;

        [SerializeField] GameObject saleResultDialogRes;

        /// <summary>
        /// Emits at most one id array and then completes, so subscribers to SaledIdsAsObservable
        /// hear about the first successful sale only.
        /// </summary>
        Subject<string[]> saledEvent = new Subject<string[]>();

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
			// Waits for the gear sprite sheet before any cell is created.
			yield return SpriteLoader.LoadSpriteSheet (CONSTPARAM.Spritesheet.ENUM_ID.GEAR, this).StartAsCoroutine ();
            var infoList = Argument as GearInfo[];
            // If the argument is missing or is not a GearInfo array, the error is logged and setup
            // stops, so neither button gets a handler.
            if (infoList.NullOrEmpty())
            {
                CodexUtil.ELog(string.Format("GearSaleCheck::BeforeInitialize infoList is null"));
                yield break;
            }

            // Gears with TotalRank 3, 5 and 1 produce cells in the order 5, 3, 1.
            foreach (var g in infoList.OrderByDescending(g => (int)g.TotalRank))
            {
                var cell = CustomScrView.AddCell(resGearIcon).GetComponent<GearIcon>();
                cell.SetData(g);
            }

            cancelButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    ScreenManager.Instance.CloseDialog(false);
                })
                .AddTo(gameObject);

            SaleButton.OnClickAsObservable()
                .Select(_ =>
                {
                    //param uniqueIds ガーデックリングID配列
                    return infoList.Select(g => g.uniqueId).ToArray();
                })
                .SelectMany(uniqueIds =>
                {
                    return ObservableJRpc.GearSale(uniqueIds);
                })
                .Select(response =>
                {
                    // The id array is published and the subject is completed before the result
                    // dialog opens.
                    saledEvent.OnNext(response.Item2);
                    saledEvent.OnCompleted();
                    return response.Item1;
                })
                .CatchIgnore((System.Exception ex) =>
                {
                    CodexUtil.ELog(string.Empty, ex);
                })
                .SelectMany(showItem =>
                {
                    return ScreenManager.Instance.ShowDialog(saleResultDialogRes, showItem, true);
                })
                .CatchIgnore((System.Exception ex) =>
                {
                    CodexUtil.ELog(string.Empty, ex);
                })
                .Subscribe()
                .AddTo(gameObject);

        }

        public IObservable<string[]> SaledIdsAsObservable()
        {
            return saledEvent.AsObservable();
        }

        /// <summary>
        /// Needs no server data before it is shown.
        /// </summary>
        public override IEnumerator InitialRequestData ()
		{
			yield break;
		}
    }
}
