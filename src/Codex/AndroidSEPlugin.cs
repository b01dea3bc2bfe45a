/*
 * Forwards sound-effect calls to static methods of an Android Java class through Unity's
 * AndroidJavaClass. Init must run first, because it creates the Java class handle held in the
 * shared static field. Until then, every other method does nothing, and Load returns -1. Each
 * forwarded call is logged through CodexUtil.DLog before it is made.
 */
using UnityEngine;

namespace Codex {

    public class AndroidSEPlugin : MonoBehaviour
    {
        /// <summary>
        /// Static handle shared by all callers; it stays null until Init creates it.
        /// </summary>
        static AndroidJavaClass seManager = null;

        public static void Init(int maxfiles)
        {
            if (seManager == null)
            {
                // The handle is created only once, but a later Init call still forwards its new
                // maxfiles to the Java side.
                seManager = new AndroidJavaClass("jp.co.evvelia.romeo.SEManager");
            }

            if (seManager != null)
            {
                CodexUtil.DLog("seplugin init " + maxfiles);

                seManager.CallStatic("Init", maxfiles);
            }
        }

        public static int Load(string filePath)
        {
            if (seManager != null)
            {
                CodexUtil.DLog("seplugin Load " + filePath);

                // The returned ID is what UnLoad and Play expect.
                int soundID = seManager.CallStatic<int>("Load", filePath);

                return soundID;
            }

            // -1 signals that no Java handle exists yet, so nothing was loaded.
            return -1;
        }

        public static void UnLoad(int soundID)
        {
            if (seManager != null)
            {
                CodexUtil.DLog("seplugin UnLoad " + soundID);

                seManager.CallStatic("UnLoad", soundID);
            }
        }

        public static void Play(int soundID)
        {
            if (seManager != null)
            {
                CodexUtil.DLog("seplugin Play " + soundID);

                seManager.CallStatic("Play", soundID);
            }
        }

        public static void Play(int soundID, float volume)
        {
            if (seManager != null)
            {
                CodexUtil.DLog("seplugin Play " + soundID + " volume " + volume);

                // The two-argument call reaches the Java method overload that takes a volume.
                seManager.CallStatic("Play", soundID, volume);
            }
        }

        public static void LoadAndPlay(string filePath)
        {
            if (seManager != null)
            {
                CodexUtil.DLog("seplugin LoadAndPlay " + filePath);

                seManager.CallStatic("LoadAndPlay", filePath);
            }
        }
    }
}
