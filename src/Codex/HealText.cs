/*
 * Floating heal number. Heal writes "+value" and, for a critical heal, adds a badge image. Start
 * waits 0.5 s, then over one second lifts the object 100 units and fades its text before
 * destroying it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using Unity.Linq;

namespace Codex
{
    public class HealText : Object2D
    {
        
        [SerializeField]
        private TextMeshProUGUI healText;
        
        [SerializeField]
        private GameObject textLayer;
        
        [SerializeField]
        private GameObject stateTextRes;

        protected override IEnumerator Start()
        {

            // The fade drives the TextMeshProUGUI on this GameObject itself, so one must be
            // present.
            var _text = this.GetComponent<TextMeshProUGUI>();

            LeanTween.moveLocalY(gameObject, transform.localPosition.y + 100, 1).setDelay(0.5f);

            LeanTween.value(this.gameObject, 1, 0, 1).setDelay(0.5f)
                .setEase(LeanTweenType.easeInBack)
                .setOnUpdate((float value) => {
                    _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, value);
                })
                .setOnComplete(_ => {
                    this.gameObject.Destroy();
                });

            yield break;

        }
            
        public void Heal(int value, bool critical)
        {
            this.healText.text = "+" + value;

            if (critical) 
            {
                // A critical heal clones the state text prefab into textLayer and sizes the image
                // to its sprite.
                Image image = this.textLayer.Add(this.stateTextRes, TransformCloneType.KeepOriginal).GetComponent<Image>();
                image.sprite = SpriteLoader.loadSprite("battle_damage_moji5");
				image.SetNativeSize();
				
            }
        }
        
    }
}
