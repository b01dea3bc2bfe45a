/*
 * Blinks its own GameObject on a 0.2-second tick while started and hides it when stopped;
 * LBGaugeController calls start and stop as its is-full flag changes.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Codex
{
    public class MaxGaugeAnimation : MonoBehaviour
    {
        CompositeDisposable disposable = new CompositeDisposable();

        public void StartAnimation()
        {
            // Each call disposes the previous subscriptions before replacing the field, so repeated
            // starts leave only the latest blink running.
            disposable.Dispose();
            disposable = new CompositeDisposable();

            // Emits 1 immediately and every 0.2 seconds after that.
            var time = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0.2)).Select(x => 1);
            // The unseeded running count goes 1, 2, … 10 and then resets, so the next value is 1
            // again. Even counts show the object and odd counts hide it, so it toggles on each
            // tick. Publish().RefCount() makes both subscriptions below share one timer.
            var blinkCount = time.Scan((x1, x2) =>
            {
                if (x1 >= 10)
                {
                    x1 = 0;
                }
                return x1 + x2;
            }).Publish().RefCount();

            blinkCount.Where(x => x % 2 == 0)
                .Subscribe(x =>
                {
                    gameObject.SetActive(true);
                })
                .AddTo(disposable)
                .AddTo(gameObject);
            blinkCount.Where(x => x % 2 != 0)
                .Subscribe(x =>
                {
                    gameObject.SetActive(false);
                })
                .AddTo(disposable)
                .AddTo(gameObject);
        }

        public void StopAnimation()
        {
            // The disposed composite stays in the field; StartAnimation replaces it before adding
            // new subscriptions.
            disposable.Dispose();
            gameObject.SetActive(false);
        }
    }
}
