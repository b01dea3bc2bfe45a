/*
 * Shows one battle reward on the clear screen. SetReward or SetRewardAsync sets the treasure box
 * sprite. For quest rewards it then fills in the reward at once; for other rewards it loads the
 * sound ID and enables the animator. OnEndAnime sets the texts and images for the reward and its
 * battle reward type, plays the sound, and fires onEndAnimSubject once, which SetRewardAsync waits
 * on.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// バトルクリア画面、報酬獲得演出管理
	/// </summary>
	public class BattleRewardObject : Object2D {
	
		/// <summary>
		/// ID handed to SePlayer both for the asynchronous load and for playback in OnEndAnime.
		/// </summary>
		const int SE_ID = 226;
		
		[SerializeField]
		private GameObject treasureBoxSitaji;

		[SerializeField]
		private Image treasureBox;

		[SerializeField]
		private Image rewardTypeImage ;

		[SerializeField]
		private Image itemImage ;

		[SerializeField]
		private Text nameText ;

		[SerializeField]
		private GameObject nameTextBase;

		[ReadOnly]
		[SerializeField]
		private BattleRewardData rewardData;
	
		[SerializeField]
		private UnityAnimationBase _animeBase;

		[SerializeField]
		private Text itemNumText;	

		/// <summary>
		/// Emits once and then completes in OnEndAnime, so later OnNext calls are ignored.
		/// </summary>
		private Subject<Unit> onEndAnimSubject = new Subject<Unit>();

		public IObservable<Unit> OnEndAnimSubject()
		{
			return onEndAnimSubject.AsObservable ();
		}

		public void SetReward(BattleRewardData reward)
		{	
			rewardData = reward;

			treasureBox.sprite = reward.TreasureBox (false);

			// Quest rewards skip the animator and are shown at once.
			if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST) {
			
				this.itemImage.enabled = true;
				OnEndAnime ();
				// Must come after OnEndAnime, which hides this object, so the quest path leaves it
				// visible.
				treasureBoxSitaji.SetActive (true);
			
			} else {
				// The animator is enabled only once the sound ID has loaded, and the subscription
				// is tied to this component's lifetime.
				SingletonBase<SePlayer>.Instance.LoadAsync (SE_ID).Subscribe (_ => {
					_animeBase.animator.enabled = true;
				}).AddTo (this);
			
			}
		}
		
		public IEnumerator SetRewardAsync(BattleRewardData reward)
		{	
			rewardData = reward;
	
			treasureBox.sprite = reward.TreasureBox (false);

			if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST) {				
				
				this.itemImage.enabled = true;
				OnEndAnime ();
				treasureBoxSitaji.SetActive (true);				
				
			} else {
			
				yield return SingletonBase<SePlayer>.Instance.LoadAsync (SE_ID).StartAsCoroutine();
				_animeBase.animator.enabled = true;
			
			}

			// On the quest path the subject has already completed, so a late subscriber gets
			// completion at once and the coroutine ends.
			yield return OnEndAnimSubject ().StartAsCoroutine();
		}		

		// 結果が出揃いアニメーションがおわった後に実行される処理
		private void OnEndAnime()
		{
			SingletonBase<SePlayer>.Instance.Play(SE_ID);
			treasureBoxSitaji.SetActive (false);
			nameText.text = rewardData.nameplate;

			rewardTypeImage.enabled = true;
			itemImage.sprite = rewardData.Sprite ();
			itemImage.material = rewardData.Material ();
			itemImage.enabled = true;

			// Only point rewards show a count.
			if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT) {

				this.itemNumText.enabled = true;
				this.itemNumText.text = rewardData.NumStr ();
			}


			switch (rewardData.battleRewardType) {
				
			case BattleRewardType.CLEAR:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji0");
				break;
			case BattleRewardType.DROP:
				// Drop rewards hide the type image that was enabled above, and a quest drop shows
				// its Name instead of the nameplate.
				rewardTypeImage.enabled =false;
				if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST) {
					nameText.text = rewardData.Name();
					nameTextBase.SetActive (true);
					nameTextBase.GetComponent<Image> ().sprite = SpriteLoader.loadSprite ("result_item_itemname_sitaji");
				}
				break;
			case BattleRewardType.FIRST_CLEAR:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji3");
				break;
			case BattleRewardType.HOST:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji4");
				nameTextBase.SetActive (true);
				nameText.text = rewardData.nameplate;
				break;
			case BattleRewardType.NO_CONTINE:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji2");
				break;
			case BattleRewardType.SPEED_CLEAR:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji1");
				break;
			case BattleRewardType.FIRST_SPEED_CLEAR:
				rewardTypeImage.sprite = SpriteLoader.loadSprite ("result_item_bonus_sitaji6");
				break;
				
			default:				
				CodexUtil.DLog("default = " + rewardData);
				break;
			}
			
			onEndAnimSubject.OnNext(Unit.Default);
			onEndAnimSubject.OnCompleted ();
		}
	}
}
