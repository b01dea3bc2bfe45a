using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The game's JSON-RPC client. Each call POSTs {"jsonrpc":"2.0","method","params","id"} to the
	/// app server (RequestApp) or the battle server (RequestBattle) through the engine's web request,
	/// on the engine loop, when the returned stream is subscribed (once per subscription).
	/// The reply's result members are DATAPOOL member names; they come back in a fresh DATAPOOL and
	/// the caller copies what it needs into DATAPOOL.ROOT, but an app reply's player data (userdata,
	/// the server's current one) is kept in DATAPOOL.ROOT.userdata first, as the callers that copy
	/// nothing (map/stagefinish, …) rely on. A refused call ends the stream with an
	/// exception whose Message is the reply's Result_code key, and a call that gets no usable reply
	/// ends it with rc_connection_error. When asked to, the error is first shown in the error
	/// dialog (see ObservableJsonrpcClient.Screens.cs): retry sends the call again, cancel lets the
	/// error through.
	/// </summary>
	public static partial class ObservableJsonrpcClient
	{
		public const string ConnectionError = "rc_connection_error";

		private const float TimeoutSeconds = 30f;
		private static int lastId;

		/// <summary>
		/// An app-server call. With showErrorDialog, a failure is shown in the error dialog first:
		/// retry (offered for connection errors) runs onRetry and sends the call again; cancel runs
		/// onCancel (an exception it throws replaces the error) and the stream ends with the error.
		/// </summary>
		public static IObservable<DATAPOOL> RequestApp(string method, object[] @params, Action onCancel, Action onRetry, bool showErrorDialog)
		{
			return Observable.Select(AppResult(method, @params, onCancel, onRetry, showErrorDialog), result =>
			{
				var dp = ToDatapool(result);
				if (dp.userdata != null) DATAPOOL.ROOT.userdata = dp.userdata;
				return dp;
			});
		}

		/// <summary>
		/// A battle-server call; onCancel and showErrorDialog work as in RequestApp, and retry only
		/// sends the call again.
		/// </summary>
		public static IObservable<DATAPOOL> RequestBattle(string method, object @params, Action onCancel = null, bool showErrorDialog = true)
		{
			var call = Call(DatapoolApi.GAME_SERVER_URL, method, @params);
			if (showErrorDialog)
			{
				call = WithErrorDialog(call, onCancel, null);
			}
			return Observable.Select(call, ToDatapool);
		}

		/// <summary>
		/// Tells the battle server about something that went wrong in a multiplayer battle. Nothing
		/// waits for the answer; a failure is only logged.
		/// </summary>
		public static void ReportMultiBattleEvent(string eventName, string message, Dictionary<string, object> details = null)
		{
			Debug.LogWarning("ReportMultiBattleEvent " + eventName + " " + message);
			Call(DatapoolApi.GAME_SERVER_URL, "ReportMultiBattleEvent", new object[] { eventName, message, details })
				.Subscribe(_ => { }, ex => Debug.LogWarning("ReportMultiBattleEvent " + eventName + " not sent: " + ex.Message));
		}

		/// <summary>An app-server call whose result is handed back as it came (see StaticDataLoader).</summary>
		internal static IObservable<JObject> AppResult(string method, object[] @params, Action onCancel, Action onRetry, bool showErrorDialog)
		{
			var call = Call(DatapoolApi.APP_GAME_SERVER_URL, method, @params);
			return showErrorDialog ? WithErrorDialog(call, onCancel, onRetry) : call;
		}

		private static IObservable<JObject> Call(string url, string method, object @params)
		{
			return Observable.Defer(() =>
			{
				int id = ++lastId;
				string body = JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "jsonrpc", "2.0" },
					{ "method", method },
					{ "params", @params },
					{ "id", id },
				});
				var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
				return Observable.Select(
					Observable.Catch<string, Exception>(
						Observable.Timeout(ObservableWWW.Post(url, Encoding.UTF8.GetBytes(body), headers), TimeSpan.FromSeconds(TimeoutSeconds)),
						ex =>
						{
							Debug.LogWarning("JSON-RPC " + method + " to " + url + " failed: " + ex.Message);
							return Observable.Throw<string>(new Exception(ConnectionError));
						}),
					text => Result(method, text));
			});
		}

		/// <summary>The reply's result, or the exception carrying its Result_code key.</summary>
		private static JObject Result(string method, string text)
		{
			JObject reply;
			try
			{
				reply = JObject.Parse(text);
			}
			catch (JsonException)
			{
				Debug.LogWarning("JSON-RPC " + method + ": the reply is not JSON");
				throw new Exception(ConnectionError);
			}
			var error = reply["error"] as JObject;
			if (error != null)
			{
				string key = (string)error["message"];
				Debug.LogWarning("JSON-RPC " + method + " refused: " + (string)error["code"] + " " + key);
				throw new Exception(string.IsNullOrEmpty(key) ? ConnectionError : key);
			}
			var result = reply["result"] as JObject;
			if (result == null)
			{
				Debug.LogWarning("JSON-RPC " + method + ": the reply holds no result");
				throw new Exception(ConnectionError);
			}
			return result;
		}

		private static DATAPOOL ToDatapool(JObject result)
		{
			return result.ToObject<DATAPOOL>();
		}

		/// <summary>
		/// Shows a failure in the error dialog when the screens can show one, then sends the call
		/// again (retry) or lets the error through (cancel). Without a dialog the error goes straight
		/// through.
		/// </summary>
		private static IObservable<T> WithErrorDialog<T>(IObservable<T> call, Action onCancel, Action onRetry)
		{
			return Observable.Catch<T, Exception>(call, ex =>
			{
				IObservable<bool> retried = null;
				OfferErrorDialog(ex.Message, ex.Message == ConnectionError, ref retried);
				if (retried == null)
				{
					return Observable.Throw<T>(ex);
				}
				return Observable.SelectMany(retried, retry =>
				{
					if (!retry)
					{
						if (onCancel != null)
						{
							onCancel();
						}
						return Observable.Throw<T>(ex);
					}
					if (onRetry != null)
					{
						onRetry();
					}
					return WithErrorDialog(call, onCancel, onRetry);
				});
			});
		}

		/// <summary>
		/// Shows the error dialog for a Result_code key; retried gets one value once it is closed
		/// (true for retry, only offered when canRetry). Left null when no dialog can be shown.
		/// </summary>
		static partial void OfferErrorDialog(string resultCode, bool canRetry, ref IObservable<bool> retried);
	}
}
