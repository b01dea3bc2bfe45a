using UnityEngine;

namespace Codex
{
    /// <summary>
    /// Put on a battle effect that lives outside the battle screen (e.g. an omen on the shared UI
    /// canvas): the object is removed as soon as the battle screen is gone or hidden.
    /// </summary>
    public class DestroyComponent : MonoBehaviour
    {
        private Battle2DController battleScreen;

        void Start()
        {
            battleScreen = FindObjectOfType<Battle2DController>();
        }

        void Update()
        {
            if (battleScreen == null || !battleScreen.isActiveAndEnabled)
                Destroy(gameObject);
        }
    }
}
