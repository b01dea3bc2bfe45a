using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>
	/// The last step before a single-play stage: shows the chosen helper and starts the stage with
	/// it (map/stagestart), then opens the battle screen (10) for a "single" room.
	/// </summary>
	public class SinglePlayDeckSelectScreen : ScreenBase
	{
		[SerializeField]
		private Button startButton;
		[SerializeField]
		private Text helperNameText;

		private PlayerGuardianInfo helperGuardian;
		private helper_list_t helperUser;

		public void SetHelper (PlayerGuardianInfo guardianInfo, IGuardian_t gd, helper_list_t user)
		{
			helperGuardian = guardianInfo;
			helperUser = user;
			helperNameText.text = user.name;
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
			startButton.OnClickAsObservable ().First ()
				.SelectMany (_ => ObservableJRpc.StageStart (DATAPOOL.ROOT.stageId, helperUser.uid))
				.SelectMany (_ => {
					PhotonManager.offlineMode ();
					PhotonManager.Instance.SetPlayerProperty ();
					DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_Single;
					var initData = new GameInitializeData {
						roomId = "single",
						stageId = DATAPOOL.ROOT.stageId,
						setting = DATAPOOL.ROOT.matchSetting,
					};
					return ScreenManager.Instance.SetNextScreen (10, initData);
				})
				.Subscribe ()
				.AddTo (this);
		}
	}
}
