/*
 * Shows a countdown dialog whose OK button closes it; once SetNextData starts the timer, Update
 * rewrites an mm:ss label every frame and destroys the dialog's own GameObject when the count
 * reaches zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Datapool.Staticdata;
using CONSTPARAM;
using MiniJSON;

namespace Codex
{
	public class EndGachaDialog : ScreenBase 
	{
		[SerializeField]
		private Text NextTime;
		[SerializeField]
		private Button OkButton;

		int oneTime = 0;
		int tenTime = 0;

		/// <summary>
		/// -100 marks the timer as not started, and Update skips any value at or below -99, so the
		/// label stays untouched until SetNextData is called.
		/// </summary>
		float nextTimer = -100f;

		#region implementation

		public void SetNextData(int time){
			nextTimer = time;
		}
		

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			OkButton.OnClickAsObservable().Subscribe(
				_ => {
					ScreenManager.Instance.CloseDialog();
				}).AddTo(gameObject);
			
			base.InitializeScreen();
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		void Update(){
			if(nextTimer <= -99f){
				return;
			}

            // The count drops 1 unit per real second.
            nextTimer -= Time.deltaTime;

            // The cast applies to nextTimer before the division, so 125.7 becomes 125, which gives
            // 2 minutes and 5 seconds, shown as "02:05".
            tenTime = (int)nextTimer / 60;
			oneTime = (int)nextTimer % 60;
			
			string time = string.Format ("{0:D2}:{1:D2}", tenTime, oneTime);
            
			NextTime.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_54, time);

            if( nextTimer <= 0)
            {
                GameObject.Destroy(gameObject);
            }
		}

        #endregion implementation
	}
}
