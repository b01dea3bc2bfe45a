/*
 * Empty handlers named after guardian event callbacks, so calls to them on this object do nothing.
 */
using UnityEngine;

public class DummyGuardianController : MonoBehaviour
{
    public void OnHit()
    {
    }

    public void OnEffect(int invokeNum)
    {
    }

    public void OnCamera()
    {
    }

    public void OnBgColor()
    {
    }

    public void OnFollow(int followFrame)
    {
    }

    public void OnFollowEnd(int followEndFrame)
    {
    }

    public void OnStopBossChange()
    {
    }

    public void OnZoomBoss()
    {
    }
}
