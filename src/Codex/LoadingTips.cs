/*
 * Drives the loading screen's tip image, background and connecting/black-out overlays. Start
 * fetches the tip table synchronously if it is not loaded yet. SetTipsView(true) shows the view,
 * loading a tip only when none has been used. SetTipsView(false) loads a new tip and a random
 * background, then hides the view. LoadingTipsSprite picks a random use_type 1 tip absent from
 * TemporarilySaved.usedTips and records it, so tips rotate until all have appeared.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Datapool.Staticdata;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
	public class LoadingTips : Object2D
	{
		[SerializeField]
		private Image Tips;

		[SerializeField]
		private Image BG;

		[SerializeField]
		private GameObject connecting;

		[SerializeField]
		private GameObject loading;

		[SerializeField]
		private GameObject blackOutView;

		private void Start ()
		{
			// The table must exist before LoadingTipsSprite or LoadingBgSprite query
			// DATAPOOL.ROOT.Tipslist.
			if (DATAPOOL.ROOT.Tipslist == null) 
			{
				CodexUtil.DLog( string.Format( "Local json load :: TipsList" ) );

				DATAPOOL.ROOT.Tipslist = jsonrpc_client.requestJsonSync<Tipslist>("Tipslist");
			}
		}

		public void SetTipsView(bool isActive, bool isLocal) 
		{
			var canvasGroup = gameObject.GetComponent<CanvasGroup>();
			// The black-out overlay is hidden on every call; only SetBlackOutView turns it on.
			blackOutView.SetActive(false);

			if (isActive) 
			{
				// While showing, a new tip is loaded only when no tip has been recorded yet;
				// otherwise the current image stays.
				if (TemporarilySaved.usedTips.NullOrEmpty()) 
				{
					Tips.enabled = false;
					StartCoroutine(LoadingTipsSprite(isLocal));
				}
				canvasGroup.alpha =　1;
				canvasGroup.blocksRaycasts = true;
				return;
			}

			// These loads run while the view is transparent and lets raycasts through.
			StartCoroutine(LoadingTipsSprite(isLocal));
			LoadingBgSprite()
				.StartAsCoroutine(
					(img) =>
					{
						// Clears the previous sprite before assigning the newly loaded one, then
						// enables the image.
						if (BG.sprite != null) 
						{
							BG.sprite = null;
						}
						BG.sprite = img;
						BG.enabled = true;
					});
			
			canvasGroup.alpha =　0;
			canvasGroup.blocksRaycasts = false;
		}
			

		private int GetTipsNumber(int maxTipsNum)
		{
			// The integer Range excludes its maximum, giving 0..maxTipsNum-1; with maxTipsNum 0 it
			// returns 0.
			return UnityEngine.Random.Range(0, maxTipsNum);
		}

		private static Tipslist GetTipsData(List<Tipslist> unUsedTips, int tipsNum)
		{
			// Returns null instead of throwing for an out-of-range index, for example on an empty
			// list.
			return unUsedTips.ElementAtOrDefault(tipsNum);
		}

		private IEnumerator LoadingTipsSprite (bool isLocal) 
		{
			var unUsedTips = DATAPOOL.ROOT.Tipslist.Where(x => 
			{
				return (x.Value.use_type == 1); // use_typeが1のものだけを使用
			})
			.Where (x => !TemporarilySaved.usedTips.Any (id => id == x.Value.ID))
			.Select(x => x.Value).ToList();

			var tipsNum = unUsedTips.Count;
			// Once every use_type 1 tip has been used, the history is cleared and all of them
			// become candidates again.
			if (tipsNum == 0) 
			{
				TemporarilySaved.usedTips.Clear();
				unUsedTips = DATAPOOL.ROOT.Tipslist.Where(x => 
				{
					return (x.Value.use_type == 1); // use_typeが1のものだけを使用
				})
				.Select(x => x.Value).ToList();

				tipsNum = unUsedTips.Count;
			}

			var TipsNo = this.GetTipsNumber(tipsNum);
			var tipsData = GetTipsData(unUsedTips, TipsNo);

			if (tipsData == null) 
			{
				CodexUtil.ELog(string.Format("tipsData is Null. PickFirstElement"));
				tipsData = unUsedTips.FirstOrDefault();
			}

			// Local mode discards the earlier pick and chooses only among tips with isAssetBundle
			// 0, loaded from Resources. It also clears the history, so only this tip is recorded
			// afterwards.
			if (isLocal) 
			{
				TemporarilySaved.usedTips.Clear();
				var LocalTips = DATAPOOL.ROOT.Tipslist.Where(x => 
				{
					return (x.Value.use_type == 1); // use_typeが1のものだけを使用
				}).Where(x =>x.Value.isAssetBundle == 0).Select(x => x.Value).ToList();

				tipsNum = LocalTips.Count();
				TipsNo = this.GetTipsNumber(tipsNum);
				tipsData = LocalTips.ElementAtOrDefault( TipsNo );

				if (tipsData == null) 
				{
					CodexUtil.ELog(string.Format("tipsData is Null. PickFirstElement"));
					tipsData = LocalTips.FirstOrDefault();
				}

				yield return AssetLoader.fromRes<Texture2D>(string.Format("Tips/{0}", tipsData.sprite))
					.StartAsCoroutine(
						(x) => 
						{
							if (x != null)
							{
								Tips.sprite = x.CreateSprite();
								Tips.enabled = true;
							}
							else
							{
								CodexUtil.ELog (string.Format ("TipsLocalLoadError restart ::[errorID]{0}", tipsData.ID));
								Tips.enabled = false;
							}
						});
			} 
			else if (tipsData.isAssetBundle == 0) 
			{
				yield return AssetLoader.fromRes<Texture2D>(string.Format("Tips/{0}", tipsData.sprite))
					.StartAsCoroutine(
						(x) => 
						{
							if (x != null)
							{
								Tips.sprite = x.CreateSprite();
								Tips.enabled = true;
							}
							else
							{
								CodexUtil.ELog (string.Format ("TipsLocalLoadError restart ::[errorID]{0}", tipsData.ID));
								Tips.enabled = false;
								// A failed Resources load restarts the coroutine in local mode;
								// the local branch itself does not retry on failure.
								StartCoroutine(LoadingTipsSprite(true));
							}
						});
			}
			else 
			{
				// Asset-bundle tips are loaded as sprites from the "IMG/Tips/" path rather than
				// from Resources.
				yield return AssetLoader.loadSprite(string.Format("IMG/Tips/{0}", tipsData.sprite))
					.StartAsCoroutine(
						(sprite) => 
						{
							if (sprite != null)
							{
								Tips.sprite = sprite = sprite;
								Tips.enabled = true;
							}
							else
							{
								CodexUtil.ELog (string.Format ("TipsABLoadError restart ::[errorID]{0}", tipsData.ID));
								Tips.enabled = false;
								StartCoroutine(LoadingTipsSprite(true));
							}
						});
			}

			// Recorded only after the load coroutine has finished, whether it succeeded or not.
			TemporarilySaved.usedTips.Add (tipsData.ID);
		}

        public static IObservable<Sprite> LoadingBgSprite()
        {
			 // Backgrounds come from use_type 3 entries, which never enter the usedTips history,
			 // so the same one can repeat.
			 var unUsedTips = DATAPOOL.ROOT.Tipslist.Where(x => 
			 {
				 return (x.Value.use_type == 3); // use_typeが3のものだけ使用
			 })
        		.Select(x => x.Value).ToList();

			 var tipsNum =  unUsedTips.Count;
			 var TipsNo = UnityEngine.Random.Range(0, tipsNum);
			 var tipsData = unUsedTips.ElementAtOrDefault( TipsNo );

           return AssetLoader.fromRes<Texture2D>(string.Format("Tips/BG/{0}", tipsData.sprite)).Select(x => x.CreateSprite());
        }

        public void SetBlackOutView(bool isEnable)
        {
            blackOutView.SetActive(isEnable);
            // The connecting indicator is turned on whenever this is called, even when the
            // black-out is being disabled.
            this.ConnectingEnable (true);
        }

		public void ConnectingEnable (bool isEnable)
		{
			this.connecting.SetActive(isEnable);
		}
	}
}
