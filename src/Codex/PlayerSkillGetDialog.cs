/*
 * A confirmation dialog for learning one skill step, opened with a `PlayerSkillStep` as its
 * argument. It fills its detail text with that step's point cost, name and detail.
 * `SkillGetCheckDialog` emits a single true for OK or false for cancel and closes the dialog.
 * During the tutorial the OK button is masked and the tutorial advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using UnityEngine.UI;
using CONSTPARAM;

namespace Codex
{
	public class PlayerSkillGetDialog : ScreenBase
	{
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Text detailText;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// The argument is the `PlayerSkillStep` that `PlayerSkillStepView` passes to
			// `ShowDialog`.
			var skillStep = Argument as PlayerSkillStep;

			// 能力詳細文言を上書き
			detailText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PLAYER_SKILL_B_02, skillStep.Point(), skillStep.Name(), skillStep.DetailText());

			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
		}

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear ();
			TutorialStep ();
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public IObservable<bool> SkillGetCheckDialog()
		{
			// Whichever button is clicked first decides the result. `FirstOrDefault` completes
			// after that one value, and `Do` closes the dialog before subscribers see it.
			return Observable.Merge (
									cancelButton.OnClickAsObservable().Select(_ => false),
									okButton.OnClickAsObservable().Select(_ => true)
								).FirstOrDefault()
			.Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false));
			
		}
		
		// チュートリアルの仮処理
		public void TutorialStep ()
		{
			// Only during the tutorial: the OK button is highlighted and the next tutorial step is
			// shown.
			if (SingletonBase<TutorialController>.Instance.isTutorial ()) {
				SingletonBase<TutorialController>.Instance.SetMaskSelf (okButton.transform);
				SingletonBase<TutorialController>.Instance.NextShow (false);
			}
		}
	}
}
