/*
 * A dialog for choosing three match conditions from the room-rule table. Rules of condition type
 * 2, 3 and 1 become buttons in the area, target and purpose containers. Clicking a button turns
 * its group's buttons off and itself on, then stores its define_id, kept as the button name, in
 * that group's slot of conditionkeys. After building, the keys passed as the screen Argument are
 * applied, and OK closes the dialog and emits the current keys.
 */
using UnityEngine;
using Unity.Linq;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.ScreenManagement;
namespace Codex
{
	public class MatchingConditionSettingDialog : ScreenBase
	{
		[SerializeField] private Image titleImage;
		[SerializeField] private GameObject conditionArea;
		[SerializeField] private GameObject conditionTarget;
		[SerializeField] private GameObject conditionPurpose;
		[SerializeField] private GameObject conditionSettingButtonRes;

		[SerializeField]
		private Button okButton;

		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private int[] conditionkeys = new int[3];

		private CompositeDisposable areaButtonDispose = new CompositeDisposable();

		private static readonly string kOffButtonImageName = "m_condition_setting_off_button";
		private static readonly string kOnButtonImageName = "m_condition_setting_on_button";

		private static readonly string kOffButtonImageName2 = "m_condition_setting_off_button2";
		private static readonly string kOnButtonImageName2 = "m_condition_setting_on_button2";

		protected override IEnumerator
		BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			yield return Observable.WhenAll
			(
				SpriteLoader.LoadSpriteSheet(
                        CONSTPARAM.Spritesheet.ENUM_ID.MATCHING, this)
			).StartAsCoroutine();
			// Groups all room rules by condition type; each loop below takes the group with its
			// key.
			var groups = DATAPOOL.ROOT.Roomrule.Values.GroupBy(r => r.room_condition_type);

			var buttonclickList = new List<IObservable<Button>>();
			foreach (var g in groups.Where(gp => gp.Key == 2))
			{
				foreach (var goal in g)
				{
					// Area buttons are limited to rules whose define_id is 1.
					if (goal.define_id != 1)
					{
						continue;
					}
					var settingButton = conditionArea.Add(conditionSettingButtonRes);

					var button = settingButton.GetComponent<Button>();
					string buttonText = goal.button_text.Replace(" \n", "\n");
					button.ChildText().text = buttonText;
					// The button name carries the define_id. The click handlers parse it back and
					// setConditionKey finds buttons by it, so names must stay numeric and unique
					// within a container.
					button.name = goal.define_id.ToString();
					buttonclickList.Add(button.onClickAsObservableSelf());
				}
			}
			// Area clicks go into areaButtonDispose rather than onto the GameObject, so
			// setConditionKey can stop them on their own.
			Observable.Merge(buttonclickList).Subscribe(button =>
			{
				foreach (var i in conditionArea.Children().OfComponent<Image>())
				{
					i.sprite = SpriteLoader.loadSprite(kOffButtonImageName);
				}
				button.image.sprite = SpriteLoader.loadSprite(kOnButtonImageName);
				conditionkeys[0] = int.Parse(button.name);
			}).AddTo(areaButtonDispose);

			buttonclickList.Clear();
			foreach (var g in groups.Where(gp => gp.Key == 3))
			{
				foreach (var goal in g)
				{
					var settingButton = conditionTarget.Add(conditionSettingButtonRes);

					var button = settingButton.GetComponent<Button>();
					string buttonText = goal.button_text.Replace(" \n", "\n");
					button.ChildText().text = buttonText;
					button.name = goal.define_id.ToString();
					buttonclickList.Add(button.onClickAsObservableSelf());
				}
			}
			Observable.Merge(buttonclickList).Subscribe(button =>
			{
				foreach (var i in conditionTarget.Children().OfComponent<Image>())
				{
					i.sprite = SpriteLoader.loadSprite(kOffButtonImageName);
				}
				button.image.sprite = SpriteLoader.loadSprite(kOnButtonImageName);
				conditionkeys[1] = int.Parse(button.name);
			}).AddTo(gameObject);

