/*
 * Fills one ability row of the detail list from an Ability record: icon, name and description
 * always, then one styling branch. Passive wins over special, and any other ability shows its MP
 * cost as pips.
 */
using UnityEngine;
using Datapool;
using Datapool.Staticdata;

using UnityEngine.UI;

namespace Codex
{
	public class AbilityDetailController : Object2D
	{
		[SerializeField]
		private Image Icon;

		[SerializeField]
		private GameObject MpLayer;

		[SerializeField]
		private Text AbiName;

		[SerializeField]
		private Text FlavorText;

		public void Create(Ability abi)
		{
			Icon.sprite = abi.ActionSprite();
			AbiName.text = abi.name;
			FlavorText.text = abi.description;
			// Passive rows get the dialog_skill2 background, a translucent green name outline and
			// the ability's buff icon drawn over Icon. Special rows get dialog_skill1 and a red
			// outline.
			if ((abi.is_passive == 1))
			{
				image.sprite = SpriteLoader.loadSprite("dialog_skill2");
				AbiName.GetComponent<Outline>().effectColor = new Color32(0, 255, 126, 80);
				CodexUtil.CreateBuffIcon(Icon, abi.buff_icon);
			}
			else if ((abi.is_special == 1))
			{
				image.sprite = SpriteLoader.loadSprite("dialog_skill1");
				AbiName.GetComponent<Outline>().effectColor = new Color32(255, 0, 0, 80);
			}
			else
			{
				CreateMpLayer(abi.consume_mp);
			}
		}
		/// <summary>
		/// Adds one pip image under MpLayer per point of cost, so a cost of 3 gives three pips and
		/// zero or less gives none. Passing false keeps each pip's local transform rather than its
		/// world position.
		/// </summary>
		void CreateMpLayer(int num)
		{
			for (int i = 0; i < num; i++)
			{
				var MP = new GameObject();
				MP.AddComponent<Image>().sprite = SpriteLoader.loadSprite("battle_mp0");
				MP.transform.SetParent(MpLayer.transform, false);
			}
		}
	}
}
