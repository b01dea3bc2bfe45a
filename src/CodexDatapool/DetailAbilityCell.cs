/*
 * Fills one ability cell from an Ability row. A null row hides the cell, and each text or mark is
 * set only when it is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Codex;
using Codex.Operation;
using Datapool.Staticdata;

namespace CodexDatapool
{
	/// <summary>One ability of a guardian's detail: name, description and the level it is learned at.</summary>
	public class DetailAbilityCell : Object2D
	{
		[SerializeField] private Text nameText;
		[SerializeField] private Text descriptionText;
		[SerializeField] private Text learnLevelText;
		[SerializeField] private GameObject newMark;

		public void SetData(Ability ability, int learnLevel, bool isNew)
		{
			if (ability == null)
			{
				gameObject.SetActive(false);
				return;
			}
			// Japanese is chosen when the language is Japanese or name_eng is empty. That one test
			// covers the description too, so an empty name_eng shows the Japanese description even
			// if description_eng is set.
			bool jp = CodexFlags.IS_LANGUAGE_JP || string.IsNullOrEmpty(ability.name_eng);
			if (nameText != null)
			{
				nameText.text = jp ? ability.name : ability.name_eng;
			}
			if (descriptionText != null)
			{
				descriptionText.text = jp ? ability.description : ability.description_eng;
			}
			if (learnLevelText != null)
			{
				learnLevelText.text = "Lv" + learnLevel;
			}
			if (newMark != null)
			{
				newMark.SetActive(isNew);
			}
		}
	}
}
