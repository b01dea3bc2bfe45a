using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SRPG;

namespace Codex
{
	/// <summary>
	/// Dialog with a single OK button and no initial request. Pressing OK asks ScreenManager for
	/// screen 50 through SetNextScreen, then closes the dialog for each value that call emits.
	/// </summary>
	public class GachaInfoUpdateDialog : ScreenBase
	{
		[SerializeField] private Button OkButton;
		
		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// スクリーン初期化前にしたい処理を書く
			
			OkButton.OnClickAsObservable ()
				.SelectMany (_ => SingletonBase<ScreenManager>.Instance.SetNextScreen (50))
					.Subscribe (_ => 
					{
						SingletonBase<ScreenManager>.Instance.CloseDialog();
					})
						.AddTo (gameObject);				
			yield break;
		}
		
		public override IEnumerator InitialRequestData()
		{
			// 初期APIリクエスト処理を書く(APIが無くても空のコルーチンは必要)
			yield break;
		}
		
	}
}
