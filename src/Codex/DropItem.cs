/*
 * Drives one drop-item object from spawn until it reaches a box. CollectDropItems calls Init right
 * after adding the component; Init sets the flight type, pops the scale up from zero and launches
 * an iTween flight. Start then swaps in a large trigger sphere for taps. CollectDropItems reads
 * ElapsedTime and sets IsClicked, and when the collect path ends OnCompleteMoveToGoal hands the
 * item to its box and destroys it.
 */
using UnityEngine;
using Random = UnityEngine.Random;

using Codex;


namespace Codex
{
	/// <summary>
	/// ドロップアイテムのidを定義するクラス
	/// </summary>
	public class DropItemId
	{
		// 獲得したアイテムを識別するid
		public int itemId { get; set; }
		// ドロップ発行で獲得したアイテム群を識別するid
		public int dropId { get; set; }
		// ドロップアイテム個々の値
		public int value { get; set; }
	}

	public class DropItem : MonoBehaviour
	{
		/// <summary>
		/// CollectDropItems also uses this as the age at which all pending items are collected.
		/// </summary>
		public static readonly float TreasureMoveTime = 1.0f;        // ドロップアイテムの滞空時間（宝箱へ回収時）
		public static readonly float MoveTime = 1.5f; // ドロップアイテムの滞空時間（回収BOXへ回収時）
		private Vector3 _moveDir;               // ドロップアイテムの射出方向を保存する
		private float moveDistance;    // ドロップアイテムの移動距離
		private float elapsedTime;              // ドロップアイテムが画面内で展開している経過時間
		private bool isClicked;                 // 獲得判定が確定しているかのフラグ
		private float alphaColor = 1.0f;        // ドロップアイテムが消える際に徐々に薄くする表現色
		private Collider collider;
		public float ElapsedTime { get { return elapsedTime; } }
		public bool IsClicked { get { return isClicked; } set { isClicked = value; } }
		private Vector3 currentPos;
		private ParticleSystem[] particles;
		private Renderer[] renderers;

		public CollectDropItems collectDropItemsInstance;
		public int ItemType { get; set; }
		public Camera dropItemCamera {get;set;} // ドロップアイテムレイヤーを描画するためのカメラ
		/// <summary>
		/// Published to OnTapDropItemTiming subscribers on pickup.
		/// </summary>
		public DropItemId dropItemId = new DropItemId();

		/// <summary>
		/// Unity creates this object itself. Two out of five roll for 1 to 3 units of flight
		/// distance and the rest roll for 2 to 3. moveDistance is fixed once, when the component
		/// wakes.
		/// </summary>
		private void Awake()
		{
			if (Random.Range(0,5) <= 1)
			{
				moveDistance = 1.0f + Random.Range(0.0f, 2.0f);
			}
			else
			{
				moveDistance = 0 + Random.Range(2.0f, 3.0f);
			}
		}

		public void SetDropItemId(int itemId, int dropId, int value)
		{
			dropItemId.itemId = itemId;
			dropItemId.dropId = dropId;
			dropItemId.value = value;
		}

		void Start()
		{
			// Start runs after Init, so ItemType already picks the tap radius: 5 for chest items
			// and 15 otherwise.
			gameObject.layer = LayerMask.NameToLayer("DropItem");
			collider = GetComponent<Collider>();
			if (collider != null)
			{
				Destroy(collider);
			}
			var sphereCollider = gameObject.AddComponent<SphereCollider>();
			if (ItemType == 2)
			{
				sphereCollider.radius = 5.0f;
			}
			else
			{
				sphereCollider.radius = 15.0f;
			}
			collider = sphereCollider;
			collider.isTrigger = true;
			particles = GetComponentsInChildren<ParticleSystem>();
			renderers = GetComponentsInChildren<Renderer>();
		}

		void OnDestroy()
		{
			if (collectDropItemsInstance != null)
			{
				collectDropItemsInstance.RemoveFromDropItemObjectGroup(dropItemId.dropId, gameObject);
			}
			iTween.Stop(gameObject);
		}

