/*
 * Argument passed from the index screen to screen 20: a guardian home, its guardians, and the
 * current and maximum counts.
 */
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Codex;
using Datapool;
using Datapool.Staticdata;
using Codex.Book;

namespace Codex {
	public class GuardianPictureBookInfo {
		public Datapool.Staticdata.Guardianhome home { get; set; }
		public PlayerGuardianInfo[] guardians { get; set; }
		public int now { get; set; }
		public int max { get; set; }
	}
}
