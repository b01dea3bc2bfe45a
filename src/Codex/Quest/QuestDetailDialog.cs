/*
 * Quest detail dialog, filled from one of two argument types. A QuestReceiveInfo argument fills it
 * from the received quest, its reward list and its open otukai. Any other argument is read as a
 * static Questlist by CreateSDScreen. Both paths load the reward sprite sheets before adding
 * reward cells, then wait for all reward cells and then all otukai cells to finish.
 * InitializeScreen then wires the destroy button, whose confirmed result is reported through
 * DestroyAsObservable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex.Quest
{
	public class QuestDetailDialog : ScreenBase
	{
#pragma warning disable 0649
		[SerializeField] Button             destroyButton;
		[SerializeField] Button             backButton;
		[SerializeField] Button             replayButton;
		[SerializeField] Text               questNumberText;
		[SerializeField] Text               questTitleText;
		[SerializeField] Text               questOwnerName;
		[SerializeField] Image              questCharaThumbnail;
		[SerializeField] Text               questDescriptionText;
		[SerializeField] CustomScrollView   rewardScrollView;
		[SerializeField] CustomScrollView   otukaiScrollView;
		[SerializeField] Text               limitTimeText;
		[SerializeField] GameObject         rewardCellRes;
		[SerializeField] GameObject         otukaiCellRes;
#pragma warning restore 0649

		QuestReceiveInfo			quest;
		Datapool.Staticdata.Questlist		sdQuest;
		/// <summary>
		/// Emits once and then completes, so DestroyAsObservable subscribers see at most one value
		/// even after repeated destroy clicks.
		/// </summary>
		Subject<Unit>				isDestroy = new Subject<Unit>();
		
		//==========================================================
		public IObservable<Unit> DestroyAsObservable()
		{
			return isDestroy.AsObservable();
		}

		//==========================================================
		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable  )
		{
			// A failed cast sends the screen down the static-data path, and this coroutine ends
			// when that path finishes.
			quest = Argument as QuestReceiveInfo;
            if ( quest == null )
			{
                yield return CreateSDScreenAsync()
					.StartAsCoroutine();
                yield break;
            }

			questNumberText.text = quest.Quest.QuestNubmer();
            questTitleText.text = quest.Quest.name;
            questOwnerName.text = quest.Quest.owner_name;
            questDescriptionText.text = quest.Quest.explain;

            AssetLoader.loadSprite( quest.Quest.face_icon )
                .Subscribe( result =>
                {
                    questCharaThumbnail.sprite = result;
                } ).AddTo( this );

            var timemanagement = quest.Quest.TimemanageMent();
            // With no time record, or an unlimited one, the whole limit row (the text's parent) is
            // hidden, not just the text.
            if ( timemanagement == null || timemanagement.CheckUnlimitedTime() )
            {
                limitTimeText.gameObject.Parent().SetActive( false );
            }
            else
            {
                limitTimeText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.QUEST_DETAIL_A_03, timemanagement.GetEndTimeString() );
            }

            var rewardCellList = new List<IObservable<Unit>>();
			var rewards = quest.QuestRewardList();
			
			// Every reward's sheet is loaded before any cell is created, so the cells set
			// themselves up after their sheets are in place.
			yield return SpriteLoader.LoadSpriteSheets( rewards.Select( r => r.Tpsheet() ), this )
				.StartAsCoroutine();

			foreach ( var reward in rewards )
			{
                var rewardCell = rewardScrollView.AddCell( rewardCellRes ).GetComponent<QuestRewardCell>();
                rewardCellList.Add( rewardCell.SetCellAsync( reward ) );
            }

			// The loop only collects each cell's setup observable; this waits until all of them
			// have finished.
			yield return Observable.WhenAll( rewardCellList )
				.StartAsCoroutine();

			var otukaiCellList = new List<IObservable<Unit>>();
			// Otukai with clear type QUEST are left out, and the rest are added in reverse order,
			// unlike CreateSDScreen, which keeps the list order.
			var otukaiList = quest.OpenOtukaiList()
														.Where( x => x.sdata.clear_type != (int)QuestExtensions.CLEAR_TYPE.QUEST )
														.ToArray();
			foreach ( var otukai in otukaiList.Reverse() )
			{
				var otukaiCell = otukaiScrollView.AddCell( otukaiCellRes ).GetComponent<QuestDetailOtukaiCell>();
				otukaiCellList.Add( otukaiCell.SetCellAsync( otukai ) );
			}

			yield return Observable.WhenAll( otukaiCellList )
				.StartAsCoroutine();

            // Main quests cannot be destroyed from here, so the button is hidden.
            if ( quest.Quest.IsMainQuest() )
            {
                destroyButton.gameObject.SetActive( false );
            }
        }

        //==========================================================
        public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		//==========================================================
		protected override void InitializeScreen()
		{
			// Each click opens QuestDestroyDialog for the static quest; when that dialog produces
			// a result, isDestroy emits and completes.
			destroyButton.OnClickAsObservable()
				.SelectMany( _ => SingletonBase<ScreenManager>.Instance.ShowDialog( "QuestDestroyDialog", quest.Quest ) )
				.Subscribe( dialog =>
				{
					isDestroy.OnNext( Unit.Default );
					isDestroy.OnCompleted();
				} ).AddTo( gameObject );

			if ( quest != null )
				backButton.OnClickAsObservable().Subscribe( _ => SingletonBase<ScreenManager>.Instance.CloseDialog() ).AddTo( gameObject );
		}

        //==========================================================
        public IObservable<Unit> CreateSDScreenAsync()
        {
            // Wraps CreateSDScreen so BeforeInitializeScreen can wait on it as a coroutine.
            return Observable.FromCoroutine( () => CreateSDScreen() );
        }

        /// <summary>
        /// Static-quest layout: it shows first-clear rewards, has no destroy button, and attaches
        /// its own back handler. InitializeScreen attaches its back handler only for received
        /// quests.
        /// </summary>
        IEnumerator CreateSDScreen()
        {
            sdQuest = Argument as Datapool.Staticdata.Questlist;
            questNumberText.text = sdQuest.QuestNubmer();
            questTitleText.text = sdQuest.name;
            questOwnerName.text = sdQuest.owner_name;
            questDescriptionText.text = sdQuest.explain;

			AssetLoader.loadSprite( sdQuest.face_icon )
				.Subscribe( result =>
				{
					questCharaThumbnail.sprite = result;
				} ).AddTo( gameObject );

			var timemanagement = sdQuest.TimemanageMent();
			if ( timemanagement == null || timemanagement.CheckUnlimitedTime() )
			{
				limitTimeText.gameObject.Parent().SetActive( false );
			}
			else
			{
				limitTimeText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.QUEST_DETAIL_A_03, timemanagement.GetEndTimeString() );
            }

            var rewardCellList = new List<IObservable<Unit>>();
            var rewards = sdQuest.FirstRewardList();

			yield return SpriteLoader.LoadSpriteSheets( rewards.Select( r => r.Tpsheet() ), this )
				.StartAsCoroutine();

			foreach ( var reward in rewards )
			{
                var rewardCell = rewardScrollView.AddCell( rewardCellRes ).GetComponent<QuestRewardCell>();
                rewardCellList.Add( rewardCell.SetCellAsync( reward ) );
            }

			yield return Observable.WhenAll( rewardCellList )
				.StartAsCoroutine();

			var otukaiCellList = new List<IObservable<Unit>>();
			// Null entries are filtered out as well as QUEST-type entries, and cells are filled
			// from static data through SetCellSDAsync.
			var otukaiList = sdQuest.OtukaiList()
														.Where( x => x != null && x.clear_type != (int)QuestExtensions.CLEAR_TYPE.QUEST )
														.ToArray();
			foreach ( var otukai in otukaiList )
			{
				var otukaiCell = otukaiScrollView.AddCell( otukaiCellRes ).GetComponent<QuestDetailOtukaiCell>();
				otukaiCellList.Add( otukaiCell.SetCellSDAsync( otukai ) );
			}

			yield return Observable.WhenAll( otukaiCellList )
				.StartAsCoroutine();
            destroyButton.gameObject.SetActive( false );
            // リプレイ
            if ( sdQuest.IsRepeat() && !DATAPOOL.ROOT.questReceives.quests.Any( q => q.ID == sdQuest.ID ) )
            {
                replayButton.gameObject.SetActive( true );
            }
            backButton.OnClickAsObservable().Subscribe( _ => SingletonBase<ScreenManager>.Instance.CloseDialog() ).AddTo( gameObject );
        }

        //==========================================================
        public IObservable<Datapool.Staticdata.Questlist> onClickReplay()
        {
            // Each click emits the static quest; sdQuest is assigned only in CreateSDScreen.
            return replayButton.OnClickAsObservable().Select( _ => sdQuest );
        }

        //==========================================================
        protected override void OnDestroy()
		{
			// Detaches the loaded sprite from the image before the base teardown runs.
			questCharaThumbnail.sprite = null;
			base.OnDestroy();
		}
	}
}
