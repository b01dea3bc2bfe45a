/*
 * Plays the sound effect numbered SeId through the SePlayer singleton when the pointer goes down
 * on this button, but only while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;

namespace Codex {
    [RequireComponent(typeof(Button))]
    public class ButtonSePlayer : MonoBehaviour
    {
        /// <summary>
        /// Sound ID handed unchanged to SePlayer.Play on every press.
        /// </summary>
        public int SeId = 0;
        IEnumerator Start()
        {
            // onClickが設定されているときのみ、以下の処理を実行
            // これがないとonValueChanged内のnullの離すと似たようなエラーが発生するし
            // 単に無駄な機能が動いてしまうから
            var button = GetComponent<Button>();
            yield return button.onClick.GetPersistentEventCount() == 0;

            // Triggers on press, not on release or click, so the sound plays even when the click
            // is later cancelled.
            button.OnPointerDownAsObservable()
                .Where(p => button.interactable)
                .Subscribe(_ =>
                {
                    SingletonBase<SePlayer>.Instance.Play(SeId);
                });
        }
    }
}
