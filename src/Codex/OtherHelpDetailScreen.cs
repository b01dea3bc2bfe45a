/*
 * Lists the help sections whose parent_id equals the ID passed to SetHelpID, one SmallHelpCell
 * each with its title and detail. It also shows a title label and a close button that goes back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.ScreenManagement;
using Common.UI;
using Datapool;
using Datapool.Staticdata;
using UniRx;
using Unity.Linq;
using System.Linq;
using CodexUI;

namespace Codex
{

	public class OtherHelpDetailScreen : ScreenBase{
		private string otherTitle = string.Empty;
		[SerializeField]
		private Button	RecommendedGameButton; 
		[SerializeField]
		private GameObject smallHelpCell;
		[SerializeField]
		private GameObject Container;
		[SerializeField]
		private Text helpTitle;
		[SerializeField]
		private Button closeButton;

		private int parentID;
		private OtherHelpScreen m_helpScreen;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable){


			yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this).StartAsCoroutine();

			List<Helpsection> dataList = DATAPOOL.ROOT.Helpsection.Values.ToList();

			// Reads parentID, so SetHelpID must run before this coroutine; otherwise parentID is
			// still 0 and only sections with parent_id 0 are listed.
			List<Helpsection> sort = dataList.FindAll(x => x.parent_id == parentID);

			for(int i = 0; i < sort.Count;i++){
				GameObject cell = Container.Add(smallHelpCell);
				cell.GetComponent<SmallHelpCell>().SetCellData(sort[i].section_title,sort[i].detail);
			}

			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();

			// Reacts to the first click only, so back navigation is requested once.
			closeButton.OnClickAsObservableOnce().Subscribe(_ => {
				SingletonBase<ScreenManager>.Instance.OnBackPressed();
			}).AddTo(gameObject);
		}

			public void SetHelpID(string title, int ID, OtherHelpScreen helpScreen){
			m_helpScreen = helpScreen;
			otherTitle = title;
			// The title label is set right away; the ID is used only when the section list is
			// built.
			helpTitle.text = title;
			parentID = ID;
		}
	}
}
