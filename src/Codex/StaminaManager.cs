/*
 * Mirrors the user's AP from DATAPOOL into two reactive properties for UI binding. It polls once
 * immediately and then every second, skips any tick while userdata is null, and the timer is
 * disposed together with this GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class StaminaManager : SingletonBase<StaminaManager>
    {
        private int currentStamina;
        private int maxStamina;
        public IntReactiveProperty CurrentStamina = new IntReactiveProperty(0);
        public IntReactiveProperty MaxStamina = new IntReactiveProperty(0);

        void Start()
        {
            Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    if (DATAPOOL.ROOT.userdata != null)
                    {
                        CurrentStamina.Value = DATAPOOL.ROOT.userdata.ap.current;
                        MaxStamina.Value = DATAPOOL.ROOT.userdata.ap.maximum;
                    }

                }).AddTo(this.gameObject);

        }
    }
}
