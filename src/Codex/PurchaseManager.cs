/*
 * Drives in-app purchases for the shop by combining store calls in daltalor.Purchase with server
 * calls in ObservableJRpc. LoadProductsList filters enabled shop rows from DATAPOOL, asks the
 * store for their details, and fills ProductDetailList. A purchase runs StartPurchaseItem (server
 * start), then PurchaseItemInternal (store purchase), then PurchaseResponseCallback, then
 * PurchaseCommit, which sends the receipt to the server and on success consumes the item and
 * reports analytics. Outcomes reach callers through two one-shot subjects, which must be requested
 * before a purchase begins for its result to be delivered.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using DG.Tweening;

namespace Codex {
	public class PurchaseManager: SingletonBase<PurchaseManager> {
		/// <summary>
		/// One purchasable product as shown in the shop: the store's detail string and its
		/// Shop_sell row, plus Yen, which is filled only in the JP app.
		/// </summary>
		public struct ProductDetail {
			public string ProductId;
			public string StoreDetail;
			public Datapool.Staticdata.Shop_sell ShopSell;
			public int Yen;
		}

		public enum PurchaseResult {
			Sccess
			, Failed
		}

		/// <summary>
		/// Cleared at the start of LoadProductsList and refilled by
		/// LoadProductsListResponseCallback on a successful detail load, so it is empty while
		/// loading.
		/// </summary>
		private List<ProductDetail> productDetailsList = new List<ProductDetail>();
		public List< ProductDetail > ProductDetailList {
			get { return productDetailsList; }
		}

		/// <summary>
		/// State from the last LoadProductsList: the requested product ids and the shop rows they
		/// came from, which the response callback reads to build ProductDetail entries.
		/// </summary>
		List<string> productIdsList = new List<string>();
		List<Datapool.Staticdata.Shop_sell> shopSellList = new List<Datapool.Staticdata.Shop_sell>();

		daltalor.Purchase purchase;

		/// <summary>
		/// Created lazily on request, it receives one Success or Failed followed by completion and
		/// is then set to null, so each purchase needs a fresh call to get a new stream.
		/// </summary>
		UniRx.Subject<PurchaseResult> purchase_CompleteWait;
		public IObservable<PurchaseResult> OnCompletePurchaseObservable() {
			return purchase_CompleteWait ?? (purchase_CompleteWait = new UniRx.Subject<PurchaseResult>() );
		}


		/// <summary>
		/// Emits once after PurchaseCommit finishes its server call, whatever that call's result,
		/// and is then reset to null in the same way as purchase_CompleteWait.
		/// </summary>
		UniRx.Subject<UniRx.Unit> purchaseCommitWait;
		public IObservable<UniRx.Unit> OnCommitPurchaseObservable() {
			return this.purchaseCommitWait ?? (purchaseCommitWait = new UniRx.Subject<UniRx.Unit>() );
		}


		/// <summary>
		/// When set, these static switches quit the application at fixed points in the purchase
		/// flow. Test1 quits one second after the detail load or the store purchase start. Test3
		/// quits after a store success on Android or inside the commit result on iOS.
		/// </summary>
		public static bool PurchaseErrorTest1;
		public static bool PurchaseErrorTest2;
		public static bool PurchaseErrorTest3;
		public static bool PurchaseErrorTest4;

		/// <summary>
		/// Keeps this manager across scene loads, so the subjects and the product list outlive
		/// screen changes.
		/// </summary>
		void Awake() {
			UnityEngine.Object.DontDestroyOnLoad(this );
		}


		// Use this for initialization
		void Start () {
			// The store component is added at runtime, while the calls below go through
			// daltalor.Purchase's static methods.
			purchase = gameObject.AddComponent<daltalor.Purchase>();
			DecimalTest();
		}

		/// <summary>
		/// Waits every frame while the detail state is Idle or Connecting and ends early on Error.
		/// The callback, not this coroutine, fills the product list.
		/// </summary>
		public IEnumerator LoadProductsList() {
			DebugLog("LoadProductsList");
			productDetailsList.Clear();

			var shopSells = DATAPOOL.ROOT.Shop_sell
				.Where( x => x.Value.is_enable == 1 && !string.IsNullOrEmpty(x.Value.product_id) )
				.Select( x => x.Value );
				
			productIdsList.Clear();
			shopSellList.Clear();
			// A row is kept only if it has is_enable 1, a product id, is_debug 0 and is_jp 0; any
			// other is_debug or is_jp value drops it.
			shopSellList = shopSells.Where( x => x.is_debug == 0 ).ToList();
			shopSellList = shopSellList.Where( x => x.is_jp == 0 ).ToList();
			productIdsList = shopSellList.Select( x => x.product_id ).ToList();


			daltalor.Purchase.StartDetailesList( this.productIdsList.ToArray(), LoadProductsListResponseCallback );

			yield return null;
			// Idle is treated the same as Connecting, so the loop exits only on another state such
			// as Success or Error.
			while(daltalor.Purchase.GetDetailesState () == daltalor.Purchase.enState.Idle ||
			      daltalor.Purchase.GetDetailesState () == daltalor.Purchase.enState.Connecting ) 
			{
				yield return null;
			}

			if( daltalor.Purchase.GetDetailesState () == daltalor.Purchase.enState.Error ) {
				Debug.LogError ("Purchase.enState.Error");
				yield break;
			}

			if( PurchaseErrorTest1 ) {
				Observable.Timer( TimeSpan.FromSeconds(1) ).Subscribe((_) => {
					UnityEngine.Application.Quit();
				}).AddTo( this.gameObject );
			}
		}

		/// <summary>
		/// Store callback for the detail request. On Success it pairs each requested id with its
		/// Shop_sell row and the store's detail string. On NotAllowed, Error or Cancel it picks
		/// Dialogcommon row 27, 28 or 9, ends the store purchase, shows that dialog and reports
		/// Failed.
		/// </summary>
		private void LoadProductsListResponseCallback(daltalor.ResponsePurchase respons) {
			DebugLog("LoadProductsListResponseCallback " + respons.State.ToString());
			Datapool.Staticdata.Dialogcommon errorDialog = null;
			switch( respons.State ) {
			case daltalor.Purchase.enState.Success: 
				foreach(var id in this.productIdsList ) {
					var detail = new ProductDetail();

					if(string.IsNullOrEmpty(id) ) {
						CodexUtil.ELog("productIdIsNull");
						continue;
					}

					detail.ProductId = id;
					// FirstOrDefault leaves ShopSell at its default when no row matches the id.
					detail.ShopSell = this.shopSellList.FirstOrDefault(x => id.Equals(x.product_id));
					detail.StoreDetail = daltalor.Purchase.GetDetailes(id);

					if( ApplicationManager.IsJpApp) {
						detail.Yen = GetYen( detail.ProductId );
					}

					this.productDetailsList.Add(detail);

					var locale = daltalor.Purchase.GetDetailesPriceCurrencyCode( id );
					DebugLog("productId:" + id + " : " + detail.StoreDetail + " PriceCurrency : " + locale );
				}

				break;
			case daltalor.Purchase.enState.NotAllowed: 
				errorDialog = DatapoolFinderEx.findById( DATAPOOL.ROOT.Dialogcommon, 27 );
				break;
			case daltalor.Purchase.enState.Error: 
				errorDialog = DatapoolFinderEx.findById( DATAPOOL.ROOT.Dialogcommon, 28 );
				break;
			case daltalor.Purchase.enState.Cancel:
				errorDialog = DatapoolFinderEx.findById( DATAPOOL.ROOT.Dialogcommon, 9 );
				break;
			}

			if(errorDialog != null) {
				daltalor.Purchase.EndPurchase();
				ObservableDialog.Create(errorDialog)
					.Subscribe(_ => {
					ScreenManager.Instance.CloseDialog(true);
				}).AddTo( this.gameObject );

				// errorDialog is non-null in this branch, so showDialog is false: subscribers get
				// Failed, and only the dialog opened above is shown.
				CallPurchaseCompleteFailed (errorDialog == null);
			}
		}

		/// <summary>
		/// On Android it first asks the store for already-owned item info, then returns whether the
		/// store reports an active purchase.
		/// </summary>
		public bool CheckInCompleteTransaction() {
			DebugLog("CheckInCompleteTransaction");

			if( Application.platform == RuntimePlatform.Android ) {
				daltalor.Purchase.AlreadyOwnedInfo();
			}

			return daltalor.Purchase.IsActive ();
		}

		/// <summary>
		/// Reloads the product list first so the pending product's details can be looked up, then
		/// resumes that product through StartPurchaseItem with a store purchase. Other platforms
		/// only reload.
		/// </summary>
		public IEnumerator RetryInCompleteTransaction() {
			yield return StartCoroutine( LoadProductsList() );

			if(Application.platform == RuntimePlatform.IPhonePlayer ) {
				yield return StartCoroutine(RetryInCompleteTransactionIOS());
			}
			else if(Application.platform == RuntimePlatform.Android ) {
				yield return StartCoroutine( RetryInCompleteTransactionAndroid());
			}
		}

		private IEnumerator RetryInCompleteTransactionIOS(){
			DebugLog("RetryInCompleteTransactionIOS");
			String productId = daltalor.Purchase.GetProductId ();
			DebugLog("Purchase.GetProductId " + productId);
			// A pending id missing from the list leaves details null, which GetPrice turns into 0
			// outside the JP app.
			var details = this.productDetailsList.Where( x => x.ProductId == productId ).Select(x => x.StoreDetail).FirstOrDefault();
			yield return StartCoroutine (StartPurchaseItem (productId, details, true));
		}

		private IEnumerator RetryInCompleteTransactionAndroid(){
			DebugLog("RetryInCompleteTransactionAndroid");
			String productId = daltalor.Purchase.GetProductId ();

			var details = this.productDetailsList.Where( x => x.ProductId == productId ).Select(x => x.StoreDetail).FirstOrDefault();

			yield return StartCoroutine( StartPurchaseItem( productId, details, true));
		}

		/// <summary>
		/// Starts a purchase on the server with either the yen price (JP app) or the store price
		/// and currency code, then starts the store purchase if withStorePurchase is true. A server
		/// error hides the connecting indicator and reports Failed with a dialog chosen from the
		/// error message.
		/// </summary>
		public IEnumerator StartPurchaseItem(string productId, string productDetails, bool withStorePurchase) {
			if(this.purchase_CompleteWait == null) {
				CodexUtil.ELog("purchaseWait is null. ");
			}


			DebugLog("PurchaseItem " + productId);




			// yen stays 0 outside the JP app, while price and priceLocale stay empty inside it, so
			// the server call gets only one kind of price.
			short yen = 0;
			decimal price = new decimal(0);
			string priceLocale = string.Empty;
			if( ApplicationManager.IsJpApp ) {
				yen = GetYen( productId );
			}
			else {
				price = GetPrice( productDetails );
				priceLocale = daltalor.Purchase.GetDetailesPriceCurrencyCode( productId );
			}

			DebugLog("yen " + yen);
			DebugLog("price " + price);
			DebugLog("priceLocale " + priceLocale);

			// Passed to the server call, this reports Failed with the default dialog and ends the
			// store purchase.
			System.Action cancelAction = () => {
				CallPurchaseCompleteFailed (true);
				DebugLog("Cancel Purchase");
				daltalor.Purchase.EndPurchase();
			};


			yield return ObservableJRpc.PurchaseItemStart(yen, price, priceLocale, productId, productDetails, cancelAction)
				.StartAsCoroutine((onResult) => {
					if( withStorePurchase ) {
						// Runs the store step as its own coroutine, so this coroutine does not
						// wait for the store result.
						Observable.FromCoroutine( () => PurchaseItemInternal(productId)).StartAsCoroutine();
					}
				},(onError) => {
					ScreenManager.Instance.HideConnecting();
					// "rc_purchase_limit" picks Dialogcommon id 72, "rc_buylimit" picks 73, and
					// any other message picks 25.
					CallPurchaseCompleteFailed(true, onError.Message == "rc_purchase_limit" ? 72 : onError.Message == "rc_buylimit" ? 73 : 25);
					UnityEngine.Debug.LogException(onError);
				});
		}

		/// <summary>
		/// The store result arrives in PurchaseResponseCallback. An empty id reports Failed at once
		/// without touching the store.
		/// </summary>
		private IEnumerator PurchaseItemInternal(string productId) {
			if( string.IsNullOrEmpty(productId) ) {
				CodexUtil.ELog("ProductId Error");
				CallPurchaseCompleteFailed(true);
				yield break;
			}
			
			ScreenManager.Instance.ShowConnecting();
			DebugLog("Purchase.StartPurchase " + productId);
			daltalor.Purchase.StartPurchase ( productId, PurchaseResponseCallback );

			if( PurchaseErrorTest1 ) {
				Observable.Timer( TimeSpan.FromSeconds(1) ).Subscribe((_) => {
					UnityEngine.Application.Quit();
				}).AddTo( this.gameObject );
			}
		}

		/// <summary>
		/// Success hands the receipt and transaction id to PurchaseCommit. NotAllowed, Error,
		/// Cancel and Idle end the store purchase and report Failed with the default dialog, while
		/// other states do nothing here.
		/// </summary>
		private void PurchaseResponseCallback(daltalor.ResponsePurchase respons) {
			DebugLog("PurchaseResponseCallback " + respons.State.ToString());
			ScreenManager.Instance.HideConnecting();
			bool showDialog = false;
			switch( respons.State ) {
			case daltalor.Purchase.enState.Success: 
				// transactionIdForIOS is read on every platform, but only the iOS commit uses it.
				string receipt 			 = daltalor.Purchase.GetReceipt ();
				string transactionIdForIOS = daltalor.Purchase.GetTransactionId ();

				if( Application.platform == RuntimePlatform.Android ) {
					if( PurchaseErrorTest3 ) {
						UnityEngine.Application.Quit();
					}
				}

				StartCoroutine( PurchaseCommit( receipt, transactionIdForIOS ) );
				break;
			case daltalor.Purchase.enState.NotAllowed: 
				DebugLog( "Purchase.enState.NotAllowed" );
				showDialog = true;
				break;
			case daltalor.Purchase.enState.Error: 
				DebugLog( "Purchase.enState.Error" );
				showDialog = true;
				break;
			case daltalor.Purchase.enState.Cancel:
				DebugLog( "Purchase.enState.Cancel" );
				showDialog = true;
				break;
			case daltalor.Purchase.enState.Idle:
				DebugLog( "Purchase.enState.Idle" );
				showDialog = true;
				break;
			}

			if(showDialog) {
				DebugLog("errorDialog != null" );
				daltalor.Purchase.EndPurchase();
				CallPurchaseCompleteFailed(showDialog);
			}
		}

		/// <summary>
		/// Emits Success and completes the subject only if a caller requested it; otherwise the
		/// result is dropped.
		/// </summary>
		private void CallPurchaseCompleteSuccess() {
			DebugLog("CallPurchaseCompleteSuccess");
			if( this.purchase_CompleteWait != null) {
				this.purchase_CompleteWait.OnNext(PurchaseResult.Sccess);
				this.purchase_CompleteWait.OnCompleted();
				this.purchase_CompleteWait = null;
			}
		}

		/// <summary>
		/// Shows Dialogcommon row dialogId when showDialog is true and the row exists, then emits
		/// Failed to a waiting subject. The default of 25 is used by every caller except the server
		/// error in StartPurchaseItem.
		/// </summary>
		private void CallPurchaseCompleteFailed(bool showDialog, int dialogId = 25) {
			DebugLog("CallPurchaseCompleteFailed " + dialogId);
			var errorDialog = DatapoolFinderEx.findById( DATAPOOL.ROOT.Dialogcommon, dialogId);
			if( showDialog && errorDialog != null) {
				ObservableDialog.Create(errorDialog)
					.Subscribe(_ => {
					ScreenManager.Instance.CloseDialog(false);
				}).AddTo( this.gameObject );
			}

			if(this.purchase_CompleteWait != null) {
				this.purchase_CompleteWait.OnNext(PurchaseResult.Failed);
				this.purchase_CompleteWait.OnCompleted();
				this.purchase_CompleteWait = null;
			}
		}

		/// <summary>
		/// Sends the store receipt to the server, tagged with DATAPOOL's bridgeTransId, with the
		/// signature on Android or the transaction id on iOS. On a commit error that
		/// IsPurchaseFailed accepts, it consumes and ends the store purchase but reports nothing to
		/// purchase_CompleteWait. purchaseCommitWait fires afterwards in every case, and other
		/// platforms skip the server call.
		/// </summary>
		private IEnumerator PurchaseCommit(string receipt, string transactionIdForIOS) {
			DebugLog("PurchaseCommit");

			int bridgeTransId = DATAPOOL.ROOT.bridgeTransId;

			DebugLog ("Receipt Output");
			DebugLog (receipt);
			DebugLog ("BridgeTransId" + bridgeTransId);

			// The server call runs this after a successful commit: it consumes and ends the store
			// purchase, sends analytics events, then reports Success.
			System.Action onCommitResult = () => {
				if( Application.platform == RuntimePlatform.IPhonePlayer && PurchaseErrorTest3 ) {
					UnityEngine.Application.Quit();
				}

				String productId = daltalor.Purchase.GetProductId ();
				DebugLog("Purchase.GetProductId () = " + productId);
				DebugLog("Purchase.CounmeAsync()");

				daltalor.Purchase.CounmeAsync();
				DebugLog("Purchase.EndPurchase()");

				daltalor.Purchase.EndPurchase();
				
				
				var productDetailes = daltalor.Purchase.GetDetailes (productId);
				var priceCurrencyCode = daltalor.Purchase.GetDetailesPriceCurrencyCode (productId);
				var price = DATAPOOL.ROOT.locale_price;
				
				/// @SEE_FoxAnalytics
				SingletonBase<FoxSDKManager>.Instance.SendLtvPurchase (8539, productId, priceCurrencyCode, price);
				
				string itemId = null;
				var itemName = String.Empty;
				// locale_price comes from DATAPOOL, not from the store details, and must parse as
				// a double in the current culture or double.Parse throws.
				var salesPrice = double.Parse(price);
				DebugLog("price = " + salesPrice);
				var count = 1;
				var shopSell = DATAPOOL.ROOT.Shop_sell
					.Where(x => x.Value.is_enable == 1 && x.Value.product_id == productId)
					.FirstOrDefault();
				// FirstOrDefault returns a default pair when no enabled row matches, so the event
				// gets a null itemId and an empty itemName.
				if( !shopSell.Equals(default(KeyValuePair<string, Datapool.Staticdata.Shop_sell>)) ) {
					itemId = shopSell.Value.ID.ToString();
					itemName = shopSell.Value.coinName;
				}
				SingletonBase<FoxSDKManager>.Instance.SendEventPurchase(
					itemId, productId, itemName, salesPrice, count, priceCurrencyCode);
				
				CallPurchaseCompleteSuccess();
			};

			if (Application.platform == RuntimePlatform.Android) {
				string signature = daltalor.Purchase.GetSignature ();
				DebugLog ("Signature Output");
				DebugLog (signature);
				yield return ObservableJRpc.PurchaseItemCommitAndroid (bridgeTransId, receipt, signature, 
				        onCommitResult)
					.StartAsCoroutine (
						onResult => {},
						error => {
							if( IsPurchaseFailed (error.Message)) {
								daltalor.Purchase.CounmeAsync();
								DebugLog ("Purchase.CounmeAsync Done.");
								daltalor.Purchase.EndPurchase();
								DebugLog ("Purchase.EndPurchase Done.");
							}
						});
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				yield return ObservableJRpc.PurchaseItemCommitIOS (bridgeTransId, receipt, transactionIdForIOS,
						onCommitResult)
					.StartAsCoroutine (onResult => {},
						error => {
							if( IsPurchaseFailed (error.Message)) {
								daltalor.Purchase.CounmeAsync();
								DebugLog ("Purchase.CounmeAsync Done.");
								daltalor.Purchase.EndPurchase();
								Debug.LogError ("Purchase.EndPurchase Done." + error.Message);
							}
						});
			}

			if(this.purchaseCommitWait != null) {
				this.purchaseCommitWait.OnNext( Unit.Default );
				this.purchaseCommitWait.OnCompleted();
				this.purchaseCommitWait = null;
			}
		}

		/// <summary>
		/// True only for the four listed codes, and the commit error handlers then consume and end
		/// the store purchase. Any other code leaves the purchase open.
		/// </summary>
		private bool IsPurchaseFailed(string error_code) {
			bool IsPurchaseFailed = false;
			DebugLog ("IsPurchaseFailed " + error_code);
			switch (error_code) {
			case "rc_purchase_already_committed_ios7and_over":
			case "rc_purchase_already_committed":
			case "rc_purchase_param_error":
			case "rc_buylimit": {
				IsPurchaseFailed = true;
				break;
			}
			default:
				IsPurchaseFailed = false;
				break;
			}
			return IsPurchaseFailed;
		}

		/// <summary>
		/// Looks up an enabled row by product id and returns price[0] on Android or price[1] on
		/// iOS, cast to short. An empty id, no matching row or another platform gives 0.
		/// </summary>
		private short GetYen(string productId) {
			if(string.IsNullOrEmpty( productId ) ) {
				Debug.LogError("productId is Empty.");
				return 0;
			}

			var item = DATAPOOL.ROOT.Shop_sell
				.Where( x => x.Value.is_enable == 1)
				.FirstOrDefault( x => productId.Equals( x.Value.product_id ));

			if(item.Value != null) {
				if( Application.platform == RuntimePlatform.Android ) {
					return (short)item.Value.price[0];
				}
				else if( Application.platform == RuntimePlatform.IPhonePlayer ) {
					return (short)item.Value.price[1];
				}
				else {
					Debug.LogError("Unkown Platform " + Application.platform);
					return 0;
				}
			}
			else {
				Debug.LogError("product_id not found." + productId);
				return 0;
			}
		}

		/// <summary>
		/// Takes the first run of digits and commas in the detail string, with an optional
		/// fraction, and parses it as decimal. For example, "$0.99" matches "0.99" giving 0.99, and
		/// "99.99€" gives 99.99. Empty details give 0, and a caught parse failure reports Failed
		/// and gives 0.
		/// </summary>
		private decimal GetPrice(string productDetails) {
			try {
				if(string.IsNullOrEmpty( productDetails)) {
					CodexUtil.ELog("DetailsIsEmpty.");
					return new decimal(0);
				}

				DebugLog("GetPrice " + productDetails);

				var regex = "[\\d,]+(\\.\\d+)?";
				// With no match Value is an empty string, which decimal.Parse rejects.
				string price = Regex.Match(productDetails, regex).Value;
				var ret = decimal.Parse(price);
				
				return ret;
			}
			catch(ExceptionBase e) {
				Debug.LogException(e);
				
				CallPurchaseCompleteFailed(true);
				
				return new decimal(0);
			}
		}

		/// <summary>
		/// Runs the price regex and decimal.Parse on fixed samples from Start, so a sample that
		/// fails to parse in the current culture throws there.
		/// </summary>
		private static void DecimalTest() {
			var regex = "[\\d,]+(\\.\\d+)?";
			string price = Regex.Match("\\1,000", regex).Value;
			decimal ret = decimal.Parse(price);
			
			price = Regex.Match("$0.99", regex).Value;
			ret = decimal.Parse(price);
			price = Regex.Match("99.99€", regex).Value;
			ret = decimal.Parse(price);
		}

		/// <summary>
		/// Discards every message, so the DebugLog calls in this class produce no output.
		/// </summary>
		public void DebugLog (string msg)
		{
		}
	}
}
