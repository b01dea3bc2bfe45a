/*
 * Dialog that offers to continue a lost battle for 100 coins. Before it opens, it fills in the
 * coins held and the coins needed, and disables OK when the player has too few. OK closes the
 * dialog and sends a continue; No or the back button stops all BGM and sends game over.
 * AisingAction takes the OK path only when the coin check passes.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex {
	public class ContinueWindowController : ScreenBase {

		[SerializeField] private Button OkButton;
		[SerializeField] private Button NoButton;
		[SerializeField] private Text HaveNum;
		[SerializeField] private Text ConsumeNum;
		[SerializeField] private Text HaveSufix;
		[SerializeField] private Text ConsumeSufix;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable) {
			// The cost of 100 is also written out in AisingAction, so the two must change
			// together.
			var consumptionCoinNum = 100;
			var haveCoint = UserData.Coin();
			HaveNum.text = UserData.Coin().ToString();
			ConsumeNum.text = consumptionCoinNum.ToString();

			// Outside the JP app the suffix labels are cleared and only the numbers are shown.
			if (!ApplicationManager.IsJpApp) {
				HaveSufix.text = ConsumeSufix.text = string.Empty;
			}

			// Holding exactly 100 coins still leaves OK enabled.
			if (consumptionCoinNum > haveCoint) {
				OkButton.interactable = false;
			}

			yield break;
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}

		public override void AisingAction() {
			if (100 <= UserData.Coin()) {
				ScreenManager.Instance.CloseDialog(false);
				BattlePlayer.Instance.SendContinue();
			}
			else {
				CodexUtil.ELog(string.Format("Aising continue Coinres"));
			}
			base.AisingAction();
		}

		protected override void InitializeScreen() {
			base.InitializeScreen();
			// Each button reacts to one click only, and the subscription ends when this component
			// is destroyed.
			OkButton.OnClickAsObservableOnce().Subscribe(_ => {
				ScreenManager.Instance.CloseDialog(false);
				BattlePlayer.Instance.SendContinue();
			}).AddTo(this);
			NoButton.OnClickAsObservableOnce().Subscribe(_ => {
				StartCoroutine(BGMPlayer.Instance.StopAll());
				BattlePlayer.Instance.SendGameOver();
			}).AddTo(this);
		}

		public override void onBackPressed() {
			base.onBackPressed();
			StartCoroutine(BGMPlayer.Instance.StopAll());
			BattlePlayer.Instance.SendGameOver();
		}
	}
}
