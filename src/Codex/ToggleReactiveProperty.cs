/*
 * A serializable reactive property that holds a UI Toggle reference and can start empty or with an
 * initial Toggle.
 */
using System;
using UniRx;
using UnityEngine.UI;

namespace Codex
{
    [Serializable]
    public class ToggleReactiveProperty : ReactiveProperty<Toggle>
    {
        public ToggleReactiveProperty()
        {
        }

        public ToggleReactiveProperty(Toggle initialValue)
            : base(initialValue)
        {
        }
    }
}
