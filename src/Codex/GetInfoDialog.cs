/*
 * Dialog that shows a player guardian orb's thumbnail and name and closes through ScreenManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{
    public class GetInfoDialog : ScreenBase
    {
        [SerializeField]
        private Button CloseButton;
        
        [SerializeField]
        private Image Thumbnail;

        [SerializeField]
        private Text Name;

        [SerializeField]
        private Image Banner;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // The close subscription is made before initialization and is disposed with this
            // gameObject; no initial data is requested.
            CloseButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(gameObject);
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public void setPlayerGuardianInfo(Playerguardian_orb orb){
            // The sprite is loaded from the orb's thumbnail path at call time; Banner is not set
            // here.
            Thumbnail.sprite = SpriteLoader.loadSprite(orb.thumbnail());
            Name.text = orb.name; 
        }
    }
}
