/*
 * Fills a glossary dialog with one SmallHelpCell per entry after loading a sprite sheet, using the
 * Helpglossary table in the Japanese build and Helpglossary_en otherwise; the close button goes
 * back through ScreenManager.OnBackPressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Unity.Linq;

namespace Codex
{
public class OtherTermDialog : ScreenBase
{
	[SerializeField] private GameObject smallHelpCell;
	[SerializeField] private GameObject Container;
	[SerializeField] private UnityEngine.UI.Button closeButton;

	protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
	{
		// The sprite sheet finishes loading before any cell is cloned.
		yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this).StartAsCoroutine();

		if (ApplicationManager.IsJpApp)
		{
			List<Datapool.Staticdata.Helpglossary> dataList = DATAPOOL.ROOT.Helpglossary.Values.ToList();
			for (int i = 0; i < dataList.Count; i++)
			{
				// Unity.Linq Add clones the smallHelpCell template under Container, one clone per
				// row, in the order the Values collection yields them.
				GameObject cell = Container.Add(smallHelpCell, Unity.Linq.TransformCloneType.KeepOriginal);
				cell.GetComponent<SmallHelpCell>().SetCellData(dataList[i].TermInitials, dataList[i].glossary);
			}
		}
		else
		{
			List<Datapool.Staticdata.Helpglossary_en> dataList = DATAPOOL.ROOT.Helpglossary_en.Values.ToList();

			for (int i = 0; i < dataList.Count; i++)
			{
				GameObject cell = Container.Add(smallHelpCell, Unity.Linq.TransformCloneType.KeepOriginal);
				cell.GetComponent<SmallHelpCell>().SetCellData(dataList[i].TermInitials, dataList[i].glossary);
			}
		}
	}

	public override IEnumerator InitialRequestData()
	{
		yield break;
	}

	protected override void InitializeScreen()
	{
		base.InitializeScreen();

		closeButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				SingletonBase<ScreenManager>.Instance.OnBackPressed();
			})
			.AddTo(gameObject);
	}
}
}
