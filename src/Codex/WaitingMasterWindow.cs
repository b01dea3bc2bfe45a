/*
 * A ScreenBase screen with no behaviour of its own: it requests no data, does no preparation, and
 * initialization only runs the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CharacterModel;
using UniRx;
using Unity.Linq;

namespace Codex
{
	public class WaitingMasterWindow : ScreenBase
	{
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();
		}
    	
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
	}
}
