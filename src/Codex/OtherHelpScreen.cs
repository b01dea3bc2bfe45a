/*
 * Builds the help menu: one HelpCell per Helpcontents entry, given this screen along with the
 * entry's title and ID, plus a terms button and a contact button. ShowDialog pushes screen 82 and
 * passes the title and ID to the OtherHelpDetailScreen it receives.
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

	public class OtherHelpScreen : ScreenBase{
		[SerializeField]
		private Button Term;
		[SerializeField]
		private Button Contact;

		[SerializeField]
		private GameObject otherHelpCell;
		[SerializeField]
		private GameObject Container;
		[SerializeField]
		private GameObject title;



		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable){

			yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this).StartAsCoroutine();

			Helpcontents[] dataList = DATAPOOL.ROOT.Helpcontents.Values.ToArray();

			for(int i = 0; i < dataList.Length;i++){
				GameObject cell = Container.Add(otherHelpCell);
				cell.GetComponent<HelpCell>().SetCellData(gameObject.GetComponent<OtherHelpScreen>(),dataList[i].title,dataList[i].ID);
			}

			// Each click pushes screen 83; SelectMany subscribes to the push so it actually runs.
			Term.OnClickAsObservable().SelectMany( _ =>
				SingletonBase<ScreenManager>.Instance.PushScreen(83)).Subscribe().AddTo(gameObject);

			string dpNativeTagName = PlayerPrefsData.NativeTagName;
			// The contact click is wired only inside the load callback, so clicks made before the
			// dialog prefab loads do nothing; with no tag name the button is hidden instead.
			if (! String.IsNullOrEmpty(dpNativeTagName)) {
				if (ApplicationManager.IsJpApp) {
					// The JP app shows a single contact dialog with argument "0"; other apps show
					// a selection dialog.
					SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject> ("Screen/AppStart/OtherContactDialog", false, (obj) => {
						Contact.OnClickAsObservable().SelectMany(_ =>
							SingletonBase<ScreenManager>.Instance.ShowDialog(obj, 0.ToString())).Subscribe().AddTo (gameObject);
					});
				} else {
					SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject> ("Screen/AppStart/OtherContactSelectDialog", false, (obj) => {
						Contact.OnClickAsObservable().SelectMany(_ =>
							SingletonBase<ScreenManager>.Instance.ShowDialog(obj)).Subscribe().AddTo (gameObject);
					});
				}
			} else {
				Debug.LogError ("nativeTagName is empty!!");
				Contact.gameObject.SetActive(false);
			}

			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		public void ShowDialog(string title, int HelpID){
			SingletonBase<ScreenManager>.Instance.PushScreen(82).Subscribe(
				go => {
					// Relies on the pushed screen's object carrying an OtherHelpDetailScreen
					// component.
					OtherHelpDetailScreen go1 = go.GetComponent<OtherHelpDetailScreen>();
					go1.SetHelpID(title,HelpID,gameObject.GetComponent<OtherHelpScreen>());
				}).AddTo(gameObject);
		}
	}
}
