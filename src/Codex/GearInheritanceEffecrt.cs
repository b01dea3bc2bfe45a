/*
 * Plays the animation of a material gear merging into a base gear and reports its end once,
 * through an observable. EffectStart sets both gear images and the unlock text, then enables the
 * Animator. OnEffectEnd emits one value and then completes the stream.
 */
using System;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// Gear inheritance effecrt.
	/// 各ギアの継承を行う演出オブジェクト.
	/// </summary>
	public class GearInheritanceEffecrt : Object2D
	{
		[SerializeField]
		private Animator _Animator;

		[SerializeField]
		private Image BaseGear;
		[SerializeField]
		private Image MaterialGear;
		[SerializeField]
		private Text UnlockGearText;


		private Subject<Unit> effectEnd = new Subject<Unit> ();

		public IObservable<UniRx.Unit> EffectEndAsObservable ()
		{
			return effectEnd.AsObservable ();
		}

		public void EffectStart (IReward baseItem, IReward matItem, bool isGearUnlock = false)
		{
			UnlockGearText.SetActive (isGearUnlock);
			// The base image is switched off while its sprite and material are replaced, and
			// turned back on only when both are set.
			BaseGear.enabled = false;
			BaseGear.sprite = baseItem.Sprite ();
			BaseGear.material = baseItem.Material ();
			BaseGear.enabled = true;
			MaterialGear.sprite = matItem.Sprite ();
			MaterialGear.material = matItem.Material ();
	
			_Animator.enabled = true;
		}

		public void OnEffectEnd ()
		{
			effectEnd.OnNext (Unit.Default);
			// Once the Subject has completed, later OnNext calls do nothing. A subscriber that
			// arrives after this point receives only the completion, so a coroutine waiting on it
			// still finishes.
			effectEnd.OnCompleted ();
		}
	}

}
