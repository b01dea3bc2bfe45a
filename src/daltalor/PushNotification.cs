using System;
using UnityEngine;


namespace daltalor
{
public class PushNotification
{
	/**
	 * プッシュを有効・無効にする
	 *
	 * @param[in] enable 有効にする場合： true　無効にする場合：false 
	 *
	 * @return	none
	 */
	static public void SetEnable(bool enable)
	{
		daltalorEnablePushNotification(enable);
	}

	/**
	 * プッシュトークンを取得する
	 *
	 * @return	プッシュトークン
	 */
	static public string GetPushToken()
	{
		return daltalorGetDeviceToken();
	}

	/**
	 * プッシュトーク・キャッシュをクリアする
	 *
	 * @return	none
	 */
	static public void CacheClear()
	{
		daltalorRegistrationIdCashClear();
	}

	/**
	 * ローカル通知をセットする
	 *
	 * @param[in] message 通知に表示される内容
	 * @param[in] unixtime 通知を表示するタイミング
	 * @param[in] key DLCなどを使用するときに  整理番号  で通知を個別に切れるように
	 *
	 * @return	none
	 */
	static public void LocalNotificationSend(string message, Int64 unixtime, int key)
	{
		daltalorLocalNotificationSend(message, unixtime, key);
	}

	/**
	 * ローカル BigPictureStyle通知をセットする
	 *
	 * @param[in] message 通知に表示される内容
	 * @param[in] unixtime 通知を表示するタイミング
	 * @param[in] key 整理番号で通知を個別に切れる
	 * @param[in] big_picture_filename 拡大画面用の画像ファイル名
	 *
	 * @return	none
	 */
	static public void LocalNotificationSend(string message, Int64 unixtime, int key, string big_picture_filename)
	{
		daltalorLocalNotificationSend(message, unixtime, key, big_picture_filename);
	}

	/**
	 * ローカル通知をキーを指定してCancelする
	 *
	 * @param[in] key 整理番号
	 *
	 * @return	none
	 */
	static public void LocalNotificationClear(int key)
	{
		daltalorLocalNotificationClear(key);
	}

	/**
	 * ローカル通知をすべてCancelする
	 *
	 * @return	none
	 */
	static public void LocalNotificationClearAll()
	{
		daltalorLocalNotificationClearAll();
	}


	/**
	 * プッシュを有効・無効にする
	 * 
	 */
	static private void daltalorEnablePushNotification(bool enable)
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("daltalorEnablePushNotification", enable);
		}
#endif
	}

	/**
	 * プッシュトークンを取得する
	 * 
	 */
	static private string daltalorGetDeviceToken()
	{
		string        val = null;

#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			val = jc.CallStatic<string>("daltalorGetDeviceToken");
		}
#endif
		return val;
	}

	/**
	 * プッシュトーク・キャッシュをクリアする
	 * 
	 */
	static private void daltalorRegistrationIdCashClear()
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("daltalorRegistrationIdCashClear");
		}
#endif
	}

	/**
	 * ローカル通知をセットする
	 * 
	 */
	static private void daltalorLocalNotificationSend(string message, Int64 unixtime, int key)
	{
		if(key == 0)
			Debug.LogWarning("Warning:daltalorLocalNotificationSend");

#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("daltalorLocalNotificationSend", message, unixtime, key);
		}
#endif
	}

	/**
	 * ローカル BigPictureStyle通知をセットする
	 * 
	 */
	static private void daltalorLocalNotificationSend(string message, Int64 unixtime, int key, string big_picture_style)
	{
		if(key == 0)
			Debug.LogWarning("Warning:daltalorLocalNotificationSend");
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("daltalorLocalNotificationSend", message, unixtime, key, big_picture_style);
		}
#endif
	}

	/**
	 * ローカル通知をキーを指定してCancelする
	 * 
	 */
	static private void daltalorLocalNotificationClear(int key)
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("daltalorLocalNotificationClear", key);
		}
#endif
	}

	/**
	 * ローカル通知をすべてCancelする
	 * 
	 */
	static private void daltalorLocalNotificationClearAll()
	{

	}
}

}
