/*
 * Backup option screen. OK opens the backup page in the external browser and records that it was
 * opened from app start. When the player goes back, that record triggers a single
 * registration-reward request before the screen leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool;

namespace Codex
{
	/// <summary>
	/// オプションバックアップ画面の制御
	/// </summary>
	public class OtherBackUpScreen : ScreenBase
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private Button okButton;
		[SerializeField] private GameObject otherBackUpDialog;
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			closeButton.OnClickAsObservable().Subscribe(_ =>{
				// Close goes through ScreenManager's back handling instead of closing the screen
				// directly.
				SingletonBase<ScreenManager>.Instance.OnBackPressed();

			})
				.AddTo(gameObject);
			okButton.OnClickAsObservable().Subscribe(_ =>{
				// Set before OpenURL so that GetRegistReward knows the page was opened from here.
				TemporarilySaved.transitionBackUpPage = (int)CONSTPARAM.Backup.pageType.AppStart;
				var backupURL = string.Format(DatapoolApi.DALTALOR_BRIDGE_BACKUP_URL,PlayerPrefsData.UUID, TemporarilySaved.deviceType);
				Application.OpenURL(backupURL);

			})
				.AddTo(gameObject);
			yield break;
		}
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
		public override void onBackPressed()
		{	
			StartCoroutine(GetRegistReward ());
			base.onBackPressed();
		}
		public IEnumerator GetRegistReward(){

			// The reward is requested only when the flag is AppStart, and the flag is reset to
			// None afterwards. A second back press therefore sends no request.
			if (TemporarilySaved.transitionBackUpPage == (int)CONSTPARAM.Backup.pageType.AppStart) {
				yield return ObservableJRpc.GetRegistReward().StartAsCoroutine ();
				TemporarilySaved.transitionBackUpPage = (int)CONSTPARAM.Backup.pageType.None;
			}
		}


	}
}
