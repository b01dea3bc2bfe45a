/*
 * Cycles battle speed through three steps with a button and applies each step as Time.timeScale.
 * Start builds activeSpeedUpRP from button clicks and subscribes to it. The subscriber swaps the
 * sprite, saves the step and sets the time scale. Start then seeds the property from the saved
 * preference, so the stored speed applies at once.
 */
using Codex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
public class SpeedChangeButton : Object2D
{
	[SerializeField] UnityEngine.Sprite offImage;
	[SerializeField] UnityEngine.Sprite onImage;
	[SerializeField] UnityEngine.Sprite x1Image;
	[SerializeField] UnityEngine.Sprite x2Image;
	[SerializeField] UnityEngine.Sprite x4Image;
	[SerializeField] Button spupButton;

	/// <summary>
	/// Current speed step: 0, 1 or 2, matching the x1, x2 and x4 images.
	/// </summary>
	[SerializeField] int speedup = 0;

	public static float TIME_SCALSE_X1 = 1.2f;
	public static float TIME_SCALSE_X2 = 2.4f; 
	/// <summary>
	/// Reads battle_timescale_x4 from the Sd_define row with id 1 as a percentage, so 320 gives
	/// 3.2. With no row it logs an error and returns 3.2.
	/// </summary>
	public static float TIME_SCALSE_X4 
	{
		get{
			var sd_define = DatapoolFinderEx.findById<Datapool.Staticdata.Sd_define,int>(DATAPOOL.ROOT.Sd_define,1);
			if(sd_define != null)
			{
				var sd_define_value = sd_define.battle_timescale_x4;
				return sd_define_value / 100f; 
			}
			CodexUtil.ELog("get battle_timescale_x4 error.");
			return 3.2f;
		}
	} 

	protected override IEnumerator Start()
	{
		// スピードアップ
		BattlePlayer.Instance.battleData.activeSpeedUpRP = spupButton.OnClickAsObservable().Select(_ => {
			// Each click advances the step and wraps around: 0→1→2→0.
			speedup++;
			if(2 < speedup)
			{
				speedup = 0;
			}

			return speedup;
		}).ToReactiveProperty();

		BattlePlayer.Instance.battleData.activeSpeedUpRP.Subscribe(speed =>{
			speedup = speed;
			PlayerPrefsData.BattleSpeedUp = speed;

			UnityEngine.Sprite img = x1Image;
			float timescale = TIME_SCALSE_X1; 

			// A value outside 0–2 matches no case, so it keeps the x1 image and scale while still
			// being saved.
			switch(speed)
			{
				case 0:
					img = x1Image;
					timescale = TIME_SCALSE_X1;
					AssetBundleDownloader.GetDownLoader().IsForceDisableAyncAssetLoad = false;
					break;

				case 1:
					img = x2Image;
					timescale = TIME_SCALSE_X2;
					AssetBundleDownloader.GetDownLoader().IsForceDisableAyncAssetLoad = false;
					break;

				case 2:
					img = x4Image;
					timescale = TIME_SCALSE_X4;
					// The top speed forces asynchronous asset loading off, and the two slower
					// steps turn it back on.
					AssetBundleDownloader.GetDownLoader().IsForceDisableAyncAssetLoad = true;
					break;
			}

			CodexUtil.DLogOnDebugClient("TimeScale=" + timescale);
			spupButton.image.sprite = img;
			ChangeTimeScale(timescale);

		}).AddTo(this);

		// Pushing the saved step into the property applies its sprite and time scale through the
		// subscription above.
		BattlePlayer.Instance.battleData.activeSpeedUpRP.Value = PlayerPrefsData.BattleSpeedUp;

		yield break;

	}
		
	private void ChangeTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
		var logText = "ChangeTimeScale ="+Time.timeScale;
		CodexUtil.WLog(logText.Color(Color.yellow));
	}

}
}
