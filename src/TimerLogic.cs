/*
 * Runs a wall-clock countdown of TimerMaxValue seconds and publishes it as reactive values: the
 * remaining float seconds, their integer part, a ratio from 1 to 0, and an end flag. StartTimer
 * subscribes to every frame of the attached GameObject. The stream ends itself once the remaining
 * time reaches zero, and Cancel disposes it early without setting the end flag.
 */
using System;
using UnityEngine;
using UniRx;

public class TimerLogic : MonoBehaviour {

static int TimerMaxValue = 20;

	/// <summary>
	/// 現在の変化量。
	/// </summary>
	readonly ReactiveProperty<float> timerReactiveProperty = new FloatReactiveProperty (TimerMaxValue);
	/// <summary>
	/// 現在の変化量。
	/// </summary>
	readonly ReactiveProperty<int> timerInt = new ReactiveProperty<int>(TimerMaxValue);
	/// <summary>
	/// 1～0までの比率
	/// </summary>
	readonly ReactiveProperty<float> timerRatio = new ReactiveProperty<float>(1f);

	readonly BoolReactiveProperty timerEnd = new BoolReactiveProperty(false);

	/// <summary>
	/// 終了予定の実時間。
	/// </summary>
	float lastRealTime ;

	IDisposable timerDispose;

	/// <summary>
	/// 現在の変化量。
	/// </summary>
	public IReadOnlyReactiveProperty<float> CurrentTimerFloat
	{
		get
		{
			return timerReactiveProperty;
		}
	}

	/// <summary>
	/// 残り時間（整数秒）。
	/// </summary>
	public IReadOnlyReactiveProperty<int> CurrentTimerInt{
		get{
			return timerInt;
		}
	}

	/// <summary>
	/// 1～0までの比率
	/// </summary>
	public IReadOnlyReactiveProperty<float> CurrentRatio{
		get{
			return timerRatio;
		}
	}

	public IReadOnlyReactiveProperty<bool> TimerEnd{
		get{
			return timerEnd;
		}
	}

	public void Cancel()
	{
		if (timerDispose != null) {
			timerDispose.Dispose ();
			timerDispose = null;
		}
	}

	/// <summary>
	/// タイマーをスタートさせる。
	/// </summary>
	public void StartTimer () {
		// A running timer is not restarted; the handle is cleared only by completion or by Cancel.
		if (timerDispose!=null) {
			return;
		}

		// Real time ignores Time.timeScale. For example, starting at 100.0 seconds sets the
		// deadline to 120.0, and at 112.5 the float, int and ratio values are 7.5, 7 and 0.375.
		lastRealTime = Time.realtimeSinceStartup + TimerMaxValue;
		// Must be reset before subscribing, because the property replays its current value to
		// TakeUntil and a leftover zero from the last run would end the new timer at once.
		timerReactiveProperty.Value = TimerMaxValue;
		timerEnd.Value = false;
		timerDispose = Observable.EveryGameObjectUpdate () // アタッチされてるゲームオブジェクトのフレーム更新で
			.TakeUntil(timerReactiveProperty.Where(value => value <= 0)) // 残り時間が0以下になったら終わる
			.Subscribe(x => { // フレーム更新
				timerReactiveProperty.Value = lastRealTime - Time.realtimeSinceStartup;
				timerInt.Value = (int)timerReactiveProperty.Value;
				var ratio = timerReactiveProperty.Value/TimerMaxValue;
				if (ratio <= 0.0f) {
					ratio = 0.0f;
				}
				timerRatio.Value = ratio;
			},
				() => { // 完了したら
					timerDispose = null;
					if (timerReactiveProperty.Value <= 0) {
						timerEnd.Value = true;
					}

				}
			)
			.AddTo (gameObject);
	}
}
