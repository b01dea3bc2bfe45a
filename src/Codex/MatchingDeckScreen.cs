/*
 * Deck-select screen for a player hosting a match. The sortie button follows the deck screen's
 * validity stream. A click marks this player as room owner, saves the snapped deck index and
 * pushes screen 44. The chain takes one click per subscription and resubscribes after each
 * completion until destroyed.
 */
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.SceneManagement;

using System.Linq;

using UniRx;
using UnityEngine.UI;
using System;
namespace Codex
{
	public class MatchingDeckScreen : MonoBehaviour
	{
		[SerializeField]
		private Button sortieButton;

		[SerializeField]
		private Image titleImage;

		[SerializeField]
		private Sprite titleSprite;

		[SerializeField]
		private Material titlemask;

		[SerializeField]
		private ScrollRectSnap scrollRect;

		[SerializeField]
		private Button npcJoinButton;

		void Start()
		{
			//決定ボタン活性
			GetComponent<GuardianDeckScreen>()
			.DeckOkAsObservalbe()
			.Subscribe(v =>
			{
				sortieButton.interactable = v;
			})
			.AddTo(this);
			//決定ボタンへ
			sortieButton.OnClickAsObservableOnce()
			.SelectMany(_ =>
			{
				//マッチングセッティングを親である事に
				DATAPOOL.ROOT.matchSetting.roomOwner = true;
				DATAPOOL.ROOT.matchSetting.deckIndex = scrollRect.hIndex.Value;
				return SingletonBase<ScreenManager>.Instance.PushScreen(44);
			})
			.RepeatUntilDestroy(this)
			.Subscribe()
			.AddTo(this);
		}

		public void SetActive()
		{
			this.enabled = true;
			titleImage.sprite = titleSprite;
			titleImage.material = titlemask;
			titleImage.SetNativeSize();
			sortieButton.gameObject.SetActive(true);
			//npcフラグリセット
			TemporarilySaved.isNpcJoin = false;
			// The NPC-join flag is cleared on each activation. The NPC join button is shown only
			// for rooms without a password and is not hidden here.
			if (DATAPOOL.ROOT.matchSetting.needPassword == 0)
				//パスワード無しならnpcJoinボタンを表示
				npcJoinButton.gameObject.SetActive(true);
		}
	}
}
