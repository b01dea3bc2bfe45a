/*
 * Loads up to three deck guardians as 3D models into leader, sub1 and sub2 slots and rotates them
 * like a carousel. Start records each anchor's scale and rotation, which the moves later tween
 * back to. Setup, wrapped by SetupAsObservable, loads the models one after another, lowers each by
 * half its collider height and records a UnitData for it. MoveLeft and MoveRight then rewrite each
 * entry's slot type, and GetLeaderInfo and GetUnitPosType report the current arrangement.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using Codex;
using Extension;

namespace Codex
{
	/// <summary>
	/// One placed guardian: the slot object that gets moved, its model's collider, the slot type it
	/// currently occupies, its data, and its fixed 1-based deck index.
	/// </summary>
	public class UnitData
	{
		public Transform _transform;
		public BoxCollider _box;
		public HOME_DECK_POSITION _pType;
		public PlayerGuardianInfo _pInfo;
		public int _deckPos;

		public UnitData(Transform transform , BoxCollider box , HOME_DECK_POSITION type , PlayerGuardianInfo info , int deckpos)
		{
			this._transform = transform;
			this._box = box;
			this._pType = type;
			this._pInfo = info;
			this._deckPos = deckpos;
		}
	}

	public class HomeGuardianSetUp : MonoBehaviour
	{

		[SerializeField]
		private GameObject leader;
		[SerializeField]
		private GameObject sub1;
		[SerializeField]
		private GameObject sub2;

		[SerializeField]
		private Transform leaderPos;
		[SerializeField]
		private Transform sub1Pos;
		[SerializeField]
		private Transform sub2Pos;
		[SerializeField]
		private Transform leftOutPos;
		[SerializeField]
		private Transform rightOutPos;

		[SerializeField]
		private Camera camera; 

		private List<UnitData> UnitList = new List<UnitData>();
		/// <summary>
		/// Near-zero scale that hides a unit while it wraps from one edge to the other.
		/// </summary>
		private Vector3 outSize = new Vector3(0.001f,0.001f,1f);
		
		private Vector3 leaderSize;
		private Vector3 sub1Size;
		private Vector3 sub2Size;

		private Vector3 leaderRotate;
		private Vector3 sub1Rotate;
		private Vector3 sub2Rotate;

		private float animeSpd = 0.5f;

		/// <summary>
		/// The models are shown through this camera's render target.
		/// </summary>
		public RenderTexture _rendTex { get { return camera.targetTexture; } }
		
		public IObservable<Unit> SetupAsObservable(PlayerGuardianInfo[] deck)
		{
			// The observable completes once all three slots have been processed; nothing is
			// emitted per model.
			return Observable.FromCoroutine(() => Setup(deck));
		}

		// Use this for initialization
		void Start()
		{
			leaderSize = leaderPos.localScale;
			sub1Size = sub1Pos.localScale;
			sub2Size = sub2Pos.localScale;

			leaderRotate = leaderPos.localRotation.eulerAngles;
			sub1Rotate = sub1Pos.localRotation.eulerAngles;
			sub2Rotate = sub2Pos.localRotation.eulerAngles;
		}

		IEnumerator Setup(PlayerGuardianInfo[] deck)
		{

			// deck needs at least three entries; a null entry leaves that slot empty and creates
			// no UnitData, so that slot takes no part in later moves.
			if (deck[0] != null)
			{
				GameObject Unit = null;
				yield return AssetLoader.fromAB<GameObject>(deck[0].prefab3d)
						.StartAsCoroutine(go => Unit = go);
				var obj = leader.Add(Unit);
				obj.transform.localScale = Vector3.one;
				UnitData data = new UnitData(leader.transform, obj.GetComponent<BoxCollider>(), HOME_DECK_POSITION.LEADER , deck[0] , 1);
				Centering(obj, data);
			}
			if (deck[1] != null)
			{
				GameObject Unit = null;
				yield return AssetLoader.fromAB<GameObject>(deck[1].prefab3d)
						.StartAsCoroutine(go => Unit = go);
				var obj = sub1.Add(Unit);
				obj.transform.localScale = Vector3.one;
				UnitData data = new UnitData(sub1.transform, obj.GetComponent<BoxCollider>(), HOME_DECK_POSITION.SUB, deck[1], 2);
				Centering(obj, data);
			}
			if (deck[2] != null)
			{
				GameObject Unit = null;
				yield return AssetLoader.fromAB<GameObject>(deck[2].prefab3d)
						.StartAsCoroutine(go => Unit = go);
				var obj = sub2.Add(Unit);
				obj.transform.localScale = Vector3.one;
				UnitData data = new UnitData(sub2.transform, obj.GetComponent<BoxCollider>(), HOME_DECK_POSITION.SUB2, deck[2], 3);
				Centering(obj, data);
			}
		}

		void Centering(GameObject obj, UnitData data)
		{
			var pos = obj.transform.localPosition;
			// A collider 2 units tall gives y = -1, putting the model's origin half its height
			// below the slot origin.
			pos.y = -data._box.size.y / 2;
			obj.transform.localPosition = pos;

			UnitList.Add(data);
		}

		//情報を左にずらし、端にきた情報は右端に表示する
		public void MoveLeft()
		{
			// Finishing every running tween first means a quick second press starts from settled
			// positions instead of from mid-animation.
			DOTween.CompleteAll(false);
			foreach (UnitData data in UnitList)
			{
				//中央からサブへ
				if (data._pType == HOME_DECK_POSITION.LEADER)
				{
					// The wrapping unit shrinks to outSize while sliding off the left edge, jumps
					// to the right edge, waits 0.1 s, then slides into the sub2 slot while growing
					// back. The shrink is a separate tween that runs alongside the first half, and
					// the whole wrap lasts animeSpd + 0.1 s.
					Sequence seq = DOTween.Sequence();
					data._transform.DOScale(outSize, animeSpd/2f) ;
					seq.Append(data._transform.DOLocalMove(leftOutPos.localPosition, animeSpd/2f));
					seq.Append(data._transform.DOLocalMove(rightOutPos.localPosition,0));
					seq.AppendInterval(0.1f);
					seq.Append(data._transform.DOLocalMove(sub2Pos.localPosition, animeSpd/2f));
					seq.Join(data._transform.DOScale(sub2Size, animeSpd/2f));
					// Rotation snaps at once rather than being tweened.
					data._transform.localEulerAngles = sub2Rotate;
					data._pType = HOME_DECK_POSITION.SUB2;
				}
				//サブから中央へ
				else if (data._pType == HOME_DECK_POSITION.SUB)
				{
					data._transform.DOScale(leaderSize, animeSpd);
					data._transform.localEulerAngles = leaderRotate;
					data._transform.DOLocalMove(leaderPos.localPosition, animeSpd);
					data._pType = HOME_DECK_POSITION.LEADER;
				}
				else if (data._pType == HOME_DECK_POSITION.SUB2)
				{
					data._transform.DOScale(sub1Size, animeSpd);
					data._transform.localEulerAngles = sub1Rotate;
					data._transform.DOLocalMove(sub1Pos.localPosition, animeSpd);
					data._pType = HOME_DECK_POSITION.SUB;
				}
			}
		}

		//情報を右にずらし、端にきた情報は左端に表示する
		public void MoveRight()
		{
			DOTween.CompleteAll(false);
			// Mirror of MoveLeft: leader goes to sub1, sub1 goes to sub2, and sub2 wraps off the
			// right edge back into the leader slot.
			foreach (UnitData data in UnitList)
			{
				if (data._pType == HOME_DECK_POSITION.LEADER)
				{
					data._transform.DOScale(sub1Size, animeSpd);
					data._transform.localEulerAngles = sub1Rotate;
					data._transform.DOLocalMove(sub1Pos.localPosition, animeSpd);
					data._pType = HOME_DECK_POSITION.SUB;
				}
				else if (data._pType == HOME_DECK_POSITION.SUB)
				{
					data._transform.DOScale(sub2Size, animeSpd);
					data._transform.localEulerAngles = sub2Rotate;
					data._transform.DOLocalMove(sub2Pos.localPosition, animeSpd);
					data._pType = HOME_DECK_POSITION.SUB2;
				}
				else if (data._pType == HOME_DECK_POSITION.SUB2)
				{
					Sequence seq = DOTween.Sequence();
					data._transform.DOScale(outSize, animeSpd/2f);
					seq.Append(data._transform.DOLocalMove(rightOutPos.localPosition, animeSpd/2f));
					seq.Append(data._transform.DOLocalMove(leftOutPos.localPosition, 0));
					seq.AppendInterval(0.1f);
					seq.Append(data._transform.DOLocalMove(leaderPos.localPosition, animeSpd/2f));
					seq.Join(data._transform.DOScale(leaderSize, animeSpd/2f));
					data._transform.localEulerAngles = leaderRotate;
					data._pType = HOME_DECK_POSITION.LEADER;
				}

			}
		}

		public PlayerGuardianInfo GetLeaderInfo()
		{
			// Returns null when no unit currently sits in the leader slot, for example when
			// deck[0] was null and no move has happened.
			return UnitList.Where(x => x._pType == HOME_DECK_POSITION.LEADER).Select(x => x._pInfo).FirstOrDefault();
		}

		public int[] GetUnitPosType()
		{
			// Deck indices ordered by each unit's current slot type. After one MoveLeft, deck 1
			// sits in SUB2, deck 2 in LEADER and deck 3 in SUB.
			return UnitList.OrderBy(x => x._pType).Select(value => value._deckPos).ToArray();
		}

	}
}
