using System.Collections.Generic;
using UnityEngine;

namespace Codex
{
    [System.Serializable]
    public class CameraMoveEvent
    {
        public bool moving = false;
        /// <summary>
        /// Starts as an empty dictionary rather than null, so entries can be added straight away;
        /// each int key maps to one centre and HP-gauge position pair.
        /// </summary>
        public Dictionary<int, ScreenPosSet> screenPos = new Dictionary<int, ScreenPosSet>();
    }

    [System.Serializable]
    public class ScreenPosSet
    {
        public Vector2 center;
        public Vector2 hpGauge;
    }

    [System.Serializable]
    public class DisConnectInfo
    {
        public PlayerGuardian_Net[] after;
        public int currentIndex;
    }

    [System.Serializable]
    public class ButtonEventCallback
    {
        public int index;
        public int abilityId;
        public bool force;

        public override string ToString()
        {
            // The text shows only index and abilityId; force is left out.
            return string.Format("[ButtonEventCallback: index={0}, abilityId={1}]", index, abilityId);
        }
    }

}
