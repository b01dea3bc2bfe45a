/*
 * Base for guardian screens. Both initialization hooks end at once and both setters do nothing, so
 * subclasses override only the ones they need.
 */
using System.Collections;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{

    public abstract class GuardianCommonScreen : ScreenBase
	{
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable){
			yield break;
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public virtual void setGuardianInfo( PlayerGuardianInfo info) {
		}

		public virtual void setGuardianCellData(GuardianListCommon cellData) {
		}
	}
}
