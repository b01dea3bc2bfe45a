/*
 * One step cell in a skill series. It shows the rank and point requirements and a frame and step
 * image for its status, and turns clicks into follow-up flows. A learnable step opens a
 * confirmation dialog, sends the learning request, plays an effect and then emits once. A learned
 * step shows an info dialog and emits when it closes. A locked step emits nothing. The table cell
 * rebuilds the table on each emission.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Unity.Linq;


namespace Codex
{
	public class PlayerSkillStepView : Object2D
	{
		/// <summary>
		/// マスの背景画像(解放不可的なグレーアウト的な)
		/// </summary>
		[SerializeField]
		private Image disableWakeImage;

		/// <summary>
		/// マスの枠画像(解放可能な)
		/// </summary>
		[SerializeField]
		private Image enableWakuImage;
		
		/// <summary>
		/// マスの枠エフェクト画像(解放可能な)
		/// </summary>
		[SerializeField]
		private Image enableWakuDecoImage;

		/// <summary>
		/// マスの枠画像(解放済み枠)
		/// </summary>
		[SerializeField]
		private Image learnedWakuImage;
		/// <summary>
		/// Shown and hidden together with `learnedWakuImage`.
		/// </summary>
		[SerializeField]
		private Image learnedWakuEffectImage;


		/// <summary>
		/// 解放済みに表示
		/// </summary>
		[SerializeField]
		private Image learnedMarkImage;

		/// <summary>
		/// ステップ数の画像
		/// </summary>
		[SerializeField]
		private Image stepNumberImage;

		/// <summary>
		/// プレイヤースキル名
		/// </summary>
		[SerializeField]
		private Text stepNameText; 

		/// <summary>
		/// プレイヤースキル取得に必要なスキルポイント
		/// </summary>
		[SerializeField]
		private Text skillPointText; 

		/// <summary>
		/// プレイヤースキルリリースに必要なプレイヤーランク
		/// </summary>
		[SerializeField]
		private Text playerRankText;


		[SerializeField]
		private Button button;			// スキル取得ボタン

		[SerializeField]
		private PlayerSkillStep stepData;	//自身のデータ

		[SerializeField]
		private Image touchIgnoreView; // 演出時入力させない透過view

		/// <summary>
		/// The texts are set first, then the images follow the status the step data already holds.
		/// </summary>
		public void SetPlayerSkillstep (PlayerSkillStep data)
		{
			stepData = data;

			// 文字情報取得
			playerRankText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PLAYER_SKILL_A_07 , stepData.Rank());
			skillPointText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PLAYER_SKILL_A_08 , stepData.Point()); 
			stepNameText.text = data.EffectText();
			
			SetStepStatusView(stepData.stepStatus);
		}

		/// <summary>
		/// 現在のステータスを表示へ反映
		/// </summary>
		/// <param name="stepStutas">ステータス.</param>
		private void SetStepStatusView(PlayerSkillStepStatus stepStutas)
		{
			// Every case sets all six images, so a reused view keeps nothing from a previous
			// status. The sprite name comes from the step number: a learned step 2 loads
			// "m_step2_learning_already".
			switch (stepStutas)
			{
				//取得済み
				case PlayerSkillStepStatus.LEARNED :
					disableWakeImage.enabled = false;
					enableWakuImage.enabled = false;
					enableWakuDecoImage.enabled = false;
					learnedMarkImage.enabled = true;
					learnedWakuImage.enabled = true;
					learnedWakuEffectImage.enabled = true;
					stepNumberImage.sprite = SpriteLoader.loadSprite(string.Format("m_step{0}_learning_already", stepData.Step()));
					break;
				//取得可能
				case PlayerSkillStepStatus.CAN_LEARN :
					disableWakeImage.enabled = false;
					enableWakuImage.enabled = true;
					enableWakuDecoImage.enabled = true;
					learnedMarkImage.enabled = false;
					learnedWakuImage.enabled = false;
					learnedWakuEffectImage.enabled = false;
					stepNumberImage.sprite = SpriteLoader.loadSprite(string.Format("m_step{0}_learning_possible", stepData.Step()));
					break;
				//取得不可能
				case PlayerSkillStepStatus.CAN_NOT_LEARN :
					disableWakeImage.enabled = true;
					learnedMarkImage.enabled = false;
					learnedWakuImage.enabled = false;
					enableWakuImage.enabled = false;
					enableWakuDecoImage.enabled = false;
					learnedWakuEffectImage.enabled = false;
					stepNumberImage.sprite = SpriteLoader.loadSprite(string.Format("m_step{0}_disabled", stepData.Step()));
					break;
			}
		}

		/// <summary>
		/// ステップクリック時の処理
		/// </summary>
		/// <returns>The click step view.</returns>
		public IObservable<Unit> OnClickStepView ()
		{
			// The status is read at click time, not when subscribing, so a step marked learned in
			// memory opens the learned dialog on its next click.
			return button.OnClickAsObservable ().SelectMany (_ => {

				switch (this.stepData.stepStatus) {
					case PlayerSkillStepStatus.CAN_LEARN:
						return SkillGetCheckDialog ();
					case PlayerSkillStepStatus.LEARNED:
						return SkillLearnedDialog();
					default:
						return Observable.Empty<Unit>();
				}

			});
		}

		/// <summary>
		/// 取得可能の表示の場合の未取得クリック時、確認ダイアログを表示
		/// </summary>
		private IObservable<Unit> SkillGetCheckDialog ()
		{
			// The step data becomes the dialog's argument. After the dialog appears the tutorial
			// advances, then the flow waits for the OK/cancel answer.
			return SingletonBase<ScreenManager>.Instance.ShowDialog ("PlayerSkillGetDialog", this.stepData)
			.Do(_ => SingletonBase<TutorialController>.Instance.NextShow(true))
			.SelectMany (ndi => {
				return ndi.GetComponent<PlayerSkillGetDialog>().SkillGetCheckDialog();
			})
			.Where(b => b).SelectMany(b => {
				// The learning request goes by the static skill ID. Input stays blocked only after
				// it answers and until the effect ends.
				return ObservableJRpc.PlayerSkillLearning(this.stepData.skillId())
				.SelectMany(_ => {
					touchIgnoreView.enabled = true;
					// Only the in-memory status changes here. The frame images switch when the
					// effect fires its callback.
					this.stepData.stepStatus = PlayerSkillStepStatus.LEARNED;
					return AssetLoader.loadPrefab("PlayerSkillEffect");
				})
				.SelectMany(prefab => {
					// The effect is added as a child of this view, and its end-of-animation
					// observable drives what follows.
					PlayerSkillEffect effect = this.gameObject.Add (prefab).GetComponent<PlayerSkillEffect> ();
					effect.onChangeSkillEffectAction = () =>  SetStepStatusView(PlayerSkillStepStatus.LEARNED);
					return effect.AnimationEndAsObservable();
				})
				.ForEachAsync( _ => 
				{
					touchIgnoreView.enabled = false;
				});

			});
					
		}


		private IObservable<Unit> SkillLearnedDialog()
		{
			// The dialog shows name, step and detail. It closes when its stream completes and
			// emits one unit, so viewing a learned step also rebuilds the table.
			return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.PLAYERSKILL_LEARNED,
										   this.stepData.Name(), this.stepData.Step(), this.stepData.DetailText())
			.ForEachAsync(_ => SingletonBase<ScreenManager>.Instance.CloseDialog());
		}
	}
}
