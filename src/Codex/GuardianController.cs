/*
 * Drives a battle guardian's model. It records its collider bounds, plays motions looked up by
 * action id through a shared action-to-motion table, and tracks whether the guardian is alive,
 * dying or dead. PlayMotion queues an end callback and polls the animator every frame. When the
 * motion ends, DoOnAnimationEnd flushes the registered animation-event actions and runs every
 * queued callback. Animation events such as OnHit, OnEffect and OnFollow invoke the registered
 * action fields and lists, most of which are one-shot. Freezing drives the animator speed to zero
 * and back to the speed captured in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Datapool;

using UniRx;
namespace Codex
{
	public class GuardianController : MonoBehaviour
	{
		/// <summary>
		/// HPがゼロの場合は死亡or消滅
		/// HPが0より大きく最大HPの30%よりも小さい場合は瀕死
		/// HPが最大HPの30%を超えていれば生存
		/// </summary>
		public static readonly float GuardianDyingHpPer = 0.30f;

		public int index { get; set; }

		private Animator animator;
		private Vector3 myInitialBoundsSize = Vector3.zero;

		public Vector3 MyInitialBoundsSize {
			get {
				// Stays zero when Awake found no collider; the getter logs that case but still
				// returns the zero vector.
				if (myInitialBoundsSize.magnitude <= 0)
				{
					CodexUtil.WLog("BoundsSizeZero");
				}
				return myInitialBoundsSize;
			}
		}

		public System.Action OnCameraAction{get;set;}
		public System.Action<int> OnFollowAction { get; set; }
		public System.Action<int> OnFollowEndAction { get; set; }
		public System.Action OnStopBossChangeAction{ get; set; }
		public System.Action OnZoomBossAction{ get; set;}

		public int GuardianId;
		/// <summary>
		/// Shared by all instances, keyed by action id as a string, and holding the motion name for
		/// each id.
		/// </summary>
		private static Dictionary<string, string> s_motionDic;

		public List<System.Action> OnHitActionList = new List<System.Action>();
		public List<System.Action<int>> OnEffectActionList = new List<Action<int>>();

		/// <summary>
		/// Keyed and valued by each clip name's text after its last underscore, filled in Awake.
		/// </summary>
		private Hashtable animationClipNameDir = new Hashtable();

		public int VoiceId;

		/// <summary>
		/// Short-name hash of the clip started by PlayMotion; zero while no motion is tracked.
		/// </summary>
		private int currentAnimationClipHash;
		/// <summary>
		/// Becomes Playing only once the animator reports the tracked clip, so the end check
		/// ignores the frames before the state switch.
		/// </summary>
		private MotionState motionState;
		private GuardianDeadOrAliveState deadOrAliveState = GuardianDeadOrAliveState.Alive;

		public GuardianDeadOrAliveState DeadOrAliveState
		{
			get { return deadOrAliveState; }
		}

		/// <summary>
		/// Holds the end callbacks, null ones included, from every PlayMotion call until the
		/// tracked motion ends.
		/// </summary>
		private Queue _onAnimationEnd = new Queue();
		private CompositeDisposable animationEndCheckDisposable;

		private bool freezeEnable = false;
		public bool FreezeEnable{ get { return freezeEnable; } }


		/// <summary>
		/// Captured in Awake and restored when a freeze is lifted; it stays 0 when there is no
		/// Animator.
		/// </summary>
		private float defaultAnimatorSpeed;

		/// <summary>
		/// Bounds and the shared motion table are set up at the start of Awake.
		/// </summary>
		public GuardianController()
		{
			// -1 marks an index that has not been assigned yet.
			index = -1;
		}

		void Awake()
		{
			// Bounds are read first; the motion table is built only by the first guardian to wake,
			// so the static data must already be loaded.
			SetMyBounds();
			SetMotionDictionary();
			this.animator = this.gameObject.GetComponent<Animator>();

			if (animator != null && animator.runtimeAnimatorController != null)
			{
				// AlwaysAnimate keeps normalizedTime advancing while the model is off screen, so
				// the end check can still finish.
				animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				if (animator.applyRootMotion == false)
				{
					CodexUtil.WLog("ApplyRootMotionを有効化" + gameObject.name);
					animator.applyRootMotion = true;
				}
				
				foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
				{
					// For a clip named g01_attack, the last underscore is at index 3 and the key
					// becomes attack; a name with no underscore is kept whole.
					int lastUnderbarIndex = clip.name.LastIndexOf("_", StringComparison.Ordinal);
					string animationClipName = clip.name;
					if (lastUnderbarIndex != -1)
					{
						animationClipName = animationClipName.Remove(0, lastUnderbarIndex + 1);
					}
					// Clips sharing the same suffix map to a single entry.
					animationClipNameDir[animationClipName] = animationClipName;
				}
			}
			if (animator != null)
			{
				defaultAnimatorSpeed = animator.speed;
			}
		}

		public static GuardianDeadOrAliveState GetGuardianDeadOrAliveState(int hp, int maxHp)
		{
			// With maxHp 100, hp 29 gives 0.29 and Dying, hp 30 gives exactly 0.30 and Alive, and
			// hp 0 or below is Dead; hp above 0 with maxHp 0 divides to infinity and counts as
			// Alive.
			if (hp > 0)
			{
				float hpPer = (float)hp / maxHp;
				return hpPer >= GuardianDyingHpPer ? GuardianDeadOrAliveState.Alive : GuardianDeadOrAliveState.Dying;
			}
			return GuardianDeadOrAliveState.Dead;
		}

		/// <summary>
		/// 処理未実行のアクションを削除
		/// 処理未実行の場合があるので、削除前に操作や遷移が出来るか確認すべし。
		/// </summary>
		public void ClearRegisterdAction()
		{
			// The camera and stop-boss actions are dropped without running, while pending effect
			// and hit actions below still run once before removal.
			OnStopBossChangeAction = OnCameraAction = null;
			
			while (OnEffectActionList.Count > 0)
			{
				CodexUtil.WLog("NotAppliedOnEffectAction");
				Action<int> action = OnEffectActionList[0];
				// Leftover effect actions are invoked with invokeNum 0.
				action(0);
				OnEffectActionList.RemoveAt(0);
			}

			while(OnHitActionList.Count > 0)
			{
				CodexUtil.WLog("NotAppliedOnHitAction");
				Action action = OnHitActionList[0];
				action();
				OnHitActionList.RemoveAt(0);
			}

			// Follow actions that never fired are dropped without running.
			if (OnFollowAction != null)
			{
				CodexUtil.WLog("NotAppliedOnFollowAction");
				OnFollowAction = null;
			}

			if (OnFollowEndAction != null)
			{
				CodexUtil.WLog("NotAppliedOnFollowEnd");
				OnFollowEndAction = null;
			}
		}

		private static void SetMotionDictionary()
		{
			// Built once per process; later calls, including the one from GetMotionName, reuse it.
			if (s_motionDic == null){
				s_motionDic = new Dictionary<string, string>();
				foreach(var key in DATAPOOL.ROOT.GuardianAction.Keys)
				{
					s_motionDic[key] = DATAPOOL.ROOT.GuardianAction[key].motion_name;
				}
			}
		}

		/// <summary>
		/// クリック判定のBoundsの値を取得
		/// </summary>
		private void SetMyBounds()
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
			{
				// Collider bounds are world-space, so this is the size at Awake including the
				// object's scale.
				myInitialBoundsSize = new Vector3(c.bounds.size.x, c.bounds.size.y, c.bounds.size.z);
			}
			else
			{
				CodexUtil.WLog("ColliderNotFound");
			}
		}

		void Update()
		{
		}

		private void DoOnAnimationEnd()
		{
			// Pending registered actions are flushed and tracking is reset before the end
			// callbacks run.
			ClearRegisterdAction();
			currentAnimationClipHash = 0;
			motionState = MotionState.None;

			// Runs every queued callback, including those from earlier PlayMotion calls whose
			// motion was replaced, and skips null entries.
			while(_onAnimationEnd.Count > 0)
			{
				System.Action action = _onAnimationEnd.Dequeue() as System.Action;
				if (action != null)
				{
					action();
				}
			}

			// Stops the per-frame polling or the zero-delay timer that belongs to the finished
			// motion.
			if (animationEndCheckDisposable != null)
			{
	            animationEndCheckDisposable.Dispose();
	            animationEndCheckDisposable = null;
			}
		}

		public void OnHit()
		{
			// Runs every registered hit action in order, then empties the list, so each fires at
			// most once.
			for (int i=0; i < OnHitActionList.Count; i++)
			{
				OnHitActionList[i]();
			}
			OnHitActionList.Clear();
		}

		public void OnEffect(int invokeNum)
		{
			// Each effect event uses up only the oldest effect action, so the next event reaches
			// the next one.
			if (OnEffectActionList.Count > 0)
			{
				var action = OnEffectActionList[0];
				action(invokeNum);
				OnEffectActionList.Remove(action);
			}
		}

		public void OnCamera()
		{
			if (OnCameraAction != null)
			{
				OnCameraAction();
			}
		}

		public float[] GetBgColorTransitionTimings(int actionId)
		{
			// Collects, in the clip's event order, the times in seconds of its OnBgColor events;
			// the result is empty when no clip matches.
			AnimationClip clip = GetAnimationClip(actionId);
			List<float> times = new List<float>();
			if (clip != null)
			{
				foreach(var ae in clip.events)
				{
					if (ae.functionName.Equals("OnBgColor")){
						times.Add(ae.time);
					}
				}
			}
			return times.ToArray();
		}

		/// <summary>
		/// Receiver for the clip's OnBgColor animation events; it does nothing itself.
		/// </summary>
		public void OnBgColor()
		{
		}

		public void OnFollow(int followFrame)
		{
			// One-shot: the action is cleared after its first call.
			if (OnFollowAction != null)
			{
				OnFollowAction(followFrame);
				OnFollowAction = null;
			}
		}

		public void OnFollowEnd(int followEndFrame)
		{
			if (OnFollowEndAction != null)
			{
				OnFollowEndAction(followEndFrame);
				OnFollowEndAction = null;
			}
		}

		public void OnStopBossChange()
		{
			if (OnStopBossChangeAction != null)
			{
				OnStopBossChangeAction();
				OnStopBossChangeAction = null;
			}
		}

		public void OnZoomBoss()
		{
			if (OnZoomBossAction != null)
			{
				OnZoomBossAction();
				OnZoomBossAction = null;
			}
		}

		public VoicePlayer.VoiceType GetAbilityUseVoiceType(Datapool.Staticdata.Ability ability)
		{
			// A null ability yields Attack_A. A special ability takes precedence over the
			// basic-attack check, and ability types 1 to 3 map to Buff.
			VoicePlayer.VoiceType type = VoicePlayer.VoiceType.Attack_A;
			if (ability != null)
			{
				if (1 == ability.is_special)
				{
					return VoicePlayer.VoiceType.SpecialAttack;
				}
				
				if (IsBasicAttack(ability))
				{
					return VoicePlayer.VoiceType.NormalAttack;
				}

				switch (ability.type)
				{
				case 1:
				case 2:
				case 3:
					type = VoicePlayer.VoiceType.Buff;
					break;

				default:
					// The integer overload excludes the upper bound, so random is 0, 1 or 2, one
					// per attack voice.
					int random = UnityEngine.Random.Range(0, 3);
					if (random == 0)	//A
					{
						type = VoicePlayer.VoiceType.Attack_A;
					}
					else if (random == 1)	//B
					{
						type = VoicePlayer.VoiceType.Attack_B;
					}
					else	//C
					{
						type = VoicePlayer.VoiceType.Attack_C;	
					}
					break;
				}
			}
				
			return type;
		}

		private bool IsBasicAttack(Datapool.Staticdata.Ability ability)
		{
			// A basic attack is its own series head, has an id below 10000, and has zero proc,
			// type and magic.
			return ability.ID == ability.series && ability.ID < 10000 &&
				ability.proc == 0 && ability.type == 0 && ability.magic == 0; 
		}

		public string GetMotionName(int actionId)
		{
			if (s_motionDic == null)
			{
				SetMotionDictionary();
			}

			// An action id missing from the table yields an empty string.
			if (s_motionDic.ContainsKey(actionId.ToString())) {
				return s_motionDic[actionId.ToString()];
			}
			return string.Empty;
		}

		public AnimationClip GetAnimationClip(int actionId)
	    {
			AnimationClip ret = null;
			// Matches clips by substring and keeps the first match; further matches are only
			// logged. The animator and its controller must be present.
			foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
			{
				if (clip.name.Contains(GetMotionName(actionId)))
					{
						if (ret == null) {
							ret = clip;
						}
						else {
							string motionName = GetMotionName(actionId);
							Debug.LogError("文字列一致するモーションが２つ以上存在 " + motionName + " guardianId:" + GuardianId);
						}
					}
				}
			return ret;
		}

		/// <summary>
		/// Plays the motion of the action id from its start. onAnimationEnd runs (after the pending
		/// hit and effect actions are flushed) once the motion has played to its end, or on the next
		/// tick when the guardian has no clip for the action.
		/// </summary>
		public void PlayMotion(int actionId, System.Action onAnimationEnd = null)
		{
			// The callback is queued before the previous tracking is disposed, so callbacks of an
			// interrupted motion stay queued and run when this one ends.
			_onAnimationEnd.Enqueue(onAnimationEnd);
			if (animationEndCheckDisposable != null)
			{
				animationEndCheckDisposable.Dispose();
			}
			animationEndCheckDisposable = new CompositeDisposable();

			AnimationClip clip = (animator != null && animator.runtimeAnimatorController != null) ? GetAnimationClip(actionId) : null;
			if (clip == null)
			{
				CodexUtil.WLog("MotionNotFound actionId:" + actionId + " guardianId:" + GuardianId);
				// The end is signalled through a zero-delay timer rather than directly, so
				// onAnimationEnd never runs inside the PlayMotion call.
				Observable.Timer(TimeSpan.Zero).Subscribe(OnAnimationEndTimer).AddTo(animationEndCheckDisposable);
				return;
			}

			// Reset so the end check waits until the animator has actually entered this clip.
			motionState = MotionState.None;
			currentAnimationClipHash = Animator.StringToHash(clip.name);
			// Starting at normalized time 0 on layer 0 restarts the clip even if it is already
			// playing.
			animator.Play(clip.name, 0, 0f);
			// Polls the animator each frame until DoOnAnimationEnd disposes this subscription.
			Observable.EveryUpdate().AsUnitObservable().Subscribe(CheckAnimationEnd).AddTo(animationEndCheckDisposable);
		}

		public void SetShadowOff()
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				r.receiveShadows = false;
			}
		}

		public virtual void SetVisibility(bool isVisible)
		{
			// Only renderers on active objects are returned by default, so inactive children keep
			// their enabled state.
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				r.enabled = isVisible;
			}
		}

		/// <summary>
		/// モーションの再生スピードを設定
		/// </summary>
		/// <param name="speed">スピード</param>
		public void ChangeMotionSpeed (float speed) 
		{
			// Changes every animator under this object but not defaultAnimatorSpeed, so a later
			// unfreeze returns to the Awake speed.
			Animator[] animators = gameObject.GetComponentsInChildren<Animator>();
			foreach (Animator a in animators)
			{
				a.speed = speed;
			}
		}

		public virtual void SetGuardianDeadOrAlive(GuardianDeadOrAliveState state)
		{
			if (state == GuardianDeadOrAliveState.Dead)
			{
				// Death lifts any freeze immediately before the new state is stored.
				ChangeFreezeState(false, true);
			}
			this.deadOrAliveState = state;
		}

		public virtual void ChangeFreezeState(bool freezeEnable, bool immidiate)
		{
            if (animator == null) {
                CodexUtil.WLog ("AnimatorIsNull");
                return;
            }

			this.freezeEnable =  freezeEnable;
			if (immidiate)
			{
				animator.speed = freezeEnable ? 0 : defaultAnimatorSpeed;
			}
			else
			{
				// Freezing tweens from the current speed down to 0 over one second; unfreezing
				// always tweens from 0 up to the default speed.
				float fromSpeed = freezeEnable ? animator.speed : 0;
				float toSpeed = freezeEnable ? 0 : defaultAnimatorSpeed;
				float duration = 1.0f;
				Action<float> act = (speed) =>
				{
					animator.speed = speed;
				};
				LeanTween.value(gameObject, fromSpeed, toSpeed, duration).setOnUpdate(act);
			}
		}

		private void OnAnimationEndTimer(long count)
		{
			DoOnAnimationEnd();
		}

		private void CheckAnimationEnd(Unit unit)
		{
			// The queue holds at least one entry after any PlayMotion, even a null callback, so
			// tracking runs until the motion ends.
			if (_onAnimationEnd.Count > 0)
			{
				AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
				bool isCurrentClip = stateInfo.shortNameHash == currentAnimationClipHash;
				if (isCurrentClip)
				{
					motionState = MotionState.Playing;
				}

				if (motionState == MotionState.Playing)
				{
					// Ends when the tracked clip reaches normalized time 1, which is one full
					// play, or when the animator has left it after playing it.
					if (!isCurrentClip || stateInfo.normalizedTime >= 1f)
					{
						DoOnAnimationEnd();
					}
				}
			}
		}
    }
}
