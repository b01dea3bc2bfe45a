/*
 * Shows one fixed phrase as a button label and turns each click of the attached Button into an
 * emission of the phrase data most recently given to SetButton.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Datapool.Staticdata;



namespace Codex {
	/// <summary>
	/// マッチング　チャットボタン
	/// </summary>
	public class MatchingChatButton : Object2D {

		[SerializeField]
		Text chatText;

		[SerializeField]
		private Rpcmessage rpcmessage;

		public void SetButton (Rpcmessage sdata) {
			rpcmessage = sdata;
			chatText.text = rpcmessage.message;
		}

		public IObservable<Rpcmessage> OnClickAsObservable () {
			return gameObject.GetComponent<Button>().OnClickAsObservable ()
									.Select (_ => rpcmessage);
		}
	}
}
