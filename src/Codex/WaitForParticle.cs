using System.Collections;
using UnityEngine;

namespace Codex
{
    /// <summary>Lets a caller wait until the particles of the object it is added to have all died out.</summary>
    public class WaitForParticle : MonoBehaviour
    {
        /// <summary>A coroutine that ends on the first frame no particle system under this object is alive.</summary>
        public Coroutine Invoke()
        {
            return StartCoroutine(WaitParticles());
        }

        IEnumerator WaitParticles()
        {
            var systems = GetComponentsInChildren<ParticleSystem>();
            while (true)
            {
                bool alive = false;
                foreach (var system in systems)
                    if (system != null && system.IsAlive(true))
                        alive = true;
                if (!alive)
                    yield break;
                yield return null;
            }
        }
    }
}
