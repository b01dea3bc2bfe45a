/*
 * Plays a sound effect whenever the attached Toggle changes state. Start first loads the SE
 * through the local file and plugin path and gives up silently if loading fails. It then watches
 * isOn every frame, skips the initial value, and calls SePlayer.Play on each change.
 */
using System;
using System.Collections;
using Codex;

using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>
    /// When the Manager Is Initializing just sending some se to DemandLoad
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleSePlayer : MonoBehaviour
    {
        public int se_id = 227;

        IEnumerator Start()
        {
            Exception except = null;
            yield return SePlayer.Instance.LoadAsync(se_id, false).StartAsCoroutine((Exception ex) => except = ex);

            if (except != null)
            {
                yield break;
            }

            gameObject.GetComponent<Toggle>()
                .ObserveEveryValueChanged(x => x.isOn)
                .Skip(1)
                .Subscribe(_ => SePlayer.Instance.Play(se_id))
                .AddTo(gameObject);
        }
    }
}
