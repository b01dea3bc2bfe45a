/*
 * Skill effect object that relays a skill-change callback to whoever set it, and removes its own
 * GameObject once its animation signals an end.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System.Linq;
using Codex.UniRxExtension;

namespace Codex {
	public class PlayerSkillEffect : Object2D {
		[SerializeField]
		UnityAnimationBase anim;
		public System.Action onChangeSkillEffectAction;
		// Use this for initialization
		protected override IEnumerator Start () {
			yield break;
		}
		
		public void OnChangeSkillEffect () {
			if (onChangeSkillEffectAction != null) {
				onChangeSkillEffectAction ();
			}
		}
		/// <summary>
		/// Nothing happens until subscribed; the first end event, or completion without one,
		/// destroys the GameObject and ends the stream.
		/// </summary>
		public IObservable<Unit> AnimationEndAsObservable () {
			return anim
			.onEndAnimation()
			.AsUnitObservable()
			.FirstOrDefault()
			.Do(_ => {
				gameObject.Destroy();
			});
		}
	}
}
