/*
 * Records the screen keys the player passes through while recording is on, by polling
 * ScreenManager each frame, then replays them by setting each screen in turn. StartTapRecord
 * clears and starts a recording; RunTest stops it and replays a copy of the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// The screen transition test of the debug menu: records the screens the player goes to, then
	/// goes through the same screens again one after another, logging each.
	/// </summary>
	public class ScreenTransitionTest : MonoBehaviour
	{
		public static ScreenTransitionTest Instance { get; private set; }

		private readonly List<int> record = new List<int>();
		private bool recording;
		private int lastScreenId;

		/// <summary>
		/// Makes at most one instance, kept across scene loads.
		/// </summary>
		public static void Instantiate()
		{
			if (Instance != null)
			{
				return;
			}
			var obj = new GameObject("ScreenTransitionTest");
			DontDestroyOnLoad(obj);
			Instance = obj.AddComponent<ScreenTransitionTest>();
		}

		public void StartTapRecord()
		{
			record.Clear();
			lastScreenId = 0;
			recording = true;
		}

		public void StopTapRecord()
		{
			recording = false;
			CodexUtil.DLog("ScreenTransitionTest recorded: " + string.Join(", ", record));
		}

		public void RunTest()
		{
			recording = false;
			// The copy lets StartTapRecord clear the record during a replay without changing the
			// replay.
			StartCoroutine(Replay(record.ToArray()));
		}

		private void Update()
		{
			if (!recording)
			{
				return;
			}
			var manager = ScreenManager.Instance;
			// Frames mid-transition and screens without a setting row are skipped.
			if (manager == null || manager.IsMoveScreenNow.Value || manager.CurrentScreen == null || manager.CurrentScreen.setting == null)
			{
				return;
			}
			int id = manager.CurrentScreen.setting.screen_key;
			// Only a change is added: A, A, B records A, B; a return to A adds A again.
			if (id != lastScreenId)
			{
				lastScreenId = id;
				record.Add(id);
			}
		}

		private IEnumerator Replay(int[] screenIds)
		{
			foreach (var id in screenIds)
			{
				CodexUtil.DLog("ScreenTransitionTest: screen " + id);
				// Each screen's transition completes before the next starts.
				yield return ScreenManager.Instance.SetNextScreen(id).StartAsCoroutine();
			}
			CodexUtil.DLog("ScreenTransitionTest: done");
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
