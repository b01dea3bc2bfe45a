using System.Collections;
using UniRx;
using Unity.Linq;
using UnityEngine;
using Codex.Gacha;

namespace Codex
{
	/// <summary>
	/// A new guardian revealed full-screen as a single get (GuardianNewGetController, as the gacha
	/// result hosts it), which then opens the guardian's detail: screen 42, opened by the evolve
	/// screen with the guardian to evolve (the server evolves it first, guardian/upgrade), and
	/// screen 107, opened after a materialization with the guardian it made.
	/// </summary>
	public class GuardianNewGetScreen : ScreenBase
	{
		/// <summary>The evolve screen's execution (GuardianEvolScreen opens it).</summary>
		private const int EvolveScreenKey = 42;

		[SerializeField]
		private GameObject guardianNewGetArea;

		private GachaExtraData evolved;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var result = Argument as PlayerGuardianInfo;
			if (setting.screen_key == EvolveScreenKey)
			{
				yield return ObservableJRpc.GuardianUpgrade(result.uniqueId).StartAsCoroutine(g => result = g);
			}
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
