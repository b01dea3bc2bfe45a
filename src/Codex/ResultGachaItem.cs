/*
 * Plays the reveal animation for one gacha result with LeanTween. A white flash grows from the
 * item box, the box scales and then collapses, and the dropped item pops in with a burst flash and
 * two rotating lights. Callers get a completion signal from EffectEndAsObservable, which should be
 * requested before Action so the subject exists when it fires. When that signal fires depends on
 * isLast. Skip cancels every tween, jumps to the final state and fires the signal at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UniRx;

namespace Codex
{
	public class ResultGachaItem : Object2D 
	{
		bool isSkip;

		/// <summary>
		/// Created lazily by EffectEndAsObservable. Every firing path checks it for null, so if no
		/// stream was requested the animation runs without signalling.
		/// </summary>
		Subject<Unit> effectEnd;

		[SerializeField]
		RectTransform _itemBox;
		[SerializeField]
		RectTransform _dropItem;
		[SerializeField]
		RectTransform _White;
		[SerializeField]
		RectTransform _White2;
		[SerializeField]
		RectTransform _White3;
		[SerializeField]
		RectTransform _Light;
		[SerializeField]
		RectTransform _Light2;

		[Tooltip("卵のスケールアニメーション用")]
		[SerializeField]
		GachaResultTweenParameter boxParam;
		[Tooltip("獲得したアイテムのポップアップアニメーション用")]
		[SerializeField]
		GachaResultTweenParameter itemPram;
		[SerializeField]
		float dropItemAnimDelay;

		[SerializeField]
		float whiteAlphaParam1;
		[SerializeField]
		GachaResultTweenParameter whiteScaleParam1;

		[SerializeField]
		float whiteAlphaParam2;
		[SerializeField]
		GachaResultTweenParameter whiteScaleParam2;

		[SerializeField]
		float whiteAlphaParam3;

		[Tooltip("ライトエフェクトの回転アニメーション用")]
		[SerializeField]
		GachaResultTweenParameter lightRotateParam;
		[Tooltip("ライトエフェクトのスケールアニメーション用")]
		[SerializeField]
		GachaResultTweenParameter lightScaleParam;
		[Tooltip("ライトエフェクトのスケールアニメーション用2")]
		[SerializeField]
		GachaResultTweenParameter lightScaleParam2;
		[Tooltip("ライトエフェクトの回転アニメーション用(逆回転)")]
		[SerializeField]
		GachaResultTweenParameter lightRotateParam2;

		/// <summary>
		/// Once Skip has run, this returns a stream that completes at once without a value.
		/// </summary>
		public IObservable<Unit> EffectEndAsObservable()
		{
			if (isSkip)
				return Observable.Empty<Unit>();

			return effectEnd = effectEnd ?? new Subject<Unit>();
		}

		public void Action(bool isLast)
		{
			// If the box is already hidden, as after Skip, the end signal fires right away.
			if (!_itemBox.gameObject.activeSelf && effectEnd != null)
			{
				effectEnd.OnNext(Unit.Default);
				effectEnd.OnCompleted();
			}
			CodexUtil.SetScale(_White, new Vector3(0.78f, 0.78f, 1f));
			// The white flash fades in over whiteAlphaParam1 seconds while scaling over
			// boxParam.time. When the scaling finishes, the flash hides and hands over to _White2,
			// which starts at 0.4 scale and fades up to half alpha.
			LeanTween.value(_White.gameObject, (color) =>
			{
				_White.gameObject.GetComponent<Image>().color = color;
			}, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), whiteAlphaParam1);
			LeanTween.scale(_White, whiteScaleParam1.toVector, boxParam.time).setEase(whiteScaleParam1.easeType).setOnComplete(() =>
			{
				_White.gameObject.GetComponent<Image>().enabled = false;

				_White2.gameObject.SetActive(true);
				CodexUtil.SetScale(_White, whiteScaleParam1.toVector);
				CodexUtil.SetScale(_White2, new Vector3(0.4f, 0.4f, 1f));
				LeanTween.value(_White2.gameObject, (color) =>
				{
					_White2.gameObject.GetComponent<Image>().color = color;
				}, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0.5f), whiteAlphaParam2);
				LeanTween.scale(_White2, whiteScaleParam2.toVector, whiteScaleParam2.time).setEase(whiteScaleParam2.easeType).setOnComplete(() =>
				{
					_White2.gameObject.GetComponent<Image>().enabled = false;
				});
			});
			// When the box finishes scaling it is shrunk to zero. For any item but the last, the
			// end signal fires here, before the item pops in.
			LeanTween.scale(_itemBox, boxParam.toVector, boxParam.time).setEase(boxParam.easeType).setOnComplete((_) =>
			{
				uGUIExtensions.SetScale(_itemBox, Vector2.zero);
				if (effectEnd != null && !isLast)
				{
					effectEnd.OnNext(Unit.Default);
					effectEnd.OnCompleted();
				}
				CodexUtil.SetScale(_dropItem, new Vector3(0f, 0f, 1f));
				_dropItem.gameObject.SetActive(true);

				_White3.gameObject.SetActive(true);
				CodexUtil.SetScale(_White3, new Vector3(0.2f, 0.2f, 1f));
				// The burst flash fades out over five times itemPram.time after a 0.05s delay,
				// while it grows and then settles to scale 1 over four times itemPram.time. With a
				// time of 0.2 that is a 1s fade and a 0.8s settle.
				LeanTween.value(_White3.gameObject, (color) =>
				{
					_White3.gameObject.GetComponent<Image>().color = color;
				}, new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), itemPram.time * 5f).setDelay(0.05f).setEase(LeanTweenType.easeOutCubic);
				LeanTween.scale(_White3, itemPram.toVector, itemPram.time).setEase(itemPram.easeType).setOnComplete(() =>
				{
					LeanTween.scale(_White3, new Vector3(1f, 1f, 1f), itemPram.time * 4).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
					{
						_White3.gameObject.GetComponent<Image>().enabled = false;
					});
				});
				// The item starts at zero scale and pops after dropItemAnimDelay. For the last
				// item, the end signal waits until this pop reaches itemPram.toVector; the item
				// then settles to scale 1.
				LeanTween.delayedCall(dropItemAnimDelay, () =>
				{
					LeanTween.scale(_dropItem, itemPram.toVector, itemPram.time).setEase(itemPram.easeType).setOnComplete(() =>
					{
						if (effectEnd != null)
						{
							if (isLast)
							{
								effectEnd.OnNext(Unit.Default);
								effectEnd.OnCompleted();
							}
						}
						LeanTween.scale(_dropItem, new Vector3(1f, 1f, 1f), itemPram.time * 4).setEase(LeanTweenType.easeOutQuad);
					});
				});

				// Both lights start at 0.15 scale, rotate and grow, then fade alpha to zero and
				// disable their images: over 0.6s for _Light and 0.5s for _Light2.
				CodexUtil.SetScale(_Light, new Vector3(0.15f, 0.15f, 1f));
				_Light.GetComponent<Image>().enabled = true;
				LeanTween.rotateZ(_Light.gameObject, lightRotateParam.toRotate, lightRotateParam.time).setEase(lightRotateParam.easeType);
				LeanTween.scale(_Light, lightScaleParam.toVector, lightScaleParam.time).setEase(lightScaleParam.easeType).setOnComplete(() =>
				{
					LeanTween.value(_Light.gameObject, (color) =>
					{
						_Light.gameObject.GetComponent<Image>().color = color;
					}, _Light.gameObject.GetComponent<Image>().color, new Color(1f, 1f, 1f, 0f), 0.6f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
					{
						_Light.GetComponent<Image>().enabled = false;
					});
				});

				CodexUtil.SetScale(_Light2, new Vector3(0.15f, 0.15f, 1f));
				_Light2.GetComponent<Image>().enabled = true;
				LeanTween.rotateZ(_Light2.gameObject, lightRotateParam2.toRotate, lightRotateParam2.time).setEase(lightRotateParam.easeType);
				LeanTween.scale(_Light2, lightScaleParam2.toVector, lightScaleParam.time).setEase(lightScaleParam.easeType).setOnComplete(() =>
				{
					LeanTween.value(_Light2.gameObject, (color) =>
					{
						_Light2.gameObject.GetComponent<Image>().color = color;
					}, _Light2.gameObject.GetComponent<Image>().color, new Color(1f, 1f, 1f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
					{
						_Light2.GetComponent<Image>().enabled = false;
					});
				});
			});
		}

		/// <summary>
		/// Leaves every effect object hidden and the item shown at scale 1. Setting isSkip makes
		/// later EffectEndAsObservable calls return the empty stream.
		/// </summary>
		public void Skip()
		{
			LeanTween.cancel(_White.gameObject);
			LeanTween.cancel(_White2.gameObject);
			LeanTween.cancel(_White3.gameObject);
			LeanTween.cancel(_itemBox.gameObject);
			LeanTween.cancel(_Light.gameObject);
			LeanTween.cancel(_Light2.gameObject);
			LeanTween.cancel(_dropItem.gameObject);
			_White.gameObject.SetActive(false);
			_White2.gameObject.SetActive(false);
			_White3.gameObject.SetActive(false);
			_itemBox.gameObject.SetActive(false);
			_Light.gameObject.SetActive(false);
			_Light2.gameObject.SetActive(false);
			CodexUtil.SetScale(_dropItem, Vector3.one);
			_dropItem.gameObject.SetActive(true);
			if (effectEnd != null)
			{
				effectEnd.OnNext(Unit.Default);
				effectEnd.OnCompleted();
			}
			isSkip = true;
		}
	}
}
