using System.Collections;
using CONSTPARAM;
using Codex.Gacha;
using UniRx;
using Unity.Linq;

namespace Codex
{
	public partial class GachaResultController
	{
		/// <summary>
		/// Opens the drawn items one after another in result order. A guardian drawn for the first
		/// time, or the guardian of a single draw (whose get area SetupCore made beforehand), then
		/// plays its get effect (GuardianNewGetController, which closes itself at its end; after a
		/// single draw it also moves on to that guardian's page) before the next item opens. When
		/// all are open, the guardian cells take taps for their details.
		/// </summary>
		private IEnumerator EffectStart(int gacha_group_id)
		{
			int count = this.getItemCells.Count;
			for (this.nowAnimationCellIndex = 0; this.nowAnimationCellIndex < count; this.nowAnimationCellIndex++)
			{
				ResultGachaItem cell = this.getItemCells[this.nowAnimationCellIndex];
				GachaExtraData data = this.resultMainArray[this.nowAnimationCellIndex];
				var opened = cell.EffectEndAsObservable();
				cell.Action(this.nowAnimationCellIndex == count - 1);
				yield return opened.StartAsCoroutine();

				if ((data.isNew || this.isSingle) && data.rewardType == ENUM_reward_type.REWARD_GUARDIAN_REAL)
				{
					yield return this.NewGuardianEffect(data, gacha_group_id);
				}
			}
			this.SetGuardianDetailButton();
		}

		private IEnumerator NewGuardianEffect(GachaExtraData data, int gacha_group_id)
		{
			GuardianNewGetController area = this.newGuardianArea;
			this.newGuardianArea = null;
			if (area == null)
			{
				area = this.newItemArea.Add(this.guardianNewGetArea, TransformCloneType.KeepOriginal).GetComponent<GuardianNewGetController>();
			}
			// Both subjects must exist before the setup, which fires them directly.
			var ended = area.EffectEndAsObservable();
			area.FlashEffectEndAsObservable();
			yield return area.SetupAsync(data, this.isSingle, gacha_group_id).StartAsCoroutine();
			yield return ended.StartAsCoroutine();
		}
	}
}
