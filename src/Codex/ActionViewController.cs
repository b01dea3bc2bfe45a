using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// The banner that names the ability being used (or the enemy turning angry). The prefab
    /// holds a frame for each side and one for awakened abilities; the setters pick the frame.
    /// </summary>
    public class ActionViewController : MonoBehaviour
    {
        [SerializeField]
        private Text body;

        [SerializeField]
        private GameObject playerFrame;

        [SerializeField]
        private GameObject enemyFrame;

        [SerializeField]
        private GameObject awakenFrame;

        private bool isPlayer;
        private bool isAwakenAbility;

        /// <summary>True for a party member's action, false for an enemy's.</summary>
        public bool IsPlayer
        {
            get { return isPlayer; }
            set
            {
                isPlayer = value;
                ShowFrames();
            }
        }

        /// <summary>True when the ability is an awakened one (it gets its own frame).</summary>
        public bool IsAwakenAbility
        {
            get { return isAwakenAbility; }
            set
            {
                isAwakenAbility = value;
                ShowFrames();
            }
        }

        public string bodyText
        {
            get { return body != null ? body.text : string.Empty; }
            set { if (body != null) body.text = value; }
        }

        void ShowFrames()
        {
            if (playerFrame != null) playerFrame.SetActive(isPlayer && !isAwakenAbility);
            if (awakenFrame != null) awakenFrame.SetActive(isPlayer && isAwakenAbility);
            if (enemyFrame != null) enemyFrame.SetActive(!isPlayer);
        }
    }
}
