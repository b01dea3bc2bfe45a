/*
 * Drives the target marker over an enemy: a mark that spins every frame, plus two text images
 * whose sprites follow the affinity value in CurrentCompatibility. Awake finds the child images,
 * hides the object and loads one sprite set per affinity. Start then subscribes so that each
 * affinity value swaps in its set. SetTargetPos records the point that Move tweens toward, and
 * FadeIn and FadeOut tween the CanvasGroup alpha.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System.Collections.Generic;

namespace Codex
{
	[System.Serializable]
	public class SerializeAnimParam
	{
		public float time;
		/// <summary>
		/// Defaults to ease-in-quad unless the inspector sets another curve.
		/// </summary>
		public LeanTweenType easeType = LeanTweenType.easeInQuad;

	}
    public class EnemyTarget : Object2D
    {
		/// <summary>
		/// Starts at NORMAL. A UniRx ReactiveProperty pushes its current value to each new
		/// subscriber, so the NORMAL set is applied as soon as Start subscribes.
		/// </summary>
		public ReactiveProperty<int> CurrentCompatibility = new ReactiveProperty<int>(GuardianAffinityDefine.NORMAL);

		[SerializeField]
		SerializeAnimParam animParam; 

        Image HeadText;
        Image Mark;
        Image CenterText;
        
        [SerializeField]
        private float moveSpeed = 0.2f;

        protected override void Awake()
        {
            // Requires children named HeadText, Mark and CenterText, each carrying an Image.
            HeadText = this.gameObject.Child("HeadText").GetComponent<Image>();
            Mark = this.gameObject.Child("Mark").GetComponent<Image>();
            CenterText = this.gameObject.Child("CenterText").GetComponent<Image>();

			// Starts hidden; the rotation set up in Start only runs while the object is active.
			this.SetActive(false);

            // Dictionary.Add throws on a duplicate key, so the three affinity constants must be
            // distinct.
            targetSprites.Add(GuardianAffinityDefine.ADVANTAGE, new TargetSpriteSet() { 
			                mark = SpriteLoader.loadSprite("battle_target_b"),
			                headText = SpriteLoader.loadSprite("battle_target_b_moji1"),
                            centerText = SpriteLoader.loadSprite("battle_target_b_moji2"),
			});
            // The NORMAL set has only a mark; its text sprites are null and the NORMAL handler
            // disables both text images.
            targetSprites.Add(GuardianAffinityDefine.NORMAL, new TargetSpriteSet() { 
			                mark = SpriteLoader.loadSprite("battle_target"),
                            headText = null,
                            centerText = null,
			});
            targetSprites.Add(GuardianAffinityDefine.DISADVANTAGE, new TargetSpriteSet() { 
			                mark = SpriteLoader.loadSprite("battle_target_a"),
			                headText = SpriteLoader.loadSprite("battle_target_a_moji1"),
                            centerText = SpriteLoader.loadSprite("battle_target_a_moji2"),
			});
        }

        /// <summary>
        /// Destination stored by SetTargetPos and reused by every Move call.
        /// </summary>
        Vector2 toPosition;
        private Dictionary<int, TargetSpriteSet> targetSprites = new Dictionary<int, TargetSpriteSet>();
        
        protected override IEnumerator Start()
        {
            // Every frame while active, the mark rotates one degree about Z. Its speed therefore
            // depends on frame rate: 60 degrees per second at 60 fps.
            this.UpdateAsObservable()
                .Where(_ => this.gameObject.GetActive())
                .Select(_ => this.Mark.rectTransform)
                .Subscribe(rt =>
                {
                    rt.Rotate(new Vector3(0, 0, 1), 1);
                })
                .AddTo(this.gameObject);

            // There are three filtered subscriptions, one per affinity. A value outside the three
            // constants matches none of them and leaves the current sprites in place.
            this.CurrentCompatibility.Where(value => value == GuardianAffinityDefine.NORMAL)
                .Subscribe(value =>
                {
					var spriteSet = targetSprites[value];
					this.Mark.sprite = spriteSet.mark;
					this.HeadText.sprite = spriteSet.headText;
					this.CenterText.sprite = spriteSet.centerText;
                    this.HeadText.enabled = false;
                    this.CenterText.enabled = false;
                })
                .AddTo(this.gameObject);
            
			this.CurrentCompatibility.Where(value => value == GuardianAffinityDefine.DISADVANTAGE)
                .Subscribe(value =>
                {
					var spriteSet = targetSprites[value];
					this.Mark.sprite = spriteSet.mark;
					this.HeadText.sprite = spriteSet.headText;
					this.CenterText.sprite = spriteSet.centerText;
					this.HeadText.enabled = true;
					this.CenterText.enabled = true;
                })
                .AddTo(this.gameObject);
            
            this.CurrentCompatibility.Where(value => value == GuardianAffinityDefine.ADVANTAGE)
                .Subscribe(value =>
                {
					var spriteSet = targetSprites[value];
					this.Mark.sprite = spriteSet.mark;
					this.HeadText.sprite = spriteSet.headText;
					this.CenterText.sprite = spriteSet.centerText;
					this.HeadText.enabled = true;
					this.CenterText.enabled = true;

                })
                .AddTo(this.gameObject);
            
            yield return null;
        }

        /// <summary>
        /// Tweens from fromPos to the last point given to SetTargetPos over moveSpeed seconds.
        /// SetTargetPos has already placed the rect there, so setFrom first snaps it back to
        /// fromPos.
        /// </summary>
        public void Move(Vector2 fromPos)
        {
			//座標移動
            LeanTween.move(rect, toPosition, moveSpeed).setFrom(fromPos).setEase(LeanTweenType.easeInQuad);
        }
        
        public void SetTargetPos(Vector2 pos)
        {
            // Places the rect at once and stores the same point as the Move destination.
            this.rect.anchoredPosition = pos;
            this.toPosition = pos;
        }
        
        public void FadeOut()
        {
            // Needs a CanvasGroup on this object. Alpha goes from 1 to 0 over 0.1 s, and the
            // object stays active afterwards.
            var CanvasGroup = this.GetComponent<CanvasGroup>();
            var tween = LeanTween.value(this.gameObject, 1, 0, 0.1f).setEase(LeanTweenType.easeInQuad);
            tween.setOnUpdate(value =>
            {
                CanvasGroup.alpha = value;
            });
        }
        
        public void FadeIn()
        {
            // The same 0.1 s tween in reverse, from alpha 0 to 1.
            var CanvasGroup = this.GetComponent<CanvasGroup>();
            var tween = LeanTween.value(this.gameObject, 0, 1, 0.1f).setEase(LeanTweenType.easeInQuad);
            tween.setOnUpdate(value =>
            {
                CanvasGroup.alpha = value;
            });
        }
        
        /// <summary>
        /// Sprites for one affinity: the mark, the head text and the centre text.
        /// </summary>
        private class TargetSpriteSet
        {
            public Sprite mark;
            public Sprite headText;
            public Sprite centerText;
        }
    }
}
