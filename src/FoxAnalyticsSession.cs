/*
 * Sends a session start when the object wakes and each time the app resumes from pause.
 */
using UnityEngine;

public class FoxAnalyticsSession : MonoBehaviour
{
    void Awake()
    {
        FoxPlugin.sendStartSession();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            FoxPlugin.sendStartSession();
        }
    }
}
