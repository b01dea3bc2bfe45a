using System;
using UniRx;

namespace Codex
{
	public partial class GachaScreen
	{
		/// <summary>The draw animation the "GachaStart" trigger plays (the orb production).</summary>
		private const string CLIP_DRAW = "GachaStart";

		/// <summary>The animation from the result back to the gacha top.</summary>
		private const string CLIP_RESULT_TO_TOP = "Result2Top";

		/// <summary>
		/// Runs a draw after its production: when the draw animation ends the result is built and
		/// opened, its close button plays the way back to the top, and at the top the screen is
		/// opened again on the drawn tab (TemporarilySaved.selectedGachaId), so coins, tickets and
		/// the daily draw show what the draw used up.
		/// </summary>
		private void GachaStateManage()
		{
			var onEnd = AnimBase.onEndAnimation();

			onEnd.Where(clip => clip.name == CLIP_DRAW)
				.SelectMany(_ => ShowResultAsync())
				.Subscribe()
				.AddTo(gameObject);

			onEnd.Where(clip => clip.name == CLIP_RESULT_TO_TOP)
				.Subscribe(_ => BackToTop())
				.AddTo(gameObject);
		}

		private IObservable<Unit> ShowResultAsync()
		{
			GachaResult.gameObject.SetActive(true);
			return GachaResult.SetUpResult(playedGachaData)
				.SelectMany(_ => GachaResult.OpenItems())
				.SelectMany(_ => GachaResult.OnClickCloseButton().First())
				.Do(_ => AnimBase.animator.SetTrigger(CLIP_RESULT_TO_TOP));
		}

		private void BackToTop()
		{
			IsGachaTopState = true;
			HaveCoin.text = UserData.Coin().ToString();
			HaveFriendP.text = UserData.data.friend_point.ToString();
			SingletonBase<ScreenManager>.Instance.DrawChangeHeader(true);
			SingletonBase<ScreenManager>.Instance.SetNextScreenRemoveHistory(setting.ID).Subscribe().AddTo(gameObject);
		}
	}
}
