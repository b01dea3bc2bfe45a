/*
 * A single otukai row in the quest detail list. It is filled either from player progress through
 * SetCell or from static Otukailist data through SetCellSDAsync. Both paths apply the same non-JP
 * layout changes and show up to two explanation lines. Both also hide the progress block for
 * OWNER_ALIVE and BOSS_BATTLE_COUNT clear types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex.Quest
{
	public class QuestDetailOtukaiCell : CustomCellView<QuestOtukaiInfo>
	{
#pragma warning disable 0649
		[SerializeField] Image				        checkMarkImage;
		[SerializeField] Text				        otukaiName;
		[SerializeField] Text				        otukaiExplain1;
		[SerializeField] Text				        otukaiExplain2;
		[SerializeField] GameObject			        progressBack;
		[SerializeField] Text				        currentProgress;
		[SerializeField] Text				        goalProgress;
#pragma warning restore 0649

		UnityEngine.UI.Image cellBackground { get{ return GetComponent<UnityEngine.UI.Image>(); } }
		LayoutElement layoutElement { get{ return GetComponent<LayoutElement>(); } }
		
		//==========================================================
		protected override IEnumerator SetCell( QuestOtukaiInfo reward )
		{
			// Non-JP builds move the three texts to y 5 and set line spacing to 1.5; JP builds
			// keep the prefab layout.
			if ( !ApplicationManager.IsJpApp )
			{
				otukaiName.rectTransform.SetAnchoredPosY( 5 );
				otukaiExplain1.rectTransform.SetAnchoredPosY( 5 );
				otukaiExplain2.rectTransform.SetAnchoredPosY( 5 );

				otukaiName.lineSpacing = 1.5f;
				otukaiExplain1.lineSpacing = 1.5f;
				otukaiExplain2.lineSpacing = 1.5f;
			}

			checkMarkImage.enabled			= reward.isClear;
			otukaiName.text					= reward.sdata.name;
			var explain = reward.sdata.explain;
			// Each explain entry fills one text, and a missing entry hides that text's parent row.
			// A one-entry explain shows the first row and hides the second.
			if ( explain != null && explain.Length > 0)
			{
				otukaiExplain1.text			= explain[0];
			}
			else
			{
				otukaiExplain1.gameObject.Parent().SetActive(false);
			}
			if ( explain != null && explain.Length > 1 )
			{
				otukaiExplain2.text			= explain[1];
			}
			else
			{
				otukaiExplain2.gameObject.Parent().SetActive(false);
			}

			// For these two clear types the progress block is hidden; every other type shows the
			// current and goal strings from the info.
			if ( reward.sdata.clear_type == (int)QuestExtensions.CLEAR_TYPE.OWNER_ALIVE ||
				 reward.sdata.clear_type == (int)QuestExtensions.CLEAR_TYPE.BOSS_BATTLE_COUNT )
			{
				progressBack.SetActive( false );
			}
			else
			{
				currentProgress.text		= reward.itemNumStr;
				goalProgress.text			= reward.itemNumMax;
			}

			yield break;
		}

		//==========================================================
		public IObservable<Unit> SetCellSDAsync( Datapool.Staticdata.Otukailist item )
		{
			return Observable.FromCoroutine( () => SetSDCell( item ) );
		}

		IEnumerator SetSDCell( Datapool.Staticdata.Otukailist reward )
		{
			if ( !ApplicationManager.IsJpApp )
			{
				otukaiName.rectTransform.SetAnchoredPosY( 5 );
				otukaiExplain1.rectTransform.SetAnchoredPosY( 5 );
				otukaiExplain2.rectTransform.SetAnchoredPosY( 5 );

				otukaiName.lineSpacing = 1.5f;
				otukaiExplain1.lineSpacing = 1.5f;
				otukaiExplain2.lineSpacing = 1.5f;
			}

			// Static data carries no player progress, so the mark is always shown and both
			// progress texts show the goal: a prog_goal of 10 shows 10 and 10.
			checkMarkImage.enabled = true;
			otukaiName.text = reward.name;
			var explain = reward.explain;
			if ( explain != null && explain.Length > 0)
			{
				otukaiExplain1.text			= explain[0];
			}
			else
			{
				otukaiExplain1.gameObject.Parent().SetActive(false);
			}
			if ( explain != null && explain.Length > 1 )
			{
				otukaiExplain2.text			= explain[1];
			}
			else
			{
				otukaiExplain2.gameObject.Parent().SetActive(false);
			}

			if ( reward.clear_type == (int)QuestExtensions.CLEAR_TYPE.OWNER_ALIVE ||
				 reward.clear_type == (int)QuestExtensions.CLEAR_TYPE.BOSS_BATTLE_COUNT )
			{
				progressBack.SetActive( false );
			}
			else
			{
				currentProgress.text		= reward.prog_goal.ToString();
				goalProgress.text			= reward.prog_goal.ToString();
			}

			yield break;
		}
    }
}
