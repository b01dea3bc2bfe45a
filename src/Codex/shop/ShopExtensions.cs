/*
 * Gathers shop helpers for coin purchases. It reads the player's birth year-month and this month's
 * spend from DATAPOOL.ROOT.people_get to derive an age, a monthly purchase cap and display
 * strings. In the Japanese build, that age decides whether the coin shop opens directly, asks for
 * guardian consent first, or first asks for the player's age. Guardian consent is saved as a local
 * timestamp in PlayerPrefsData, and NeedGuardianPermission reads it back. It also looks up
 * shop_sell and functionitem rows, runs the coin-paid stamina refill dialogs and checks whether a
 * sale is within its time window.
 */
using UnityEngine;
using System;
using UniRx;
using Datapool;
using Staticdata = Datapool.Staticdata;
using DOTweenAnimation = DG.Tweening.DOTweenAnimation;

namespace Codex.shop {
	public static class ShopExtensions {
		public static string Name(this Staticdata.Shop_sell self){
			return self.coinName;
		}

		public static string Message(this Staticdata.Shop_sell self){
			return self.message;
		}
		
		/// <summary>
		/// Shop_sell id of the stamina refill entry; StaminaHealSeqence reads its coin price and
		/// request id from it.
		/// </summary>
		public const int SHOP_SELL_STAMINA = 11;
		public const int SHOP_SELL_BOX = 12;
		public const int ADD_BOX_NUM = 5;
		public const int ADD_GEAR_NUM = 5;
		
		public const int FUNCTION_ITEM_ADD_GUARDIAN_BOX = 3; // 助っ人BOX拡張
		public const int FUNCTION_ITEM_ADD_GEAR_BOX = 10; // ギアBOX拡張

		/// <summary>
		/// 現在の購入金額
		/// </summary>
		public static string PurchasePrice {
			// Fixed label text; it does not read any spend data.
			get {
				return "今月の購入額";
			}
		}

		/// <summary>
		/// 今月の購入金額上限
		/// </summary>
		public static int CurrentMonthChargeUpperLimit {
			// Maps age to a yen cap: under 16 gives 5000 and 16 to 19 gives 30000, while both an
			// unknown age (-1) and 20 or over give -1. For example, a player aged 17 gets 30000.
			get {
				var age = GetCurrentAge (DATAPOOL.ROOT.people_get.birthYearMonth);
				if (age == -1) {
					return -1;
				} else if( age < 16) {
					return 5000;
				} else if( age >= 16 && age <= 19) {
					return 30000;
				} else {
					return -1;
				}
			}
		}

		/// <summary>
		/// 現在の購入金額
		/// </summary>
		public static int CurrentMonthChageAmount{
			get {
				return DATAPOOL.ROOT.people_get.chargeMoneyThisMonth;
			}
		}

		/// <summary>
		/// ￥売り上げ額/上限額￥34,000
		/// </summary>
		public static string MaximumPrice {
			// Builds "spent/cap" with thousands separators, so age 15 with 1200 spent gives
			// "￥1,200/上限額￥5,000". It returns an empty string when the age is unknown or 20 and
			// over, which are the cases where the cap is -1.
			get {
				var age = GetCurrentAge (DATAPOOL.ROOT.people_get.birthYearMonth);
				var temp = String.Empty;
				if (age == -1) {
					return String.Empty;
				} else if( age < 16) {
					temp = String.Format("￥{0:#,0}/上限額￥{1:#,0}", CurrentMonthChageAmount, CurrentMonthChargeUpperLimit);
				} else if( age >= 16 && age <= 19) {
					temp = String.Format("￥{0:#,0}/上限額￥{1:#,0}", DATAPOOL.ROOT.people_get.chargeMoneyThisMonth, CurrentMonthChargeUpperLimit);
				} else {
					return String.Empty;
				}
				return temp;
			}
		}

		public static string PurchaseCoinNum{
			get{
				// Paid, free and total coin counts use the #,0 pattern, so 12345 shows as 12,345.
				return String.Format("{0:#,0}", DATAPOOL.ROOT.userdata.coin_paid);
			}
		}

		public static string FreeCoinNum{
			get{
				return String.Format("{0:#,0}", DATAPOOL.ROOT.userdata.coin_free);
			}
		}

