using UnityEngine;

namespace daltalor
{
public class Achievement
{

/** アチーブメントにログインする
 */
	public static void SingIn()
	{
		daltalorAchievementSignIn();
	}

/** UIを表示する
 */
	public static void Show()
	{
		daltalorAchievementShow();
	}

/** アチーブメントのデータが正常にロードされているかどうか
 */
	public static bool IsAllOK()
	{
		return daltalorAchievementIsAllOK();
	}

/** 達成状況を報告する（ゲーム毎に処理を実装）
 */
	public static bool Report(string identifier, float percent)
	{
		return daltalorAchievementReport(identifier, percent);
	}

/** 達成状況を取得する
 */
	public static float GetPercent(string identifier)
	{
		return daltalorAchievementGetPercent(identifier);
	}

/** Android JNI
 */
	static private void daltalorAchievementSignIn()
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("SingIn");
		}
#endif
	}

	static private void daltalorAchievementShow()
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("ShowAchievements");
		}
#endif
	}

	static private bool daltalorAchievementIsAllOK()
	{

		bool        b = false;
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			b = jc.CallStatic<bool>("IsOKAchievement");
		}
#endif
		return b;
	}

	static private float daltalorAchievementGetPercent(string identifier)
	{

		float value = 0.0f;
		return value;
	}

	static private void daltalorAchievementRemoveArchiveReportArray(string identifier)
	{

	}

/** iOS,Android = 達成状況を報告する
 */
	static private bool daltalorAchievementReport(string identifier, float percent)
	{
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("UnlockAchievement", new object[]{identifier});
		}
#endif

		return false;
	}
}
}
