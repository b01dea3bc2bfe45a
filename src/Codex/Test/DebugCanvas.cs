/*
 * Wires a debug panel of buttons, each click driving one test server call or screen change through
 * UniRx. Start waits one frame, then subscribes every button. Most buttons read their parameters
 * from a TestProtocolParam component on the button itself and pass them to an ObservableJRpc call.
 * Others switch screens, unload assets or hide the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using UniRx;
using UniRx.Triggers;

using CONSTPARAM;
using Codex.Test.Protocol;

namespace Codex.Test
{
	public class DebugCanvas : Object2D
	{
		#region SERIALIZABLE VARIABLES

		[SerializeField]
		private Button closeDebugCanvas;

		[SerializeField]
		private Button changeBattleResult;

		[SerializeField]
		private Button testCoinButotn;

		[SerializeField]
		private Button testSetRank;

		[SerializeField]
		private Button testAp;

		[SerializeField]
		private Button testItemGuardian;

		[SerializeField]
		private Button testItemStone;

		[SerializeField]
		private Button testItemTicket;

		[SerializeField]
		private Button testFriendPoint;

		[SerializeField]
		private Button testStageClear;

		[SerializeField]
		private Button testQuestHunt;

		[SerializeField]
		private Button testQuestItem;

		[SerializeField]
		private Button resourceUnloadUnused;

		[SerializeField]
		private Button equipButton;

		[SerializeField]
		private Button playerSkillScreenButton;

		[SerializeField]
		private Button mkDummyButton;
		#endregion


		#region PUBLIC VARIABLES
		[Button("method", "viewName")]
		public int viewName;

		/// <summary>
		/// Input for method, which strips its lowest digit on each call.
		/// </summary>
		public int a = 10;
		#endregion

		#region PRIVATE VARIABLES
		#endregion


		#region GETTERS/SETTERS
		#endregion


		#region UNITY CALLBACKS

		/// <summary>
		/// Splits a into its last two digits and logs them: for a = 10, ones = 0, a becomes 1 and
		/// tens = 1. Because a is divided in place, a second call sees 1 and logs ones = 1, tens =
		/// 0.
		/// </summary>
		public void method ()
		{
			int ones = this.a % 10;
			this.a = this.a / 10;
			int tens = this.a % 10;

			CodexUtil.DLog ("TurnText:: [turn]" + this.a + ",[digit_one]" + ones + ",[digit_two]" + tens);
		}

		// Use this for initialization
    	protected override IEnumerator Start () {
		    base.Start();

    		yield return null;

            closeDebugCanvas.OnClickAsObservable().Subscribe(_=>{
				this.gameObject.SetActive(false);
				});

            // On click, fetches the battle result and the otukai progress with requests whose
            // results come back directly, stores the progress in DATAPOOL, then moves to screen 35
            // with the result; the panel hides only after that screen change emits.
            changeBattleResult.OnClickAsObservable().SelectMany(_ => {
                battleresult_t result = null;
                result = jsonrpc_client.requestJsonResponse<battleresult_t>("resultinfo");
                DATAPOOL.ROOT.quest_otukai_progress = jsonrpc_client.requestJsonResponse<quest_otukai_progress_t[]>("otukai_progress");
                return ScreenManager.Instance.SetNextScreen(35, result);
			}).Subscribe(ev => {
				this.gameObject.SetActive(false);
			});

			// The parameter component is fetched at click time, so values edited in the Inspector
			// apply to the next click; the empty Subscribe is what makes the chain run, since
			// nothing is requested until something subscribes.
			this.testCoinButotn.OnClickAsObservable()
				.Select(_ => this.testCoinButotn.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetCoin(param.param1,param.param2))
				.Subscribe();

			this.testSetRank.OnClickAsObservable()
				.Select(_ => this.testSetRank.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetRankExp(param.param1))
				.Subscribe();

			this.testAp.OnClickAsObservable()
				.Select(_ => this.testAp.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetAp(param.param1))
				.Subscribe();

			this.testItemGuardian.OnClickAsObservable()
				.Select(_ => this.testItemGuardian.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetItemstone(param.param1))
				.Subscribe();

			this.testItemStone.OnClickAsObservable()
				.Select(_ => this.testItemStone.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetItemstone(param.param1))
				.Subscribe();

			this.testItemTicket.OnClickAsObservable()
				.Select(_ => this.testItemTicket.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetItemticket(param.param1))
				.Subscribe();

			this.testFriendPoint.OnClickAsObservable()
				.Select(_ => this.testFriendPoint.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestSetFriendPoint(param.param1))
				.Subscribe();

			this.testStageClear.OnClickAsObservable()
				.Select(_ => this.testStageClear.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestStageclear(param.param1))
				.Subscribe();

			// The two quest buttons are the only ones that pass param3.
			this.testQuestHunt.OnClickAsObservable()
				.Select(_ => this.testQuestHunt.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestQuestEnemy(param.param1, param.param2, param.param3))
				.Subscribe();

			this.testQuestItem.OnClickAsObservable()
				.Select(_ => this.testQuestItem.GetComponent<TestProtocolParam>())
				.SelectMany(param => ObservableJRpc.TestQuestItem(param.param1, param.param2, param.param3))
				.Subscribe();

			// Asks Unity to free assets that are no longer referenced; this button uses the
			// pointer-click trigger rather than the Button click stream.
			this.resourceUnloadUnused.OnPointerClickAsObservable()
				.Subscribe(_ => {
					Resources.UnloadUnusedAssets();
				});

			// Unlike the other test buttons, this one reads the string-based TestProtocolParam2.
			this.equipButton.OnClickAsObservable()
				.Select(_ => this.equipButton.GetComponent<TestProtocolParam2>())
				.SelectMany(param => ObservableJRpc.GearEquip(param.param1, param.param2))
				.Subscribe();

			// Goes to screen 70 with no parameter.
			this.playerSkillScreenButton.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.SetNextScreen(70, null))
				.Subscribe();

			this.mkDummyButton.OnClickAsObservable()
				.SelectMany(_ => ObservableJRpc.makeDummyData())
				.Subscribe(_ => {
				});

		}
		#endregion

	}
}
