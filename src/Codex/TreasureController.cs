/*
 * Shows a reward dialog. After loading the TreasureBox sprite sheet, it asks BattlePlayer for
 * rewards and stores the reply in resultInfo. It then fills _ItemLayer with one TreasureBoxItem
 * clone per drop. The close button dismisses the dialog.
 */
using System.Linq;
using jalraren.battle.v20150427;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using System;
using System.Collections;
using CharacterModel;
using Datapool;
using Datapool.Staticdata;

using SOLLEVEL;

namespace Codex
{
	public class TreasureController : ScreenBase
	{
		readonly ReactiveProperty<ResultInfo> resultInfo = new ReactiveProperty<ResultInfo>();

		[SerializeField] Button _Close;
		[SerializeField] GameObject _ItemLayer;
		[SerializeField] GameObject item;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield return SpriteLoader.LoadSpriteSheet("TreasureBox", this).StartAsCoroutine();
			
			// The template stays hidden; each clone is activated on its own below.
			item.SetActive(false);

			// Null values are skipped, and at most the first 10 drops are shown.
			this.resultInfo.AsObservable().Where(x => x != null).Select(x => x.dropped.Dropped().Take(10)).Subscribe(drops =>
			{
				foreach (var drop in drops)
				{
					var instance = _ItemLayer.Add(item, TransformCloneType.KeepOriginal).GetComponent<TreasureBoxItem>();
					
					instance.SetReward(drop);
					instance.SetActive(true);
				}
			}).AddTo(this);

			// The subscription is made before SendRewardRequest, so it is listening when the
			// request goes out.
			BattlePlayer.Instance.RewardGetAsObservable().Subscribe(info => resultInfo.Value = info).AddTo(this);
			BattlePlayer.Instance.SendRewardRequest();
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();

			this._Close.OnClickAsObservable().Subscribe(_ =>
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog();
			}).AddTo(this.gameObject);
		}
	}
}