		public static string SumCoinNum{
			get{
				return String.Format("{0:#,0}", UserData.Coin());
			}
		}

		public static string under16{
			get{
				// These cap labels carry the same amounts that CurrentMonthChargeUpperLimit
				// returns for each age band.
				return String.Format("月{0:#,0}円まで", 5000);
			}
		}
		public static string under19{
			get{
				return String.Format("月{0:#,0}円まで", 30000);
			}
		}
		public static string over20{
			get{
				return "制限なし";
			}
		}

		/// <summary>
		/// Utility Get Shop_sell by parameter id
		/// </summary>
		/// <returns>The shop_sell.</returns>
		///<param name="id">in db parameter</param>
		public static Staticdata.Shop_sell getShop_sell(int id) {
			return DATAPOOL.ROOT.Shop_sell.findById(id);
		}
		
		/// <summary>
		/// Utility Get Functionitem by parameter id
		/// </summary>
		/// <returns>The functionitem.</returns>
		///<param name="id">in db parameter</param>
		public static Staticdata.Functionitem getFunctionItem(int id) {
			return DATAPOOL.ROOT.Functionitem.findById(id);
		}
		
		/// <summary>
		/// Utility Get Shop_Sell by filter/"Staticdata.Shop_sell.Item[0].id" 
		/// </summary>
		/// <returns>ショップ売上情報</returns>
		/// <param name="functionId"><see cref="System.Int32"/></param>
		public static Staticdata.Shop_sell getShop_sell_ByFunctionId (int functionId) {
			// Returns the first entry, in the pool's enumeration order, whose first item id equals
			// functionId and whose is_jp flag matches the running build (1 for the Japanese app, 0
			// otherwise). Entries without items are skipped, and null means no entry matched.
			foreach ( var item in DATAPOOL.ROOT.Shop_sell) {
				if (item.Value.item == null) continue;
				if (item.Value.item [0] == null) continue;
				if (item.Value.item [0].id == functionId) {
					if( ApplicationManager.IsJpApp ) {
						if( item.Value.is_jp == 1 ) {
							return 	item.Value;
						}
					} else if( item.Value.is_jp == 0 ) {
						return 	item.Value;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// 保護者確認画面へ遷移
		/// </summary>
		public static void OpenParentsPermissionDialog (GameObject invoker) {
			// The subscription is tied to invoker, so it ends if that object is destroyed before a
			// button is pressed.
			ObservableDialog.Create ( CONSTPARAM.Dialogcommon.ENUM_ID.MINOR_CHECK ).Subscribe (btn => {
				if (btn == DialogButton.BUTTON_R) {
					// Consenting opens screen 57 and stores the current local time, which lets
					// NeedGuardianPermission return false until a full day has passed.
					SingletonBase<ScreenManager>.Instance.SetNextScreen(57).Subscribe().AddTo(invoker);
					PlayerPrefsData.GuardianPermissionTimeStamp = TimeUtils.GetLocalDate().ToString();
				} else if (btn == DialogButton.BUTTON_L) {
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
					ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.MINOR_ERROR).FirstOrDefault().StartAsCoroutine((x)=>{
						SingletonBase<ScreenManager>.Instance.CloseDialog(false);
					});
				} else if( btn == DialogButton.BUTTON_BACK ) {
					// The back button shows the same error dialog, but its first result is handled
					// five frames later.
					ObservableDialog.Create (CONSTPARAM.Dialogcommon.ENUM_ID.MINOR_ERROR).FirstOrDefault().DelayFrame(5).StartAsCoroutine((x)=>{
						SingletonBase<ScreenManager>.Instance.CloseDialog(false);
					});
				}
			}).AddTo(invoker);
		}

		/// <summary>
		/// 保護者に許可を取る必要があるかどうかを返す
		/// </summary>
		/// <returns><c>true</c>, if guardian permission was needed, <c>false</c> otherwise.</returns>
		public static bool NeedGuardianPermission() {
			// No stored consent means permission is always needed.
			if( String.IsNullOrEmpty(PlayerPrefsData.GuardianPermissionTimeStamp) ) return true;
			bool needPermission = true; // とりあえず必要なだけと仮定

			try {
				DateTime startDate = DateTime.Parse(PlayerPrefsData.GuardianPermissionTimeStamp);
				DateTime endDate = TimeUtils.GetLocalDate();
				// TimeSpan.Days counts whole days only. Consent given at 10:00 is still valid at
				// 09:00 the next day (23 hours, Days 0) and expires at 10:00.
				needPermission = ((endDate - startDate).Days >= 1); 
			} catch (Exception e) {
				Debug.LogError(e.Message);
				// An unparsable timestamp is logged and cleared, and needPermission stays true, so
				// consent is asked for again.
				PlayerPrefsData.GuardianPermissionTimeStamp = String.Empty;
			}

			return needPermission;
		}
		
		/// <summary>
		/// Only the Japanese build checks age. A known birth year-month sends a minor without fresh
		/// consent to the guardian dialog and everyone else to screen 57, and an unknown one loads
		/// the age input dialog. Other builds go straight to screen 57.
		/// </summary>
		public static void OpenCoinShopScreen (this GameObject invoker, int invokerScreenKey) {
			if (ApplicationManager.IsJpApp) {

				// 年齢を確認して未取得なら確認させる。
				if (DATAPOOL.ROOT.people_get != null && DATAPOOL.ROOT.people_get.birthYearMonth != null) {
					if (IsMinorAge (DATAPOOL.ROOT.people_get.birthYearMonth) && NeedGuardianPermission()) {
						OpenParentsPermissionDialog(invoker.gameObject);
					} else {
						// Touch input on the current screen is blocked while the transition runs
						// and unblocked when SetNextScreen emits.
						SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(true);
						SingletonBase<ScreenManager>.Instance.SetNextScreen(57/*モンストロメダル*/).Subscribe( _ => {
							SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(false);
						}).AddTo(invoker);
					}
				} else {
					// 入力ダイアログを出す
					if (invokerScreenKey == 56 /*メダルの購入画面*/) {
						// From screen 56 the age dialog is shown as is; from any other screen the
						// currently open dialog is closed first.
						AssetLoader.loadPrefab ("AgeCheckDialog").Subscribe (ageCheckDialog => {
							SingletonBase<ScreenManager>.Instance.ShowDialog (ageCheckDialog, null).Subscribe ().AddTo (invoker);
						}).AddTo (invoker);
					} else {
						AssetLoader.loadPrefab ("AgeCheckDialog").Subscribe (ageCheckDialog => {
							SingletonBase<ScreenManager>.Instance.CloseDialog(false);
							SingletonBase<ScreenManager>.Instance.ShowDialog (ageCheckDialog, null).Subscribe ().AddTo (invoker);
						}).AddTo (invoker);
					}

				}
			} else {
				SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(true);
				SingletonBase<ScreenManager>.Instance.SetNextScreen(57/*モンストロメダル*/).Subscribe( _ => {
					SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(false);
				}).AddTo(invoker);
			}
		}
		
		/// <summary>
		/// ショップ画面を開く
		/// </summary>
		/// <param name="invoker">Invoker.</param>
		public static void OpenShopScreen (GameObject invoker) {
			SingletonBase<ScreenManager>.Instance.SetNextScreen(56/*メダルの購入画面*/).Subscribe().AddTo(invoker);
		}
		
		/// <summary>
		/// 現在の年齢を返す（取得できない場合は-1）
		/// </summary>
		/// <param name="birthYearMonth">Birth year month.</param>
		public static int GetCurrentAge(string birthYearMonth) {
			int age;
			// Returns -1 whenever MinorAgeExtensions.TryGetAge fails for the given string and
			// today's local date.
			return MinorAgeExtensions.TryGetAge (birthYearMonth, TimeUtils.GetLocalDate (), out age) ? age : -1;
		}
		
		/// <summary>
		/// 未成年かどうかを返す
		/// </summary>
		/// <returns><c>true</c>, if minor age was ised, <c>false</c> otherwise.</returns>
		public static bool IsMinorAge (this string birthYearMonth) {
			// Outside the Japanese build nobody counts as a minor, which also skips the guardian
			// check in OpenCoinShopScreen.
			if( !ApplicationManager.IsJpApp )
			{
				return false;
			}
			
			
			int age = GetCurrentAge (birthYearMonth);
			// An unreadable birth value is logged and treated as not a minor.
			if (age == -1) {
				CodexUtil.ELog ("IsMinorAgeError " + birthYearMonth + " age:-1");
				return false;
			}
			// A minor here is anyone under 20, so age 19 gives true and 20 gives false. This band
			// covers both the under-16 and the 16-to-19 caps.
			return (age < 20);
		}
		
		//------------------------
		// スタミナ回復シーケンス
		//------------------------
		public static void StaminaHealSeqence (Action havecoinupdate, GameObject invoker, int invokerScreenKey) {
			// Full stamina only shows dialog 21. Otherwise the heal dialog is shown, and an "OK"
			// result spends the coin price of shop_sell 11 through UseCoinRequest.
			Staticdata.Shop_sell coinData = getShop_sell (SHOP_SELL_STAMINA);
					
			if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value >= SingletonBase<StaminaManager>.Instance.MaxStamina.Value) {
				Staticdata.Dialogcommon sdDialog = DATAPOOL.ROOT.Dialogcommon.findById(21);
				ObservableDialog.Create(sdDialog).StartAsCoroutine((x) => {
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				});

				return;
			}
			
			// After the early return this condition always holds; the check that matters is
			// repeated inside the callback.
			if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value < SingletonBase<StaminaManager>.Instance.MaxStamina.Value) {
				Staticdata.Dialogcommon sdDialog = null;
				SingletonBase<ScreenManager>.Instance.ShowDialog("StaminaHealDialog").SelectMany(go => go.GetComponent<StaminaHealDialog>().OnClickResult()).Where(result => result.Equals("OK")).Subscribe(_ => {
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
					
					// Stamina is checked again because it may have been refilled elsewhere while
					// the heal dialog was open. In that case dialog 21 is shown and no coins are
					// spent.
					if(SingletonBase<StaminaManager>.Instance.CurrentStamina.Value < SingletonBase<StaminaManager>.Instance.MaxStamina.Value) {
						// With enough coins, the server request runs, havecoinupdate is invoked if
						// given, and dialog 22 is shown. A failed request is only logged, with no
						// dialog.
						if (UserData.Coin() >= coinData.coin_use) {
							ObservableJRpc.UseCoinRequest(coinData.ID).StartAsCoroutine((end) => {

								if (havecoinupdate != null) {
									havecoinupdate();
								}
								// 回復完了を知らせメッセージ
								sdDialog = DATAPOOL.ROOT.Dialogcommon.findById(22);
								ObservableDialog.Create(sdDialog).StartAsCoroutine((x) => {
									SingletonBase<ScreenManager>.Instance.CloseDialog(false);
								});
							}, (ex)=>{
								CodexUtil.ELog(string.Format("スタミナ回復通信エラー[ex] : {0}",ex));
							});
						} else {
							// コンティニューを促すダイアログ
							sdDialog = DATAPOOL.ROOT.Dialogcommon.findById(16);
							// Having too few coins shows dialog 16 with the SHOP_A_04 text, and it
							// is closed with true rather than false.
							ObservableDialog.Create(sdDialog, TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.SHOP_A_04)).StartAsCoroutine((result) => {
								SingletonBase<ScreenManager>.Instance.CloseDialog(true);
							});
						}
					} else {
						// 回復完了メッセージが出てないけど回復した場合(他の場所でスタミナ回復処理した場合)
						sdDialog = DATAPOOL.ROOT.Dialogcommon.findById(21);
						ObservableDialog.Create(sdDialog).StartAsCoroutine((x) => {
							SingletonBase<ScreenManager>.Instance.CloseDialog(false);
						});
					}
				}).AddTo(invoker);
			}
			
		}


		/// <summary>
		/// 期間内かどうかを確認する
		/// </summary>
		/// <returns><c>true</c>, if  in sale period was  is, <c>false</c> otherwise.</returns>
		/// <param name="sell">Sell.</param>
		public static bool IsInSalePeriod(this Staticdata.Shop_sell sell) {

			var tmId = sell.tm_id;
			if( tmId == 0 ) return true; // データ無し => 期限制限なし
			
			// db情報を取得して、有効な場合はTRUEを返す。
			var time = DATAPOOL.ROOT.Timemanagement.findById(tmId);
			// Any result other than -1 from CheckEvent counts as inside the sale period.
			return TimeUtils.CheckEvent(time) != -1;
		}
	}
}
