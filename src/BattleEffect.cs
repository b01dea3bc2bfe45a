/*
 * Watches a battle effect built from particle systems and animators and removes it once none is
 * still playing. CheckEffectFinished asks IsEffectAlive; on false it deactivates the object, sends
 * this effect once to any delete subscribers, completes them, then destroys the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class BattleEffect : MonoBehaviour {
    private Animator[] animators;
    private ParticleSystem[] particles;
    private Subject<BattleEffect> OnBattleEffectDelete;

    private bool IsEffectAlive() {
        var isAlive = false;
        for (var i = 0; i < particles.Length; i++) {
            var particle = particles[i];
            if (particle != null && particle.IsAlive()) {
                isAlive = true;
            }
        }

        for (var i = 0; i < animators.Length; i++) {
            var animator = animators[i];
            if (animator == null || animator.runtimeAnimatorController == null) {
                continue;
            }
            
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
                isAlive = true;
            }
            else {
                // A finished animator is cleared so later checks skip it for good, even if its
                // state would play again.
                animators[i] = null;
            }
        }

        return isAlive;
    }

    public IObservable<BattleEffect> OnBattleEffectDeleteAsObservable() {
        // The subject is only created on the first request, so with no subscribers deletion
        // notifies nobody.
        return OnBattleEffectDelete ?? (OnBattleEffectDelete = new Subject<BattleEffect>());
    }

    private void CheckEffectFinished(Unit _) {
        if (!IsEffectAlive()) {
            gameObject.SetActive(false);
            if (OnBattleEffectDelete != null) {
                OnBattleEffectDelete.OnNext(this);
                OnBattleEffectDelete.OnCompleted();
            }
            Destroy(gameObject);
        }
    }
}
