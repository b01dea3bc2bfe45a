/*
 * An auto-battle toggle button whose state lives in AutoRP, is saved to
 * PlayerPrefsData.AutoSetting, and is shown with an on or off sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Codex{
    public class AutoButtonController : Object2D
    {
        [SerializeField]
        Button autoButton = default(Button);

        [SerializeField]
        string ON_SPRITE_NAME = "auto_button_on";

        [SerializeField]
        string OFF_SPRITE_NAME = "auto_button_off";

        [SerializeField]
        bool auto;

        ReactiveProperty<bool> autoRP;

        public ReactiveProperty<bool> AutoRP
        {
            get {
                // Created lazily on first access, so other components can subscribe whether or not
                // Start has run. A click within 0.5 s of the last accepted one is ignored, and
                // each accepted click flips the auto field and emits the new value.
                if ( autoRP == null )
                {
                    autoRP = new ReactiveProperty<bool>(
                        autoButton
                        .OnClickAsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(0.5D))
                        .Select( _ => auto = !auto));
                }

                return autoRP;
            }
        }

        protected override IEnumerator Start()
        {
           AutoRP
                .Subscribe(flag =>
                { 
                    if (SingletonBase<AisingTestController>.Instance.IsBattleAising)
                    {
                        // Forces the field, the saved setting and the sprite to on, but
                        // AutoRP.Value and its other subscribers still see the unforced flag.
                        flag = true;
                    }

                    auto = flag;
                    PlayerPrefsData.AutoSetting = flag;
                    autoButton.image.sprite = SpriteLoader.loadSprite(!flag? OFF_SPRITE_NAME : ON_SPRITE_NAME );
                })
                .AddTo(this);

           // Restores the saved state after subscribing, so the handler above applies it.
           AutoRP.Value = PlayerPrefsData.AutoSetting;

            yield break;
        }
    }
}
