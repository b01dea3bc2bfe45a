/*
 * Shows one shop_sell row as a purchasable cell and starts the store purchase for it when its
 * button is pressed. CreateAsObservable fills the texts, loads the icon from the NormalItem sprite
 * sheet and stores the row in selfData. The click handlers read selfData, so Create must finish
 * before a purchase starts. Start wires up the purchase flow: it waits for PurchaseManager's
 * completion result and, on success, shows a pack result dialog for rows that grant items.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using Datapool;
using Staticdata = Datapool.Staticdata;
using DOTweenAnimation = DG.Tweening.DOTweenAnimation;

namespace Codex.shop {
	public class ShopItemCell : Object2D {
		[SerializeField]
		private Text NameText;// ショップNAME
		[SerializeField]
		private Text DetailText;
		[SerializeField]
		private Text PriceText;// ショップPRISE
		[SerializeField]
		private Image Icon;// ショップアイコン
		[SerializeField]
		private Button PurchaseButton;

		/// <summary>
		/// Row shown by this cell, null until Create runs; OnClickAsObservable and the purchase
		/// flow both read it at click time.
		/// </summary>
		private Staticdata.Shop_sell selfData;

		/// <summary>
		/// クリックされた時にshopSellのObservableを返す
		/// </summary>
		/// <returns></returns>
		public IObservable<Staticdata.Shop_sell> OnClickAsObservable(){
			// Emits the row held at the moment of the click, not the one held at subscription
			// time.
			return PurchaseButton.OnClickAsObservable().Select(_ => selfData);
		}

		/// <summary>
		/// shop_sellに登録されているデータからCellを作成する
		/// </summary>
		/// <param name="sdShopData">shop_sellテーブルの１データ</param>
		/// <param name="price">価格</param>
		/// <param name="badge">バッジ画像</param>
		public IObservable<Unit> CreateAsObservable(Staticdata.Shop_sell sdShopData, string price, GameObject badge) {
			return Observable.FromCoroutine(() => Create(sdShopData, price, badge)).AsObservable();
		}

		/// <summary>
		/// 購入ボタンを無効化する
		/// </summary>
		public void SetPurchaseDisable() {
			// With the Button component disabled, it raises no clicks, so neither the purchase
			// flow nor OnClickAsObservable fires.
			PurchaseButton.enabled = false;
		}

		void Start() {
			// ThrottleFirst drops any further taps within half a second of the first, so a quick
			// double tap starts only one purchase.
			PurchaseButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(x =>
						   {
								// A connecting indicator is shown, and the completion listener is
								// subscribed before StartPurchaseItem runs.
								SingletonBase<ScreenManager>.Instance.ShowConnecting();
								SingletonBase<PurchaseManager>.Instance.OnCompletePurchaseObservable().Subscribe(result =>
								                              		{
								                              			switch( result ) {
								                              			case PurchaseManager.PurchaseResult.Sccess:
								                              				// Only Sccess results are handled; other results do
								                              				// nothing here.
								                              				if( selfData == null ) {
								                              					Debug.LogError("selfDataIsNull");
								                              					break;
								                              				}
								                              				
								                              				// The row is fetched again from DATAPOOL by ID
								                              				// instead of using selfData directly.
								                              				var datapoolItem = DATAPOOL.ROOT.Shop_sell.findById(selfData.ID);
								                              				
								                              				if( datapoolItem == null ) {
								                              					Debug.LogError("Purchased Item not Found. ShopSell ID:" + selfData.ID);
								                              					break;
								                              				}
								         
								                              				// The result dialog appears only when at least one
								                              				// granted item has both a nonzero type and a nonzero
								                              				// id.
								                              				bool isMessage = false;
								                              				if (datapoolItem.item != null) {
								                              					foreach (var item in datapoolItem.item) {
								                              						if( item.type != 0 && item.id != 0) {
								                              							isMessage = true;
								                              						}
								                              					}
								                              				}
								                              					
								                              				if( isMessage ) {
								                              					SingletonBase<ScreenManager>.Instance.ShowDialog("PackPurchaseResultDialog", datapoolItem, false).Subscribe().AddTo(gameObject);
																			}
																			
								                              				break;
								                              			}
								                              		}).AddTo(gameObject);
						
								// Takes the store detail of the first product whose id matches; if
								// none matches, details is null.
								string details = SingletonBase<PurchaseManager>.Instance.ProductDetailList.Where(p => p.ProductId == selfData.product_id).Select(p => p.StoreDetail).FirstOrDefault();
								Observable.FromCoroutine( () => SingletonBase<PurchaseManager>.Instance.StartPurchaseItem( selfData.product_id, details, true ) ).StartAsCoroutine();
						   }).AddTo(gameObject);
		}

		private IEnumerator Create(Staticdata.Shop_sell sdShopData, string price, GameObject badge) {
			// The icon stays hidden until its sprite is assigned after the sheet loads.
			Icon.enabled = false;
			selfData = sdShopData;
			NameText.text = selfData.Name();
			DetailText.text = selfData.Message();
			PriceText.text = price;
			// Outside the Japanese build, dots in the price get spaces around them, so "1.99"
			// becomes "1 . 99".
			if (!ApplicationManager.IsJpApp) {
				PriceText.text = PriceText.text.Replace(".", " . ");
			}

			yield return SpriteLoader.LoadSpriteSheet("NormalItem",this).StartAsCoroutine();
			Icon.sprite = SpriteLoader.loadSprite(selfData.icon);
			Icon.enabled = true;
			
			// Rows with is_badge == 1 get the given badge placed at offset (-420, 10).
			if( selfData.is_badge == 1 ) {
				gameObject.SetBagde(badge, new Vector2(-420, 10 ), 0,  "Badge");
			}
			
			yield break;
		}
    }
}
