/*
 * Drives a remaining-turn banner: it exposes the completion signal of the TurnViewAnimation
 * required on the same object, and writes a localized remaining-turn text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CharacterModel;
using UniRx;
using SOLLEVEL;
using Codex;
using jalraren.battle.v20150427;
using Datapool.Local;
using Datapool.Cache;
using Datapool.Staticdata;

namespace Codex
{
	[RequireComponent(typeof(TurnViewAnimation))]
	public class OtherTurnViewController : MonoBehaviour
	{
		[SerializeField] Text RestTurnText;

		public IObservable<Unit> AnimtionObservable ()
		{
			var turnAnimation = GetComponent<TurnViewAnimation> ();
			return turnAnimation.TurnAnimAsObservable ();
		}

		public void SetRemainTurnNum (int remainturn)
		{
			// Counts 1 to 3 pick their matching text ids; any other count, such as 0 or 5, keeps
			// the _01 text but still passes its own number, e.g. "5".
			var textId = CONSTPARAM.Screen_text.ENUM_ID.BATTLE_MULTI_A_01;
			if (remainturn == 1) {
				textId = CONSTPARAM.Screen_text.ENUM_ID.BATTLE_MULTI_A_01;
			} else if (remainturn == 2) {
				textId = CONSTPARAM.Screen_text.ENUM_ID.BATTLE_MULTI_A_02;
			} else if (remainturn == 3) {
				textId = CONSTPARAM.Screen_text.ENUM_ID.BATTLE_MULTI_A_03;
			}

			RestTurnText.text = TextLocalize.CreateText (textId, remainturn.ToString ());
		}
	}
}
