using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.ScreenManagement;
using Common.UI;
using CodexUI;
using UniRx;
using Unity.Linq;
using Datapool;


namespace Codex
{

	public class OtherCopyrightScreen : ScreenBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Text viewtext;
		[SerializeField]
		private GameObject textAddArea;
		[SerializeField]
		private RectTransform maskRect;
		public string screentype = string.Empty;
		private TextAsset textAsset;
		private List<Text> TextList = new List<Text>();

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var filename = string.Empty;

			switch (screentype)
			{
			case "Copyright":
				// Loaded with isResources true, so it comes from resources; the credits below come
				// from an asset bundle chosen by app region.
				filename = "Text/Copyright_Android";

				yield return LoadText(filename, true).StartAsCoroutine(obj => {
					textAsset = obj;
				});
				break;
			case "Credits":
				filename = (ApplicationManager.IsJpApp) ? "Text/Credits_JP.txt" : "Text/Credits_EN.txt";
				yield return LoadText(filename, false).StartAsCoroutine(obj => {
					textAsset = obj;
				});
				break;
			default:
				break;
			}


			// Only logs; SplitText still runs and returns early when the asset is null.
			if( textAsset == null || textAsset.text == null || textAsset.text == string.Empty){
				CodexUtil.ELog("CreditText Load Error");
			}

			SplitText(textAsset);
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();

			TextList.ForEach(go =>{
				var _layout = go.GetComponent<LayoutElement>();
				// Pins each block's layout height to its current rect height, so TextList must
				// already be filled by SplitText.
				_layout.preferredHeight = go.rectTransform.rect.height;
			});

			textAddArea.GetComponent<RectTransform>() 
	            .ObserveEveryValueChanged(x => x.anchoredPosition.y) 
	            .Subscribe(obj => {
	            	ChangeActiveCells();
            }).AddTo(gameObject);

			closeButton.OnClickAsObservable().Subscribe(_ => {
				SingletonBase<ScreenManager>.Instance.OnBackPressed();
			}).AddTo(gameObject);
		}

		private IObservable<TextAsset> LoadText(string assetName, bool isResources)
		{
			return (isResources) ? AssetLoader.fromRes<TextAsset>(assetName) : AssetLoader.fromAB<TextAsset>(assetName);
		}


		private void SplitText(TextAsset textAsset)
		{
			if( textAsset == null){
				return;
			}

			var list = textAsset.text.Split('\n').Chunk( 50 )
				.Select(x => x.Aggregate((a, b) => a + "\n" + b)) // 子要素を改行でつなげる
	            .Select(str =>{
		            var _text = textAddArea.Add( viewtext.gameObject ).GetComponent<Text>();
		            _text.text = str;
		            return _text;
	        }).ToList();

			TextList = list;
		}

		private void ChangeActiveCells(bool isLog = false)
		{
			var heightList = TextList.Select( x => x.rectTransform.rect.height ).ToList();
            var areaRect = textAddArea.GetComponent<RectTransform>();
            TextList.Indexed().ForEach( item => {
            	// Despite its name, myRect is this block's height, and cellHeight is the sum of
            	// heights up to and including it, i.e. its bottom edge. With heights 100, 100,
            	// 100, a 150 mask and scroll 120: block 0 fails (120 > 100), block 1 passes (120
            	// <= 200 and 270 >= 100).
            	var myRect = heightList.ElementAtOrDefault(item.Index);
            	var cellHeight = heightList.Take(item.Index + 1).Sum();

            	if( isLog ){
		        	CodexUtil.DLog( ("--------------------------------------------------------------".BI()).Color(Color.green));
	            	CodexUtil.DLog( ("[myRect]: " + myRect + ", [cellHeight]:" + cellHeight).BI().Color(Color.green));
	            	CodexUtil.DLog( ("[pos]" + areaRect.anchoredPosition.y + " , " + (areaRect.anchoredPosition.y + maskRect.rect.height) + " , " + cellHeight + " , " + (cellHeight + myRect)).BI().Color(Color.green));
					CodexUtil.DLog( ("[result]" + (areaRect.anchoredPosition.y <= cellHeight) + " , " + (areaRect.anchoredPosition.y >= cellHeight - myRect) + " , " + (areaRect.anchoredPosition.y + maskRect.rect.height <= cellHeight) + " , " + (areaRect.anchoredPosition.y + myRect >= cellHeight - myRect)).BI().Color(Color.green));
				}

            	if( areaRect.anchoredPosition.y <= cellHeight &&
            		areaRect.anchoredPosition.y + maskRect.rect.height >= cellHeight - myRect ){

            		item.Element.enabled = true;
				}else{
					item.Element.enabled = false;
				}

				// The last block stays enabled whatever the scroll position.
				if( item.Index == TextList.Count - 1){
					item.Element.enabled = true;
				}
			});
		}

        protected override void OnDestroy()
        {
			TextList.Clear();
			textAsset = null;
          	// Destroys the block copies that SplitText added.
          	textAddArea.Children().Destroy();
            base.OnDestroy();
        }
    }
}