		public void Init(int type, Vector3 pos, Vector3 moveDir)
		{
			ItemType = type;
			gameObject.transform.position = pos;
			_moveDir = moveDir;
			Vector3 originalScale = gameObject.transform.localScale;
			gameObject.transform.localScale = Vector3.zero;
			float scaleRandom = Random.Range(0.1f, 0.2f);
			LeanTween.scale(gameObject, originalScale, scaleRandom).setEase(LeanTweenType.easeOutExpo);
			if (type == 2)// treasureboxの場合の処理
			{
				// ドロップアイテムが宝箱（FreeTreasureBox）へ向かうまでの射出シーケンス
				Vector3[] path = new Vector3[3];
				// From (0,1,0) with direction (0.6,0.8,0) and distance 2, the path is (0,1,0),
				// then (1.2,2.6,0), then (2.4,0,0).
				Vector3 endPos = pos + moveDir * moveDistance;
				Vector3 midPos = endPos + moveDir * moveDistance;
				midPos.y = 0.0f;
				path[0] = pos;
				path[1] = endPos;
				path[2] = midPos;
				float time = TreasureMoveTime + UnityEngine.Random.Range(0.0f,0.2f);
				iTween.MoveTo(gameObject, iTween.Hash("path", path,"time",time,"easetype",iTween.EaseType.easeOutQuint));
			}
			else// Guardianへ向かう場合の処理
			{
				Vector3 endPos = pos + moveDir * moveDistance;
				iTween.MoveTo(gameObject, iTween.Hash("position", endPos, "time", MoveTime, "easetype", iTween.EaseType.easeOutCirc, "onupdate", "OnUpdatePos", "oncomplete", "OnCompleteMove"));
				var rand = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
				rand.Normalize();
				// Integer Random.Range excludes 360, so the spin totals 540 to 719 degrees.
				float addRotate = 360 + Random.Range(180, 360);
				LeanTween.rotateAround(gameObject, rand, addRotate, MoveTime);
			}
		}

		private void OnCompleteMove()
		{
			if (!isClicked)
			{
				// Runs only if the item has not been picked up before the launch ends.
				Invoke("StartItemFalling", 0.1f);
			}
		}

		private void StopBlink()
		{
			foreach (var r in renderers)
			{
				r.enabled = true;
				if (!r.material.HasProperty("_Color"))continue;
				Color color = r.material.color;
				Color newColor = new Color(color.r, color.g, color.b, 1.0f);
				r.material.color = newColor;
			}
		}
				
		void Update()
		{
			elapsedTime += Time.deltaTime;
		}

		/// <summary>
		/// The new sphere is not a trigger, and Destroy takes effect only at the end of the frame.
		/// </summary>
		public void ResetColliderToDefaultSize()
		{
			if (collider != null)
			{
				// 回収対象になるので、コライダー拡大は止める
				Destroy(collider);
			}
			collider = gameObject.AddComponent<SphereCollider>(); // DropItemコールバック用
		}

		/// <summary>
		/// The box is found through BattlePlayer's controller; Destroy then triggers OnDestroy,
		/// which unregisters the item from CollectDropItems.
		/// </summary>
		public void OnCompleteMoveToGoal()
		{
			if (ItemType == 2)
			{
				// add to TreaseBox
				TreasureBox3D collector = BattlePlayer.Instance.Controller3D.collectDropItems.treasureBox.GetComponent<TreasureBox3D>();
				if (collector != null)
				{
					collector.CollectDropItem(this);
				}
			}
			else
			{
				// add to guardianBox
				PlayerGuardianItemCollectBox3D collector = BattlePlayer.Instance.Controller3D.collectDropItems.orbCollectBox.GetComponent<PlayerGuardianItemCollectBox3D>();
				if (collector != null)
				{
					collector.CollectDropItem(this);
				}
			}
			Destroy(gameObject);
		}
	}
}
