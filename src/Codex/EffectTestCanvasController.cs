/*
 * A test canvas for battle effect prefabs. Start subscribes to left mouse clicks, and each click
 * spawns a tap effect at the cursor position. Start also wires every Button found in the rows
 * under the child "Panel", so a click spawns the effect that matches the button's name. Each
 * Create method loads its prefab from Resources and places it under this canvas. Those with an
 * animation controller log a message when AnimCompleteAsync finishes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
	// CanvasUIをテストする
	public class EffectTestCanvasController : MonoBehaviour {
		
		void CreateBonusEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/BonusBattleEffect");
			// Passing false to SetParent keeps the prefab's local layout values relative to the
			// canvas rather than its world position.
			Instantiate (effect).transform.SetParent (transform, false);
		}

		/// <summary>
		/// ボスがでてきた時のエフェクトを生成
		/// </summary>
		void CreateBossAppearEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/BossAppearanceEffect");
			Instantiate (effect).transform.SetParent (transform, false);

			// The controller comes from a second instance added through Add, not from the one
			// instantiated just above.
			var controller = this.gameObject.Add (effect).GetComponent<BossAppearance> ();
			// The callback only logs once the appearance animation reports completion.
			controller.AnimCompleteAsync().
				StartAsCoroutine ((obj) => {
					CodexUtil.DLog ("コンプリート");
				});
		}

		/// <summary>
		/// ボスを変更するときのエフェクトを生成
		/// </summary>
		void CreateBossChangeEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/BossChangeEffect");
			var controller = this.gameObject.Add (effect).GetComponent<BossChangeEffectController> ();
			controller.AnimCompleteAsync().
			StartAsCoroutine ((obj) => {
				CodexUtil.DLog ("コンプリート");
			});
		}

		/// <summary>
		/// youloseのエフェクトを生成
		/// </summary>
		void CreateLoseEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/LoseEffect");
			var controller = this.gameObject.Add (effect).GetComponent<LoseEffectController> ();
			controller.AnimCompleteAsync().
			StartAsCoroutine ((obj) => {
				CodexUtil.DLog ("コンプリート");
			});
		}

		/// <summary>
		/// gameoverのエフェクトを生成
		/// </summary>
		void CreateGameOverEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/GameOverEffect");
			var controller = this.gameObject.Add (effect).GetComponent<GameOverEffectController> ();
			controller.AnimCompleteAsync().
			StartAsCoroutine ((obj) => {
					CodexUtil.DLog ("コンプリート");
			});
		}

		/// <summary>
		/// stageClearのエフェクトを生成
		/// </summary>
		void CreateStageClearEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/StageClearEffect");
			var controller = this.gameObject.Add (effect).GetComponent<StageClearEffectController> ();
			controller.AnimCompleteAsync().
			StartAsCoroutine ((obj) => {
					CodexUtil.DLog ("コンプリート");
			});
		}

		void CreateDelayEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/DelayEffect");
			// This effect has no completion callback.
			var obj = this.gameObject.Add (effect);
		}
		void CreatePlayerTurnEffect(){
			var effect = Resources.Load<GameObject>("Screen/Battle/TurnView");
			// The prefab reference is replaced by its instance before it is parented.
			effect = Instantiate (effect);
			effect.transform.SetParent (transform, false);
		}

		// Use this for initialization
		void Start () {
			// Checked every frame; only frames where the left button went down pass the filter.
			this.UpdateAsObservable ()
				.Where (a => Input.GetMouseButtonDown (0))
				.Subscribe (a => {
					// The Canvas is found by name on each click and serves as the parent and the
					// camera source.
					var can = GameObject.Find("Canvas");
					var obj = Instantiate (Resources.Load<GameObject>("Screen/Common/TapEffect"));

					obj.transform.SetParent(can.transform, false);

					var mousePos = Input.mousePosition;
					Vector3 objectPos = new Vector3 (mousePos.x - 0, Input.mousePosition.y - 0, 0);// マウスの位置をVec3に格納
					CodexUtil.DLog(objectPos.ToString());

					RectTransform objRect = obj.GetComponent<RectTransform>(); // 画像のRectTransform取得
					Vector2 localVec = Vector2.zero; // ローカル座標格納用
					// Converts the screen point into this RectTransform's local space using the
					// canvas's world camera.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.GetComponent<RectTransform>(), objectPos, can.GetComponent<Canvas>().worldCamera, out localVec); //マウスのスクリーン座標をキャンバス上の座標に変換
					CodexUtil.DLog(localVec.ToString());
					// A fixed offset is added to the local point before it becomes the anchored
					// position.
					objRect.anchoredPosition = localVec + new Vector2(568,320);

				});
			
			var row = 0;
			// Each child of "Panel" is treated as a row, and its children are checked for Buttons.
			foreach (var y in this.gameObject.transform.FindChild("Panel")) {
				var child = y as Transform;
				var column = 0;
				foreach (var x in child) {

					// Buttonがあったらアタッチできる
					var btn = (x as Transform).GetComponent<Button> ();
					if (btn != null) {
						// Clicks are dispatched by button name; names with no matching branch, and
						// StartStage and ChangeBattle, only log the name.
						btn
							.OnClickAsObservable()
							.Subscribe(a => {
								if( btn.name == "BonusBattle") {

									// ぼーなすバトル演出

									CreateBonusEffect();




								} else if( btn.name == "StartStage") {
								CodexUtil.DLog("ぼったんくりっｋす" + btn.name);
								}
								else if( btn.name == "ChangeBattle") {
								CodexUtil.DLog("ぼったんくりっｋす" + btn.name);
								}
								else if( btn.name == "BossBattle") {

									CreateBossAppearEffect();
								}
								else if( btn.name == "BossBattlePart2") {
									CreateBossChangeEffect();
								}
								else if( btn.name == "PlayerTurnView") {
									CreatePlayerTurnEffect();
								}
								else if( btn.name == "YouLose") {
									CreateLoseEffect();
								}
								else if( btn.name == "GameOver") {
									CreateGameOverEffect();
								}
								else if( btn.name == "StageClear") {
									CreateStageClearEffect();
								}
								else if( btn.name == "Tap") {
									CreateDelayEffect();
								}
								else {
									CodexUtil.DLog("ぼったんくりっｋす" + btn.name);
								}
							});
						column++;
					}
				}
				row++;
			}
		}
		
	}
}
