/*
 * A debug overlay singleton. The isEnable property drives the canvas alpha, memory sampling and
 * the Photon stats view, and Awake turns it off at startup. Screen-transition logs are buffered,
 * then written out as one block. Asset-bundle load logs are redrawn in full on every new entry,
 * and their colour alternates between white and yellow after each reset. The log methods do
 * nothing unless both the overlay and the log texts are enabled.
 */
namespace Codex
{
	using System;
	using System.Collections.Generic;
	using System.Collections;

	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using Unity.Linq;

	/// <summary>
	/// Debug cs.
	/// </summary>
	public class DebugInfo : SingletonBase<DebugInfo> {

		public static string Changeset = "changeset:   1207:538e03616402";
		
		[SerializeField] CanvasGroup group;
		[SerializeField] Text memoryWarningText; //MemoryくりりーワーニングTextView
		/// <summary>
		/// The last sampled profiler values, compared against each new sample so the memory text is
		/// rebuilt only on change.
		/// </summary>
		uint _monoUsed, _monoSize, _totalUsed, _totalReserved, _totalUnused;
		
		Text screenTransitionTimeLogText; // 画面遷移時間ログ
		Text dependedAssetBundleLoadTimeLogText; // bundleabhiのログ
		IDisposable memoryUsageCheckDisposable;

		public BoolReactiveProperty isEnable = new BoolReactiveProperty(true);
		/// <summary>
		/// True only when both log texts are enabled; the setter always switches the two together.
		/// Both texts are assigned in Awake.
		/// </summary>
		public bool IsEnableScreenTransitionTimeLog { 
			get { 
				if (screenTransitionTimeLogText.enabled == true && dependedAssetBundleLoadTimeLogText.enabled == true) {
					return true;
				} else {
					return false;
				}
			}
			set { 
				screenTransitionTimeLogText.enabled = value;
				dependedAssetBundleLoadTimeLogText.enabled = value;
			} 
		}

		List<string> screenTransitionTimeLogList = new List<string>();
		List<string> dependedABLoadTimeLogList = new List<string>();
		Color dependedABLoadTimeLogColor = Color.white;
		bool dependedAbLoadTimeLogColorChangeFlg = false;
		[SerializeField] PhotonStatsGui photonStats;


		public void ResetDependeAbLoadTimeLog()
		{
			// Flipping the flag on each reset makes the next batch of bundle logs use the other
			// colour.
			dependedAbLoadTimeLogColorChangeFlg = !dependedAbLoadTimeLogColorChangeFlg;
			dependedABLoadTimeLogList.Clear();
			if (dependedAssetBundleLoadTimeLogText != null) {
				dependedAssetBundleLoadTimeLogText.text = string.Empty;
			}
		}

		void Awake ()
		{
			// The log texts are found by child path here so that every later method can use them.
			screenTransitionTimeLogText = 
				this.gameObject.Child ("Vertical/ScreenTransitionTimeLog").GetComponent<Text> ();
			dependedAssetBundleLoadTimeLogText = 
				this.gameObject.Child ("DependedABLoadTimeLog").GetComponent<Text> ();

			// Each change of isEnable sets the alpha, starts or stops memory sampling and shows or
			// hides Photon stats, for as long as this GameObject lives.
			isEnable
				.ObserveEveryValueChanged (x => x.Value)
				.Subscribe (enable => {
				if (enable) {
					group.alpha = 1f;
				} else {
					group.alpha = 0f;
				}
				EnableMemoryUsageCheck (enable);
				photonStats.gameObject.SetActive (enable);
			})
				.AddTo (gameObject);
			
			// The overlay starts hidden.
			isEnable.Value = false;
		}

