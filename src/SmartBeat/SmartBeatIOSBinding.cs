using UnityEngine;
using System.Runtime.InteropServices;

namespace SmartBeat {
	/// <summary>
	/// SmartBeat IOSバインドクラス
	/// </summary>
	public class SmartBeatIOSBinding {

#if UNITY_IPHONE && !UNITY_EDITOR
	#region SmartBeat処理
	/// <summary>
	/// SmartBeat初期化
	/// </summary>
	/// <param name="appId">SmartBeat アプリID</param>
	/// <param name="yn">計測入/切</param>
    [DllImport ("__Internal")]
    private static extern void iOSInitializeSmartBeat(string appId, bool yn);

	/// <summary>
	/// SmartBeat計測を開始、停止する処理
	/// </summary>
	/// <param name="isPause">true: 停止、false: 開始</param>
    [DllImport ("__Internal")]
    private static extern void iOSonPause(bool isPause);

	/// <summary>
	/// SmartBeat ユーザーを識別するためのユーザーIDを送る
	/// </summary>
	/// <param name="userId">SmartBeat ユーザーID</param>
    [DllImport ("__Internal")]
    private static extern void iOSSetUserId(string userId);

	/// <summary>
	/// SmartBeat デバッグログを有効にするかどうか
	/// </summary>
	/// <param name="yn">出力する:true, 出力しない:false</param>
    [DllImport ("__Internal")]
    private static extern void iOSSetHttpLog(bool yn);

	/// <summary>
	/// SmartBeat ログ出力設定
	/// </summary>
	/// <param name="log">出力する:true, 出力しない:false</param>
    [DllImport ("__Internal")]
    private static extern void iOSSetLog(bool log);

	/// <summary>
	/// SmartBeat スクリーンショット送信の可否を決定。
	/// </summary>
	/// <param name="yn">送信しない:true, 送信する:false</param>
	[DllImport ("__Internal")]
	private static extern void iOSDisableScreenshot(bool yn);

	/// <summary>
	/// SmartBeat D2Cページでログを出力するかどうか。
	/// </summary>
	/// <param name="yn">出力する:true, 出力しない:false</param>
	[DllImport ("__Internal")]
	private static extern void iOSEnableClientLog(bool yn);

	/// <summary>
	/// SmartBeatのロガータグの出力可否を決定。
	/// </summary>
	/// <param name="logTag">ログタグ</param>
	[DllImport ("__Internal")]
	private static extern void iOSEnableDebugLog(string logTag);

	/// <summary>
	/// SmartBeat ログのリダイレクトを有効にする。
	/// </summary>
	/// <param name="logTag">ログタグ</param>
	[DllImport ("__Internal")]
	private static extern void iOSEnableLogRedirect(string logTag);
	
	#endregion
	
	#region 公開処理

	public static void initialize(string appKey, bool yn) {
		iOSInitializeSmartBeat(appKey, yn);
	}

	public static void onPause(bool yn) {
		iOSonPause(yn);
	}

	public static void setUserId(string userId) {
		iOSSetUserId(userId);
	}

	public static void enableHttpLog() {
		iOSSetHttpLog(true);
	}

	public static void enableLog() {
		iOSSetLog(true);
	}

	public static void disableScreenshot(bool disable) {
		iOSDisableScreenshot(disable);
	}

	public static void enableClientLog() {
		iOSEnableClientLog(true);
	}

	public static void enableDebugLog(string logTag) {
		iOSEnableDebugLog(logTag);
	}

	public static void enableLogRedirect(string logTag) {
		iOSEnableLogRedirect(logTag);
	}
	#endregion
#endif
	}

}