			buttonclickList.Clear();
			foreach (var g in groups.Where(gp => gp.Key == 1))
			{
				// Purpose buttons are ordered by rule ID; the other groups keep the order they
				// come in.
				var sortedGoals = g.OrderBy(r => r.ID);

				foreach (var goal in sortedGoals)
				{
					var settingButton = conditionPurpose.Add(conditionSettingButtonRes);

					var button = settingButton.GetComponent<Button>();
					string buttonText = goal.button_text.Replace(" \n", "\n");
					button.ChildText().text = buttonText;
					button.name = goal.define_id.ToString();
					buttonclickList.Add(button.onClickAsObservableSelf());
				}
			}
			Observable.Merge(buttonclickList).Subscribe(button =>
			{
				foreach (var i in conditionPurpose.Children().OfComponent<Image>())
				{
					i.sprite = SpriteLoader.loadSprite(kOffButtonImageName);
				}
				button.image.sprite = SpriteLoader.loadSprite(kOnButtonImageName);
				conditionkeys[2] = int.Parse(button.name);
			}).AddTo(gameObject);
			// Keys come from the screen Argument and are applied only after all buttons exist,
			// because setConditionKey looks buttons up by name.
			setConditionKey(Argument as int[]);
			setRecruitMode();
			closeButton
				.OnClickAsObservableOnce()
                .Subscribe(_ =>
                {
					SingletonBase<ScreenManager>.Instance.CloseDialog();

				})
				.AddTo(this);
		}

        public override IEnumerator InitialRequestData()
        {
            yield break;
		}

		public void setConditionKey(int[] keys)
		{
			if(keys.Length < 3)
            {
				CodexUtil.DLog("setConditionKeys need 3key = "+keys.toString());
			}

			// Copies the array, so later clicks write into this dialog's own copy and not the
			// caller's.
			conditionkeys = keys.ToArray();
            // Only the chosen button of each group is switched on; the others keep the sprite they
            // were built with.
            conditionArea.Child(conditionkeys[0].ToString()).GetComponent<Image>().sprite = SpriteLoader.loadSprite(kOnButtonImageName);
			conditionTarget.Child(conditionkeys[1].ToString()).GetComponent<Image>().sprite = SpriteLoader.loadSprite(kOnButtonImageName);
			conditionPurpose.Child(conditionkeys[2].ToString()).GetComponent<Image>().sprite = SpriteLoader.loadSprite(kOnButtonImageName);

			// Entries beyond the third switch the area group to the second sprite set and stop its
			// clicks, so the area choice stays fixed. For example, keys {1, a, b, c} show area 1
			// on in the alternate style.
			if (conditionkeys.Length > 3)
			{
				var buttonImages = conditionArea.Children().OfComponent<Image>();
				foreach(var im in buttonImages)
                {
					im.sprite = SpriteLoader.loadSprite(kOffButtonImageName2);
				}
				conditionArea.Child(conditionkeys[0].ToString()).GetComponent<Image>().sprite = SpriteLoader.loadSprite(kOnButtonImageName2);
				areaButtonDispose.Dispose();
			}
		}

		private void setRecruitMode(bool rec_mode = true)
		{
			if(rec_mode == true) titleImage.sprite = SpriteLoader.loadSprite("dialog_title21");
			else titleImage.sprite = SpriteLoader.loadSprite("dialog_title20");
		}

		/// <summary>
		/// Each OK click closes the dialog and emits the same conditionkeys array instance.
		/// </summary>
		public IObservable<int[]> onClickOkButtonAsObservable()
		{
			return okButton.OnClickAsObservable().Select(_ =>
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog();
				return conditionkeys;
			});
		}

        override protected void OnDestroy()
        {
            base.OnDestroy();
			// areaButtonDispose is not tied to the GameObject, so it is released here; disposing a
			// CompositeDisposable again has no further effect.
			areaButtonDispose.Dispose();
		}
	}
}