		void EnableMemoryUsageCheck (bool isEnable)
		{
			if (isEnable) {
				// The timer fires at once, then every 100 ms; the subscription is kept so that
				// disabling can dispose it.
				memoryUsageCheckDisposable = Observable.Timer (TimeSpan.FromMilliseconds (0), TimeSpan.FromMilliseconds (100))
					.Subscribe (_ => {
						// Despite its name, noChange becomes true when any of the three values
						// differs from the last sample, and only then is the text rebuilt.
						bool noChange = false;

						var totalUsed = Profiler.GetTotalAllocatedMemory ();
						var totalUnused = Profiler.GetTotalUnusedReservedMemory ();
						var totalReserved = Profiler.GetTotalReservedMemory ();
						if (totalUsed != _totalUsed || totalReserved != _totalReserved || totalUnused != _totalUnused) {
							this._totalReserved = totalReserved;
							this._totalUsed = totalUsed;
							this._totalUnused = totalUnused;
							noChange = true;
						}

						if (noChange) {
							string bundleSizeString =  string.Empty;
							// Integer division of bytes by 1024 twice truncates to whole MB, e.g.
							// 157286400 bytes shows as 150.
							string memoryCheck = string.Format ("Allocated:{0}MB Unused:{1}MB Reserved:{2}MB"
								, totalUsed / 1024 / 1024
								, totalUnused / 1024 / 1024
								, totalReserved / 1024 / 1024
							);
							var modeText = gameObject.Child ("Vertical/MemoryUsage").GetComponent<Text> ();
							modeText.text = "MemoryUsage=" + bundleSizeString + memoryCheck;
						}
					}).AddTo (this);
			} else {
				if (memoryUsageCheckDisposable != null) {
					memoryUsageCheckDisposable.Dispose ();
					memoryUsageCheckDisposable = null;
				}
			}
		}

		/// <summary>
		/// メモリwarningの数を設定する
		/// </summary>
		/// <param name="count">Count.</param>
		public void SetWarningCount(int count){
			// Rich-text tags show the count in red at size 26.
			memoryWarningText.text = string.Format ("MemoryWarning:<color=\"#FF0000\"><size=\"26\">{0}</size></color>", count);
		}

		/// <summary>
		/// 画面遷移の測定時に指定したタグをつけて時間を保存する
		/// </summary>
		public void AddScreenTransitionTimeLog(string log, Color col){
			// Logs are dropped while the overlay or the log texts are disabled.
			if (SingletonBase<DebugInfo>.Instance.isEnable.Value == false) {
				return;
			}
			if (IsEnableScreenTransitionTimeLog == false) {
				return;
			}
			screenTransitionTimeLogList.Add (log.Color(col));
		}

		/// <summary>
		/// 画面遷移時間ログを出力する
		/// </summary>
		public void OutputScreenTransitionTimeLog(){
			if (SingletonBase<DebugInfo>.Instance.isEnable.Value == false) {
				return;
			}
			if (IsEnableScreenTransitionTimeLog == false) {
				return;
			}

			// Entries are joined with no separator. The buffer is cleared, so each output shows
			// only the entries added since the last one.
			var str = string.Empty;
			foreach (var log in screenTransitionTimeLogList) {
				str += log;
			}
			screenTransitionTimeLogList.Clear ();
			this.screenTransitionTimeLogText.text = str;
			CodexUtil.DLog (str);
		}


		/// <summary>
		/// bundle読み込みログを出力する
		/// </summary>
		public void OutputDependedAssetBundleLoadTimeLog(string log){
			if (SingletonBase<DebugInfo>.Instance.isEnable.Value == false) {
				return;
			}
			if (IsEnableScreenTransitionTimeLog == false) {
				return;
			}
			// The colour follows the flag that ResetDependeAbLoadTimeLog flips.
			if (dependedAbLoadTimeLogColorChangeFlg == true) {
				log = log.Color (Color.yellow);
			} else {
				log = log.Color (Color.white);
			}
				
			// The list grows until the next reset, and the whole list is redrawn each time.
			dependedABLoadTimeLogList.Add (log);
			var str = string.Empty;
			foreach (var l in dependedABLoadTimeLogList) {
				str += l;
			}
			if (dependedAssetBundleLoadTimeLogText != null) {
				this.dependedAssetBundleLoadTimeLogText.text = str;
			}
		}



		public void ReleaseMemory(){
			StartCoroutine (ReleaseMemoryCore ());
		}

		IEnumerator ReleaseMemoryCore(){
			// Waits for the unload operation to finish before logging and listing sprite names.
			yield return Resources.UnloadUnusedAssets ();
			CodexUtil.DLog ("ReleaseMemoryCore done.");
			SpriteLoader.OutputAllSpritesName ();
		}
	}
}
