using System.Collections;
using UniRx;
using Unity.Linq;
using UnityEngine;
using Codex.Gacha;

namespace Codex
{
	/// <summary>
	/// The evolve execution (screen 42), opened by the evolve screen with the guardian to evolve:
	/// the server evolves it (guardian/upgrade), then its new form is revealed as a single get
	/// (GuardianNewGetController, as the gacha result hosts it), which opens the evolved
	/// guardian's detail.
	/// </summary>
	public class GuardianEvolveExecutionScreen : ScreenBase
	{
		[SerializeField]
		private GameObject guardianNewGetArea;

		private GachaExtraData evolved;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var evolving = Argument as PlayerGuardianInfo;
			PlayerGuardianInfo result = null;
			yield return ObservableJRpc.GuardianUpgrade(evolving.uniqueId).StartAsCoroutine(g => result = g);
			var got = new gacha_extract_items_t { item_type = 4, item_id = result.ID, num = 1, unique_id = result.uniqueId };
			evolved = new GachaExtraData(got.item_id, got.item_type, got);
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();
			var area = gameObject.Add(guardianNewGetArea, TransformCloneType.KeepOriginal).GetComponent<GuardianNewGetController>();
			area.EffectEndAsObservable();
			area.SetupAsync(evolved, true, 0).Subscribe().AddTo(this);
		}
	}
}
