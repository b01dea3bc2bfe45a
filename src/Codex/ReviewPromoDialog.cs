/*
 * Promo dialog whose image is loaded from IMG/ReviewPromo/ plus the string screen argument.
 * OnClickButtonsAsObservable merges the two buttons into one bool stream: true for review, false
 * for close. It takes the first tap, closes the dialog with false, and passes the bool on.
 * OnDestroy drops the sprite and image references.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

using Datapool.Staticdata;

namespace Codex
{
    public class ReviewPromoDialog : ScreenBase
    {
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button reviewButton;

        [SerializeField]
        private Image mainImage;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
        	var imageName = this.Argument as string;
            // If the load yields null, the image is left as set in the scene; it is enabled only
            // when a sprite arrives.
            yield return AssetLoader.loadSprite ("IMG/ReviewPromo/" + imageName).StartAsCoroutine(
            	(sprite)=>{
					if( sprite != null ){
						mainImage.sprite = sprite = sprite;
						mainImage.enabled = true;
					}
            	}
            );
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
        }

        public IObservable<bool> OnClickButtonsAsObservable()
        {
            return Observable.Merge (
				reviewButton.OnClickAsObservable().Select(_ => true),
				closeButton.OnClickAsObservable().Select(_ => false)
				)
            .FirstOrDefault()
            .SelectMany(b => {
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				return Observable.Return(b);
            }
            );
        }

        void OnDestroy() {

			mainImage.sprite = null;
			mainImage = null;
        }
    }
}
