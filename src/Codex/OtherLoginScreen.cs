/*
 * Offers a button for each kind of login bonus the server reports and, on click, plays that bonus
 * over the screen. BeforeInitializeScreen loads the LoginBonus prefab, then requests login check
 * data. Each entry's bonus_id is looked up in Loginbonus_group, and its type shows and wires the
 * daily (1), comeback (2) or cumulative (3) button. A click hides the top object behind the mask
 * and runs ViewLoginBonus, which waits until the bonus object is gone before showing the top
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Common.UI;
using Datapool;
using Datapool.Staticdata;
using CodexUI;
using Unity.Linq;
using UniRx;
namespace Codex
{

	public class OtherLoginScreen : ScreenBase{
		[SerializeField]
		private 	GameObject loginTopObject;
		[SerializeField]
		private 	GameObject loginmask;
		[SerializeField]
		private 	Button	dailyButton;
		[SerializeField]
		private 	Button cumulativeButton;
		[SerializeField]
		private 	Button comebackButton;

		private GameObject loginprefab;
		private loginbonus_get_t[] loginbonusparam;
		private GameObject temp;
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable){
			
			yield return AssetLoader.fromAB<GameObject> ("Screen/Home/LoginBonus.prefab").Do(go => {
				loginprefab = go;
			}).StartAsCoroutine();


			// Not waited on: the coroutine ends right after subscribing, and the buttons appear
			// when the response arrives.
			yield return ObservableJRpc.GetLoginCheckData().SelectMany(loginbonus => {
				loginbonusparam = loginbonus;
				for (int i = 0; loginbonusparam != null && i < loginbonusparam.Length; i++) {


					// Copied into a per-iteration local so each click handler keeps its own entry.
					loginbonus_get_t bonusparam = loginbonusparam [i];
					int days = loginbonusparam[i].days;
					Loginbonus_group daity= DatapoolFinderEx.findById<Loginbonus_group, int>(DATAPOOL.ROOT.Loginbonus_group,loginbonusparam[i].bonus_id);
					// Entries with no matching group are skipped and show no button.
					if (daity == null) continue;
					int type = daity.type;
					string tabID = daity.catalog_tab;
					int loop = daity.is_loop;
					switch(type){
					case 1:
						dailyButton.gameObject.SetActive (true);
						dailyButton.OnClickAsObservable ().Subscribe (_ => {
							ShowOther (false);
							ViewLoginBonus (bonusparam).ToObservable ().Do (__ => {
							}).StartAsCoroutine ();
						}).AddTo (gameObject);
						break;
					case 2:
						comebackButton.gameObject.SetActive (true);
						comebackButton.OnClickAsObservable ().Subscribe (_ => {
							ShowOther (false);
							ViewLoginBonus (bonusparam).ToObservable ().Do (__ => {
							}).StartAsCoroutine ();
						}).AddTo (gameObject);
						break;
					case 3:
						cumulativeButton.gameObject.SetActive (true);
						cumulativeButton.OnClickAsObservable ().Subscribe (_ => {
							ShowOther (false);
							ViewLoginBonus (bonusparam).ToObservable ().Do (__ => {
							}).StartAsCoroutine ();
						}).AddTo (gameObject);
						break;
					default:
						break;
					}
				}
				if (loginbonusparam == null) {
					return Observable.Return((loginbonusparam != null) ? true : false);
				} else {
					return Observable.Return((loginbonusparam.Length > 0) ? true : false);
				}
			}).Subscribe ().AddTo (gameObject);
			yield break;
		}

		private IEnumerator ViewLoginBonus(loginbonus_get_t bonusparam){
			temp = SingletonBase<ScreenManager>.Instance.gameObject.Add(loginprefab);
			temp.GetComponent<LoginManager> ().Initialize (bonusparam);
			yield return null;
			// A destroyed Unity object compares equal to null, so this loop ends once the bonus
			// object is destroyed, for example by OnBackKeyPressed.
			while (temp != null) {
				yield return null;
			}
			ShowOther (true);
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		public void ShowOther(bool show){
			loginmask.SetActive (!show);
			loginTopObject.SetActive (show);
			SingletonBase<ScreenManager>.Instance.SetVisibleBackButton(show);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			loginprefab = null;


			// Clears the shared login bonus data when the screen is destroyed.
			DATAPOOL.ROOT.loginbonus_get = null;

			if (temp != null) {
				Destroy (temp);
				temp = null;
			}
		}
		public override void onBackPressed ()
		{
			base.onBackPressed ();

		}
		public override void OnBackKeyPressed ()
		{
			base.OnBackKeyPressed ();
			// With a bonus view open, the back key only closes it, which lets ViewLoginBonus
			// restore the top; otherwise it navigates back.
			if (temp != null) {
				Destroy (temp);
				temp = null;
			} else {
				SingletonBase<ScreenManager>.Instance.OnBackPressed ();
			}
		}
	}
}
