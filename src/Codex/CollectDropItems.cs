/*
 * Spawns drop-item objects from a battle timeline entry and flies them into one of two collection
 * boxes. StartDropItemCollection maps the entry to a prefab and flight type and registers a group
 * under its dropId. Once the resource cache returns an instance, GenerateDropItem places it and
 * attaches a DropItem. dropItemObjectGroup holds each drop's objects so a tap picks up the whole
 * group, and dropItemObjList holds objects not yet sent to a box. Update collects everything once
 * any listed item is 1.0 s old, and a destroyed DropItem unregisters through
 * RemoveFromDropItemObjectGroup.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Codex
{
	public class CollectDropItems : MonoBehaviour
	{
		// ドロップアイテムの移動速度（回収BOXに向かって集まるとき）
		public static readonly float CollectObjectMoveSpeed = 32.0f; 
		// ドロップアイテムの移動速度（宝箱に向かうとき）
		public static readonly float CollectTreasureMoveSpeed = 25.0f;
		// タップした位置と当たり判定で使用するドロップオブジェクト判定
		public static readonly float TapRayDistance = 10000.0f;
		/// <summary>
		/// Chest prefabs by tier; GetDropItemInfo indexes them by rarity, and index 0 is the
		/// fallback when no prefab name was found.
		/// </summary>
		public static readonly string[] treasure_box_prefab = new string[] { "item_chest_rare_1", "item_chest_rare_2", "item_chest_rare_3", "item_chest_rare_4" };
		public static readonly string porch_prefab = "Porch";
		
		/// <summary>
		/// ドロップアイテム獲得時のイベント通知
		/// </summary>
		private Subject<DropItemId> OnTapDropItemTiming;

		/// <summary>
		/// Objects still awaiting pickup; an object leaves this list as soon as its flight to a box
		/// starts.
		/// </summary>
		private List<GameObject> dropItemObjList = new List<GameObject>();
		/// <summary>
		/// Objects per dropId, so tapping one object collects its whole group; a tap removes the
		/// group, and destroyed objects remove themselves.
		/// </summary>
		private Dictionary<int, List<GameObject>> dropItemObjectGroup = new Dictionary<int,List<GameObject>>(); 
		public GameObject treasureBox;
		public GameObject orbCollectBox;
		public Camera _dropItemCamera;       // ドロップアイテムを表示するためのカメラ

		/// <summary>
		/// The Subject is created lazily, so the first subscriber and CheckTapAction share one
		/// instance; CheckTapAction publishes only once it exists.
		/// </summary>
		public IObservable<DropItemId> OnTapDropItemTimingObservable()
		{
			return OnTapDropItemTiming ?? (OnTapDropItemTiming = new Subject<DropItemId>());
		}

		/// <summary>
		/// Only the boxes' transforms are used here, as flight targets, so their renderers are
		/// hidden.
		/// </summary>
		void Start()
		{
			treasureBox.GetComponent<Renderer>().enabled = false;
			orbCollectBox.GetComponent<Renderer>().enabled = false;
		}

		/// <summary>
		/// dropItemType picks the flight (2 goes to the treasure box, 3 to the guardian box);
		/// itemType keeps the raw timeline item_type.
		/// </summary>
		public class DropItemInfo
		{
			public int dropItemType;
			public string preafbName;
			public int itemId;
			public int itemType;
		}

		/// <summary>
		/// For item types 2 to 5 the looked-up record's rarity picks the chest tier, so a magic
		/// stone of rarity 3 gives item_chest_rare_3 while a ticket of rarity 3 gives
		/// item_chest_rare_2. Type 6 uses the detail's own rarity, 7 the Porch prefab, and 8 the
		/// item record's prefab and id. Types 2 to 7 all fly to the treasure box.
		/// </summary>
		private DropItemInfo GetDropItemInfo(jalraren.battle.v20150427.JALRARENTimeLine.detail detail)
		{
			if (detail == null)
			{
				CodexUtil.ELog("DetailIsNull");
				return null;
			}
			string prefabName = string.Empty;
			int itemType = 0;
			int itemId = 0;
			switch (detail.item_type.Value)
			{
			case 2:// magicStone
				Datapool.Staticdata.Magicstone magicStone = DatapoolFinderEx.findById(DATAPOOL.ROOT.Magicstone, detail.item_id.Value);
				if (magicStone != null)
				{
					switch (magicStone.rarity)
					{
					case 1:
						prefabName = treasure_box_prefab[0];
						break;
					case 2:
						prefabName = treasure_box_prefab[1];
						break;
					case 3:
						prefabName = treasure_box_prefab[2];
						break;
					default:
					case 4:
					case 5:
						prefabName = treasure_box_prefab[3];
						break;
					}
				}
				itemType = 2;
				itemId = 1004;
				break;
			case 3:// ticket
				Datapool.Staticdata.Ticket ticket = DatapoolFinderEx.findById(DATAPOOL.ROOT.Ticket, detail.item_id.Value);
				if (ticket != null)
				{
					switch (ticket.rarity)
					{
					case 1:
					case 2:
						prefabName = treasure_box_prefab[0];
						break;
					case 3:
						prefabName = treasure_box_prefab[1];
						break;
					case 4:
						prefabName = treasure_box_prefab[2];
						break;
					default:
					case 5:
						prefabName = treasure_box_prefab[3];
						break;
					}
				}
				itemType = 2;
				itemId = 1004;
				break;
			case 4:
			case 5:// playerGuardian
				Datapool.Staticdata.Player_guardian playerGuardian = DatapoolFinderEx.findById(DATAPOOL.ROOT.Player_guardian, detail.item_id.Value);
				if (playerGuardian != null)
				{
					switch (playerGuardian.rarity)
					{
					case 1:
					case 2:
						prefabName = treasure_box_prefab[0];
						break;
					case 3:
						prefabName = treasure_box_prefab[1];
						break;
					case 4:
						prefabName = treasure_box_prefab[2];
						break;
					default:
					case 5:
					case 6:
						prefabName = treasure_box_prefab[3];
						break;
					}
				}
				itemType = 2;
				itemId = 1004;
				break;
			case 6:// reward gear table rarity
				if (detail.rarity.HasValue)
				{
					switch (detail.rarity.Value)
					{
					case 1:
						prefabName = treasure_box_prefab[1];
						break;
					case 2:
						prefabName = treasure_box_prefab[2];
						break;
					case 3:
						prefabName = treasure_box_prefab[3];
						break;
					// Unlike the lookups above, an unknown rarity here logs and falls back to the
					// second chest.
					default:
						Debug.LogError("reward gear rarity not found " + detail.rarity.Value);
						prefabName = treasure_box_prefab[1];
						break;
					}
				}
				else
				{
					Debug.LogError("reward gear rarity is null");
					prefabName = treasure_box_prefab[1];
				}
				itemType = 2;
				itemId = 1004;
				break;
			case 7:// Porch
				prefabName = porch_prefab;
				itemType = 2;
				itemId = 1015;
				break;
			case 8: // item
				var item = DatapoolFinderEx.findById(DATAPOOL.ROOT.Item, detail.item_id);
				if (item != null) {
					prefabName = item.prefab_name;
				}
				itemType = 3;
				itemId = detail.item_id.Value;
				break;
			default:// error
				CodexUtil.ELog("dropitem type error. " + detail.item_type.Value);
				break;
			}
			// A missing record or an unknown type leaves the name empty, so the first chest is
			// used and a prefab path can still be built.
			if (string.IsNullOrEmpty(prefabName))
			{
				CodexUtil.ELog("GetDropItemInfoError id:" + detail.item_id.Value + " type:" + detail.item_type.Value);
				prefabName = treasure_box_prefab[0];
			}
			var result = new DropItemInfo();
			result.dropItemType = itemType;
			result.preafbName = prefabName;
			result.itemId = itemId;
			result.itemType = detail.item_type.Value;
			return result;
		}

		public void StartDropItemCollection(GameObject enemy, Camera battleCamera, jalraren.battle.v20150427.JALRARENTimeLine timeLine)
		{
			if (battleCamera == null || 
			    enemy == null ||
			    treasureBox == null || 
			    orbCollectBox == null ||
			    timeLine == null)
			{
				CodexUtil.ELog("StartDropItemCollectionError");
				return;
			}
			// Drop objects render through their own camera, which needs a higher depth to draw
			// over the battle view; a wrong order is only logged.
			if (_dropItemCamera.depth <= battleCamera.depth)
			{
				CodexUtil.ELog("CameraDepthError.");
			}
			DropItemInfo dropItemInfo = GetDropItemInfo(timeLine.opt);
			int dropId = timeLine.what;
			int itemValueData = timeLine.opt.item_num.Value;

			// The same list goes into the group and into the callback, so objects added later in
			// GenerateDropItem appear in the group.
			List<GameObject> dropItemObjectList = new List<GameObject>();
			if (dropItemObjectGroup.ContainsKey(dropId))
			{
				CodexUtil.WLog("StartDropItemCollection dropId duplicateError " + dropId);
				return;
			}
			dropItemObjectGroup.Add(dropId, dropItemObjectList);

			string prefabName = "ArtModels/drop_item/Prefab/" + dropItemInfo.preafbName + ".prefab";
			BattleResourceCache.Instance().GetCachedPrefabObjectInstance(prefabName, (go) =>
			{
				if (go == null)
				{
					CodexUtil.ELog("DropItemObjectIsNull " + prefabName);
					return;
				}
				StartCoroutine(GenerateDropItem(dropItemInfo.dropItemType, go, enemy, dropItemObjectList, dropItemInfo.itemId, dropId, itemValueData));
			});
		}

		/// <summary>
		/// All work runs before the only yield, so StartCoroutine completes it immediately. For
		/// type 2 the launch target shifts x by up to ±0.2 and raises y by 0.2 to 0.7; for type 3,
		/// x shifts by up to ±0.5 and y rises by 0.1 to 0.5. For both, z spans -0.2 to 0.15.
		/// </summary>
		private IEnumerator GenerateDropItem(int dropItemType, GameObject dropItemGameObject, GameObject enemy, List<GameObject> dropItemObjectList, int itemId, int dropId, int value)
		{
			Vector3 vItemGeneratePos = Vector3.zero;
			float moveTargetPosAddY = 0.0f;
			float rangeX = 0.0f;
			Vector2 rangeZ = Vector2.zero;
			switch (dropItemType)
			{
				case 2:
					moveTargetPosAddY = Random.Range(0.2f, 0.7f);
					BattleStageUtils.GetGuardiansWorldPosition(enemy, NullPartsType.Center, ref vItemGeneratePos);
					rangeX = 0.1f + Random.Range(0.0f, 0.1f);
					rangeZ.x = -0.2f;
					rangeZ.y = 0.15f;
					break;
				case 3:
					moveTargetPosAddY = Random.Range(0.1f, 0.5f);
					BattleStageUtils.GetGuardiansWorldPosition(enemy, NullPartsType.Center, ref vItemGeneratePos);
					rangeX = 0.2f + Random.Range(0.1f, 0.3f);
					rangeZ.x = -0.2f;
					rangeZ.y = 0.15f;
					break;
			}
			vItemGeneratePos += BattleStageUtils.CreateRandomRangePos(0.25f);
			
			// ドロップアイテムそれぞれの射出方向
			Vector3 moveDir = Vector3.zero;
			Vector3 moveTargetPos = vItemGeneratePos;
			moveTargetPos.x += Random.Range(-rangeX, rangeX);
			moveTargetPos.y += moveTargetPosAddY;
			moveTargetPos.z += Random.Range(rangeZ.x, rangeZ.y);
			// Only the direction is kept; DropItem scales it by its own moveDistance.
			moveDir = moveTargetPos - vItemGeneratePos;
			moveDir.Normalize();

			dropItemObjectList.Add(dropItemGameObject);
			AssetBundleDownloader.RefreshShaders(dropItemGameObject);

			var dropItem = dropItemGameObject.AddComponent<DropItem>();
			if (dropItem == null)
			{
				CodexUtil.ELog("NullError");
			}
			// TapCheck用
			dropItemObjList.Add(dropItemGameObject);

			// DropItem.Start reads ItemType later to size its collider, and Init sets ItemType
			// before then.
			dropItem.dropItemCamera = _dropItemCamera;
			dropItem.dropItemId.itemId = itemId;
			dropItem.dropItemId.dropId = dropId;
			dropItem.dropItemId.value = value;
			dropItem.Init(dropItemType, vItemGeneratePos, moveDir);
			dropItem.collectDropItemsInstance = this;
			yield return null;
		}

		/// <summary>
		/// Called from DropItem.OnDestroy; both removals tolerate an object that is already gone,
		/// for example after a tap dropped its group.
		/// </summary>
		public void RemoveFromDropItemObjectGroup(int dropId, GameObject dropItemObject)
		{
			if (dropItemObjectGroup.ContainsKey(dropId))
			{
				dropItemObjectGroup[dropId].Remove(dropItemObject);
			}
			if (dropItemObjList.Contains(dropItemObject))
			{
				dropItemObjList.Remove(dropItemObject);
			}
		}

		/// <summary>
		/// 射出したドロップアイテムを強制的に回収する
		/// </summary>
		public void CollectAllDropItems()
		{
			// Marks each pending item as picked up, so taps and its own flight end ignore it, and
			// publishes its id. Chest items go to the treasure box and all others to the guardian
			// box. The list is cleared after the loop because removing inside foreach would break
			// the enumerator.
			foreach (GameObject go in dropItemObjList)
			{
				DropItem dropItem = go.GetComponent<DropItem>();
				dropItem.ResetColliderToDefaultSize();
				dropItem.IsClicked = true;
				OnTapDropItemTiming.OnNext(dropItem.dropItemId);
				if (dropItem.ItemType == 2)
				{
					StartCoroutine( MoveToTreasureBox(go));
				}
				else
				{
					StartCoroutine( MoveToGuardian(go));
				}
			}
			// 回収動作をとったオブジェクトの参照を消去
			dropItemObjList.Clear();
		}

		/// <summary>
		/// 画面にタップによるリアクションの処理
		/// </summary>
		/// <param name="position"></param>
		private void CheckTapAction(Vector2 position)
		{
			// Hits only the layer that DropItem.Start assigns. An unclaimed hit claims its whole
			// group: item i starts flying after 0.175·i s with ±0.05 s jitter, so the third item
			// (i = 2) leaves after 0.30 to 0.40 s. Every item is marked clicked and the group
			// entry is removed, so later taps return early.
			Ray ray = _dropItemCamera.ScreenPointToRay(position);
			RaycastHit hit = new RaycastHit();
			int layerMask = 1 << LayerMask.NameToLayer("DropItem");
			if (!Physics.Raycast(ray.origin, ray.direction, out hit, TapRayDistance, layerMask))
			{
				return;
			}
			GameObject go = hit.collider.gameObject;
			DropItem dropItem = go.GetComponent<DropItem>();
			if (dropItem == null || dropItem.IsClicked)
			{
				return;
			}
			// ドロップアイテムに触る前にIDを通知するのはイベント又は保有アイテムのアニメーション処理のため
			if (OnTapDropItemTiming != null)
			{
				OnTapDropItemTiming.OnNext(dropItem.dropItemId);
			}
			List<GameObject> list = dropItemObjectGroup[dropItem.dropItemId.dropId];
			for (int i = 0; i < list.Count; i++)
			{
				int index = i;
				float time = 0.175f * index + Random.Range(-0.05f, 0.05f);
				var dropObj = list[index];
				var dropItemComponentCollect = dropObj.GetComponent<DropItem>();
				dropItemComponentCollect.IsClicked = true;
				dropItemObjList.Remove(dropObj);
				// AddTo disposes the timers with this GameObject, so no flight starts afterwards.
				Observable.Timer(System.TimeSpan.FromSeconds(time))
					.Subscribe(_ =>
					{
						DropItem d = dropItemComponentCollect;
						Collect(d);
					}).AddTo(this.gameObject);
			}
			dropItemObjectGroup.Remove(dropItem.dropItemId.dropId);
		}

		/// <summary>
		/// Stopping the launch tween first keeps it from moving the object while the collect path
		/// runs; types other than 2 and 3 get no flight.
		/// </summary>
		private void Collect(DropItem dropItem)
		{
			GameObject go = dropItem.gameObject;
			iTween.Stop(go);
			dropItem.GetComponent<DropItem>().ResetColliderToDefaultSize();
			switch (dropItem.ItemType)
			{
				case 3:// ガーディアン
					StartCoroutine(MoveToGuardian(go));
					break;
				case 2:// 宝箱
					StartCoroutine(MoveToTreasureBox(go));
					break;
			}
			// 回収動作をとったオブジェクトの参照を消去
			dropItemObjList.Remove(go);
		}

		void Update()
		{
			// カメラは,Player側のカメラに追従する（メインカメラはボタンしか描画しないので、メインカメラ側のｘｙｚはあてにならない）
			if (BattlePlayer.Instance.Controller3D != null &&
			    BattlePlayer.Instance.Controller3D.BattleCamera != null)
			{
				_dropItemCamera.transform.position = BattlePlayer.Instance.Controller3D.BattleCamera.transform.position;
				_dropItemCamera.transform.rotation = BattlePlayer.Instance.Controller3D.BattleCamera.transform.rotation;
				_dropItemCamera.fieldOfView = BattlePlayer.Instance.Controller3D.BattleCamera.Camera.fieldOfView;

			}

			// CollectAllDropItems empties the list, so everything still pending is collected in
			// one go, and the check stays idle until the next drop.
			if (dropItemObjList.Count > 0)
			{
				bool canCollect = false;
				foreach (GameObject go in dropItemObjList)
				{
					DropItem dropItem = go.GetComponent<DropItem>();
					if (dropItem.ElapsedTime >= DropItem.TreasureMoveTime)
					{
						canCollect = true;
						break;
					}
				}
				if (canCollect)
				{
					// 画面中盛大に飛び散るドロップアイテムの回収処理
					CollectAllDropItems();
				}
			}
		}

		/// <summary>
		/// The middle point keeps the start's x and z with y halfway, so a start y of 2 and a box y
		/// of 6 give 4. Speed is 25 ±7.5%, i.e. 23.125 to 26.875. On arrival iTween calls
		/// OnCompleteMoveToGoal on the object.
		/// </summary>
		IEnumerator MoveToTreasureBox(GameObject go)
		{
			Vector3[] path = new Vector3[3];
			Vector3 startPos = go.transform.position;
			Vector3 endPos = treasureBox.transform.position;
			Vector3 middlePos = startPos;
			middlePos.y = (endPos.y + startPos.y) / 2.0f;
			path[0] = new Vector3(startPos.x, startPos.y, startPos.z);
			path[1] = new Vector3(middlePos.x, middlePos.y, middlePos.z);
			path[2] = new Vector3(endPos.x, endPos.y, endPos.z);
			float randXY = CollectTreasureMoveSpeed * 0.075f;
			float moveSpeed = CollectTreasureMoveSpeed + Random.Range(-randXY, randXY);
			iTween.MoveTo(go, iTween.Hash("path", path, "speed", moveSpeed, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteMoveToGoal"));
			iTween.ScaleTo(go, iTween.Hash("x", 0.2f, "y", 0.2f, "z", 0.2f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad));
			yield break;
		}

		/// <summary>
		/// Half the calls wait first, because integer Random.Range(0, 2) returns 0 or 1. The middle
		/// point lies halfway in x and z, at 1.2 times the higher of the two heights, so heights 1
		/// and 5 give 6. Speed is 32 ±7.5%, i.e. 29.6 to 34.4.
		/// </summary>
		IEnumerator MoveToGuardian(GameObject go)
		{
			// シーケンス移行の為に少しだけ回収を遅らせる
			if (Random.Range(0, 2) == 1)
			{
				yield return new WaitForSeconds(Random.Range(0.1f, 0.15f));
			}
			Vector3[] path = new Vector3[3];
			Vector3 startPos = go.transform.position;
			Vector3 endPos = orbCollectBox.transform.position;
			endPos.x += Random.Range(-0.5f, 0.5f);
			Vector3 middlePos = startPos + endPos;
			middlePos /= 2.0f;
			middlePos.y = Mathf.Max( startPos.y, endPos.y); // 上昇する高さを出す
			middlePos.y = middlePos.y * 1.2f;
			path[0] = new Vector3(startPos.x, startPos.y, startPos.z);
			path[1] = new Vector3(middlePos.x, middlePos.y, middlePos.z);
			path[2] = new Vector3(endPos.x, endPos.y, endPos.z);
			float randXY = CollectObjectMoveSpeed * 0.075f;
			float moveSpeed = CollectObjectMoveSpeed + Random.Range(-randXY, randXY);
			iTween.MoveTo(go, iTween.Hash("path", path, "speed", moveSpeed, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteMoveToGoal"));
		}
	}
}
