using System;
using UniRx;
using UnityEngine;

namespace Codex
{
	/// <summary>The parts of the client that reach the game's screens and saved data.</summary>
	public static partial class ObservableJsonrpcClient
	{
		private const string ErrorDialogPrefab = "Screen/Common/ConnectionErrorDialog";

		/// <summary>Gives up the stage being played; the saved resume data is cleared on success.</summary>
		public static IObservable<Unit> StageRetire(int stageId, string roomId)
		{
			return ObservableJRpc.StageRetire(stageId, roomId);
		}

		static partial void OfferErrorDialog(string resultCode, bool canRetry, ref IObservable<bool> retried)
		{
			var screens = SingletonBase<ScreenManager>.Instance;
			if (screens == null)
			{
				return;
			}
			bool retry = false;
			Action onRetry = null;
			if (canRetry)
			{
				onRetry = () => retry = true;
			}
			screens.HideConnecting();
			retried = Observable.Select(
				Observable.SelectMany(
					screens.ShowDialog(Resources.Load<GameObject>(ErrorDialogPrefab), new ConnectionErrorDialogParams(resultCode)),
					dialog => dialog.GetComponent<ConnectionErrorDialog>().SetDialogObservable(null, onRetry)),
				_ => retry);
		}
	}
}
