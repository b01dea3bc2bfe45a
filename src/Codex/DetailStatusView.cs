using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>The status page of a guardian's detail: level and the six stats.</summary>
	public class DetailStatusView : Object2D
	{
		[SerializeField] private Text nameText;
		[SerializeField] private Text levelText;
		[SerializeField] private Text hpText;
		[SerializeField] private Text atkText;
		[SerializeField] private Text defText;
		[SerializeField] private Text magAtkText;
		[SerializeField] private Text magDefText;
		[SerializeField] private Text luckText;
		[SerializeField] private GameObject newAbilityBadge;

		/// <summary>isNew marks the abilities just learned; any of them shows the "new" badge.</summary>
		public void SetData(PlayerGuardianInfo data, bool[] isNew)
		{
			SetText(nameText, data.Name);
			SetText(levelText, data.Level + "/" + data.LevelCap);
			SetText(hpText, data.MaxHp.ToString());
			SetText(atkText, data.MaxAtk.ToString());
			SetText(defText, data.MaxDef.ToString());
			SetText(magAtkText, data.MaxMagAtk.ToString());
			SetText(magDefText, data.MaxMagdef.ToString());
			SetText(luckText, data.MaxLuck.ToString());
			if (newAbilityBadge != null)
			{
				newAbilityBadge.SetActive(isNew != null && System.Array.IndexOf(isNew, true) >= 0);
			}
		}

		private static void SetText(Text text, string value)
		{
			if (text != null)
			{
				text.text = value ?? string.Empty;
			}
		}
	}
}
