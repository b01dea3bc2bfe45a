using UniRx;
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

		private readonly CompositeDisposable statSubscriptions = new CompositeDisposable();

		/// <summary>isNew marks the abilities just learned; any of them shows the "new" badge.</summary>
		public void SetData(PlayerGuardianInfo data, bool[] isNew)
		{
			SetText(nameText, data.Name);
			SetText(levelText, data.Level + "/" + data.LevelCap);
			// The stats follow the guardian's values, which change with its gear.
			statSubscriptions.Clear();
			Follow(hpText, data.MaxHpRP);
			Follow(atkText, data.MaxAtkRP);
			Follow(defText, data.MaxDefRP);
			Follow(magAtkText, data.MaxMagAtkRP);
			Follow(magDefText, data.MaxMagDefRP);
			Follow(luckText, data.MaxLuckRP);
			if (newAbilityBadge != null)
			{
				newAbilityBadge.SetActive(isNew != null && System.Array.IndexOf(isNew, true) >= 0);
			}
		}

		private void Follow(Text text, IntReactiveProperty value)
		{
			if (text != null)
			{
				statSubscriptions.Add(value.SubscribeToText(text).AddTo(this));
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
