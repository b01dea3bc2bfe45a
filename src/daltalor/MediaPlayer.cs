using UnityEngine;

namespace daltalor
{
public class MediaPlayer
{

	static public void Play(string filename)
	{
		daltalorMediaPlay(filename);
	}

	static public bool IsPlaying()
	{
		return daltalorIsMediaPlaying();
	}

	static public void Stop()
	{
		daltalorMediaStop();
	}

	/** Android JNI
	 * 
	 */
	 static private void daltalorMediaPlay(string filename)
	 {
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("MediaPlay", filename);
		}
#endif
	 }

	 static private bool daltalorIsMediaPlaying()
	 {
		bool            b = false;
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			b = jc.CallStatic<bool>("IsMediaPlay");
		}
#endif
		return b;
	 }

	 static private void daltalorMediaStop()
	 {
#if !UNITY_EDITOR && UNITY_ANDROID
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			jc.CallStatic("MediaStop");
		}
#endif
	 }
}

}
