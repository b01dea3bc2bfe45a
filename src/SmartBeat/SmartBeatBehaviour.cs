using UnityEngine;

namespace SmartBeat {
	/// <summary>
	/// Smart beat behaviour.
	/// SmartBeat連携のライブラリを呼び出し、
	/// ライブラリのサーバーにデータを送信します。
	///
	/// このスクリプトで行う処理は以下
	/// ・起動時、アプリのIDをサーバーに送信（SmartBeat.init）
	/// ・SmartBeatにuserIdを紐づけるために使われるの userIdをセットする（SmartBeat.setUserId）
	/// ・ポーズの開始終了をサーバーに通知するためのメソッドを呼び出す（OnApplicationPause）
	/// </summary>
	public class SmartBeatBehaviour : MonoBehaviour
	{
		// SmartBeat連携に使用するアプリIDを入れる
		// this APP ID is key to connect to the SmartBeat server.
		const string APP_KEY = "00000000-0000-0000-0000-000000000000";

		// ===========================================================
		// private methods
		// ===========================================================
		void Awake()
		{
			// The enabled flag comes from player prefs. The settings in init() are applied after
			// init and run whether or not reporting is enabled.
			SmartBeat.init(APP_KEY, enabled());
			init();
		}

		/**
		 * Smartbeatの初期化
		 */
		void init()
		{
			// ユーザーIDをセットする
			string userId = Codex.PlayerPrefsData.SmartBeatUserID;
			SmartBeat.setUserId(userId);

			//スクリーンショットを送らない
			SmartBeat.disableScreenshot();

			//デバッグログを出す
			SmartBeat.enableLog();

			SmartBeat.enableDebugLog("LogTag");
			SmartBeat.enableLogRedirect("Unity");
		}

		/**
		 * Smartbeatの起動設定を決定
		 */
		bool enabled()
		{
			// The prefs value always replaces this default.
			bool ret = true;
			ret = Codex.PlayerPrefsData.UseSmartBeat;		// ゲームの設定から取得
			return ret;
		}

		/// <summary>
		/// Raises the application pause event.
		/// ポーズのタイミングで呼び出される
		/// </summary>
		/// <param name="pauseStatus">If set to <c>true</c> pause.</param>
		void OnApplicationPause(bool pauseStatus)
		{
			// Unity passes true when the app goes to the background and false when it returns.
			SmartBeat.onPause(pauseStatus);
		}
	}

}
