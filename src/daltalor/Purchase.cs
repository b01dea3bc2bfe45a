/*
 * Bridges in-app billing to a native Java class through static calls, and keeps one cached
 * purchase state in g_State. A Purchase component on a scene object becomes the single persistent
 * instance, because coroutines need a live MonoBehaviour to run. StartPurchase with a callback
 * starts the purchase, then polls GetState once per frame until it leaves Connecting, and passes
 * the final state to the callback. Callers then read the receipt, signature and product ID,
 * consume the item with CounmeAsync, and call EndPurchase to go back to Idle. StartDetailesList
 * follows the same pattern for price lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Codex;

namespace daltalor
{
/** レスポンス結果
 */
public class ResponsePurchase
{
	/// <summary>
	/// Starts as Idle, and both coroutines overwrite it with the final state before invoking the
	/// callback.
	/// </summary>
	public Purchase.enState  State = Purchase.enState.Idle;
}

/// <summary>
/// All billing calls are static and reach the Java class named by DaltalorConst.JAVA_CLASS_NAME;
/// the instance exists only to host coroutines.
/// </summary>
public class Purchase : MonoBehaviour
{
	/// <summary>
	/// 課金機能の状態を表す列挙。
	/// 必要最低限のエラー処理を反映。
	/// </summary>
	public enum enState
	{
		/// <summary>
		/// 待機。
		/// まだ何も始めていない状態。
		/// </summary>
		Idle = 0,
		/// <summary>
		/// ゲームからの要求により、課金が開始中の状態。
		/// </summary>
		Connecting,
		/// <summary>
		/// 課金と承認が完了した状態。
		/// 商品が購入されており、消費可能な状態。
		/// </summary>
		Success,
		/// <summary>
		/// エラー発生した状態。
		/// </summary>
		Error,
		/// <summary>
		/// ユーザーがキャンセルした状態。
		/// </summary>
		Cancel,
		/// <summary>
		/// iosのみ。
		/// </summary>
		NotAllowed,
		/// <summary>
		/// iosのみ。
		/// </summary>
		Deferred
	}


	//! 課金通知の処理コールバック.
	public delegate void ResponseCallback(ResponsePurchase response);


	/// <summary>
	/// Codes returned by GetRequestCode. Codes the switch in daltalorPurchaseGetState does not
	/// list, such as APP_INVALID or 2, leave g_State unchanged.
	/// </summary>
	private enum BILLING_RESPONSE
	{
		APP_INVALID = -1,
		RESULT_OK = 0,
		RESULT_USER_CANCELED = 1,
		RESULT_BILLING_UNAVAILABLE = 3,
		RESULT_ITEM_UNAVAILABLE = 4,
		RESULT_DEVELOPER_ERROR = 5,
		RESULT_ERROR = 6,
		RESULT_ITEM_ALREADY_OWNED = 7,
		RESULT_ITEM_NOT_OWNED = 8
	}

	private enum BILLENG
	{
      	NONE, 
      	REQUEST_PURCHASE,   
      	LISTENER_PURCHASE,  
      	REQUEST_CONSUME,    
      	LISTENER_CONSUME_SUCCESS, 
      	LISTENER_CONSUME_FAILED    
	}

	//! 課金インスタンスのステータス状態.
	static Purchase instPurchase;
	/// <summary>
	/// Shared cached state. Initialize, StartPurchase, EndPurchase, AlreadyOwnedInfo and each
	/// GetState poll write it, and IsActive reads it without calling into Java.
	/// </summary>
	static enState g_State = enState.Idle;

	/// <summary>
	/// The first Purchase to wake becomes the static instance and survives scene loads; any later
	/// one destroys its own GameObject.
	/// </summary>
	void Awake()
	{
		if (instPurchase == null){
			instPurchase = this;
			DontDestroyOnLoad(this);
		}

		if (this != instPurchase) {
			Destroy(gameObject);
			return;
		}
	}

	void Start()
	{
		//! initialize
		Initialize();
	}


	/**
	 * 有料課金を開始します。
	 * レスポンスはコールバックから取得できます。
	 *
	 * @param[in] productId プロダクトID
	 * @param[in] responseCB レスポンスのコールバック関数
	 *
	 * @return	none
	 */
	static public void StartPurchase(string productId, ResponseCallback responseCB)
	{
		// Needs instPurchase to be set, meaning some Purchase has already run Awake; before that
		// this dereferences null.
		instPurchase.StartCoroutine(instPurchase.corouExecute(productId, responseCB));
	}

	IEnumerator corouExecute(string productId, ResponseCallback responseCB)
	{
		StartPurchase(productId);
		// Each check calls Java GetRequestCode. A code the switch does not map leaves g_State at
		// Connecting, so polling continues on the next frame.
		while (GetState() == enState.Connecting)
		{
			yield return null;
		}

		ResponsePurchase response = new ResponsePurchase();
		response.State = GetState();

		// callback
		responseCB(response);

		yield return null;
	}


	static public void StartDetailesList( string [] productIds, ResponseCallback responseCB )
	{
		// Because GetDetailesState always reports Success, the coroutine reaches the callback
		// before its first yield, so the callback runs before this method returns.
		instPurchase.StartCoroutine(instPurchase.corouDetailesExecute(productIds, responseCB));
	}

	IEnumerator corouDetailesExecute(string [] productIds, ResponseCallback responseCB)
	{
		CreateDetailesList(productIds);
		// Never loops, since daltalorPurchaseGetDetailesState always returns Success.
		while (GetDetailesState() == enState.Connecting)
		{
			yield return null;
		}

		ResponsePurchase response = new ResponsePurchase();
		response.State = GetDetailesState();

		// callback
		responseCB(response);

		yield return null;
	}


	/**
	 * ライブラリを初期化します。
	 * このメソッドは終了するまでに、通信が入ることがあります。
	 * Androidの場合はbase64エンコードされた公開鍵を渡します。
	 *
	 * @return	none
	 */
	static public void Initialize()
	{
		// Passes the public key to Java CreateHelper and resets g_State to Idle; this runs from
		// Start on the kept instance.
		daltalorPurchaseInitialize();
	}

	/**
	 * ライブラリの終了処理。
	 * このメソッドは終了するまでに、通信が入ることがあります。
	 *
	 * @return	none
	 */
	static void terminate()
	{
		daltalorPurchaseTerminate();
	}


	/**
	 * 有料課金を開始します。
	 *
	 * @param[in] productId プロダクトID
	 *
	 * @return	none
	 */
	static public void StartPurchase(string productId)
	{
		// Sets g_State to Connecting after asking Java to start the purchase, and does not poll;
		// use the callback overload or call GetState to see the result.
		daltalorPurchaseStart(productId);
	}

	/**
	 * 課金が終了したことを通知してください。
	 * ステータスを待機に戻します。
	 *
	 * @return	none
	 */
	static public void EndPurchase()
	{
		// Resets to Idle whatever the billing outcome was, so IsActive turns false afterward.
		daltalorPurchaseEnd();
	}

	/**
	 * 課金処理中であるかどうかを返します。
	 *
	 * @return	true:課金処理中 false:待機中または保留中
	 */
	static public bool IsActive()
	{
		// Returns true for Connecting, Success, Error, Cancel and NotAllowed, and false only for
		// Idle and Deferred.
		return daltalorPurchaseIsActive();
	}

	/**
	 * 有料課金のステータスを返します。
	 *
	 * @return	ステータス
	 */
	static public enState GetState()
	{
		// Not a plain getter: each call queries Java and may change g_State.
		return (enState)daltalorPurchaseGetState();
	}

	/**
	 * 有料課金したアイテムのプロダクトIDを返します。
	 *
	 * @return	プロダクトID
	 */
	static public string GetProductId()
	{
		return daltalorPurchaseGetProductId();
	}

	/**
	 * 有料課金で得られた認証文字列を返します。
	 *
	 * @return	認証文字列
	 */
	static public string GetReceipt()
	{
		return daltalorPurchaseGetReceipt();
	}

	/**
	 * 有料課金のトランザクションIDを返します。
	 *
	 * @return	トランザクションID
	 */
	static public string GetTransactionId()
	{
		return daltalorPurchaseGetTransactionId();
	}

	/**
	 * 有料課金で得られた署名IDを返します。
	 *
	 * @return	署名ID
	 */
	static public string GetSignature()
	{
		return daltalorPurchaseGetSignature();
	}

	/**
	 * すでに消費されていない有料課金アイテムを取得します。オープン直後に行ってください。
	 *
	 * 取得できるアイテムは実装されているAPIに依存します。
	 */
	static public void AlreadyOwnedInfo()
	{
		daltalorPurchaseAlreadyOwnedInfo();
	}

	/**
	 * 有料課金アイテムの消費をおこないます。
	 *
	 * @return none
	 */
	static public void CounmeAsync()
	{
		daltalorPurchaseCounmeAsync();
	}

	/**
	 * アイテムの詳細をリクエストします。
	 *
	 * @param[in] productIds プロダクトIDの配列
	 *
	 * @return none
	 */
	static public void CreateDetailesList(string [] productIds)
	{
		daltalorPurchaseCreateDetailes(productIds);
	}

	/**
	 * プロダクトIDを指定して価格を取得する
	 *
	 * @param[in] productId 文字列
	 *
	 * @return 価格
	 */
	static public string GetDetailes(string productId)
	{
		return daltalorPurchaseGetPrice(productId);
	}

	/**
	 * プロダクトIDを指定して通貨コードを取得する
	 *
	 * @param[in] productId 文字列
	 *
	 * @return 通貨コード
	 */
	static public string GetDetailesPriceCurrencyCode(string productId)
	{
		return daltalorPurchaseGetPriceCurrencyCode(productId);
	}

	/**
	 * アイテム詳細取得のステータスを返します
	 */
	static public enState GetDetailesState()
	{
		return (enState)daltalorPurchaseGetDetailesState();
	}


	/** Android JNI
	 */
	static private void daltalorPurchaseInitialize()
	{
		AndroidJavaClass				jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		jc.CallStatic("CreateHelper", GooglePlayPublicKeyDefine.Key);
		// Resets state so a new helper starts from Idle even if an earlier flow left Success or
		// Error.
		g_State = enState.Idle;
	}

	static private void daltalorPurchaseTerminate()
	{
	}

	static private void daltalorPurchaseStart(string productId)
	{
		AndroidJavaClass				jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		jc.CallStatic("StartPurchase", productId);
		g_State = enState.Connecting;
	}
	 
	static private void daltalorPurchaseEnd()
	{
		AndroidJavaClass		jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
      	int				bil_code = jc.CallStatic<int>("GetBillingCode");

		// State goes back to Idle regardless of the code that was read.
		g_State = enState.Idle;
	}


	static private bool daltalorPurchaseIsActive()
	{		
		return (g_State != enState.Idle  &&  g_State != enState.Deferred);
	}

	static private int daltalorPurchaseGetState()
	{
		AndroidJavaClass		jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		int 				response_Code = jc.CallStatic<int>("GetRequestCode");

		// Example: a code of 7 (item already owned) maps to Success like 0, so a repeat purchase
		// of an unconsumed item still reports Success. A code of 1 maps to Cancel.
		switch((BILLING_RESPONSE)response_Code)
		{
		case BILLING_RESPONSE.RESULT_OK:
		case BILLING_RESPONSE.RESULT_ITEM_ALREADY_OWNED:
			g_State = enState.Success;
			break;
		case BILLING_RESPONSE.RESULT_USER_CANCELED:
			g_State = enState.Cancel;
			break;
		case BILLING_RESPONSE.RESULT_BILLING_UNAVAILABLE:
		case BILLING_RESPONSE.RESULT_ITEM_UNAVAILABLE:
		case BILLING_RESPONSE.RESULT_DEVELOPER_ERROR:
		case BILLING_RESPONSE.RESULT_ERROR:
		case BILLING_RESPONSE.RESULT_ITEM_NOT_OWNED:
			g_State = enState.Error;
			break;
		}
		return (int)g_State;
	}

	static private string daltalorPurchaseGetTransactionId()
	{
		// Always empty on this path.
		return string.Empty;
	}


	static private string daltalorPurchaseGetProductId()
	{
		AndroidJavaClass jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		string strProductId = jc.CallStatic<string>("GetPurchaseProductId");
		return strProductId;
	}

	static private string daltalorPurchaseGetReceipt()
	{
		AndroidJavaClass jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		string receipt = jc.CallStatic<string>("GetPurchase");
		return receipt;
	}

	static private string daltalorPurchaseGetSignature()
	{
		AndroidJavaClass jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		string signature = jc.CallStatic<string>("GetSignature");
		return signature;
	}

	static private void daltalorPurchaseAlreadyOwnedInfo()
	{
		AndroidJavaClass jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		bool ret = jc.CallStatic<bool>("AlreadyOwnedInfo");
		// Sets Connecting only when Java reports an owned item, which makes IsActive true; the
		// next GetState poll resolves it to a final state.
		if(ret){
			g_State = enState.Connecting;
		}
	}

	static private void daltalorPurchaseCounmeAsync()
	{
		AndroidJavaClass jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		jc.CallStatic("CounmeAsync");
	}

	static private void daltalorPurchaseCreateDetailes(string [] productIds)
	{
		AndroidJavaClass    jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME);
		string strIds = string.Empty;

		// Joins the IDs with commas, with no trailing comma. For example, {"a","b","c"} becomes
		// "a,b,c", and an empty array sends an empty string.
		for(int i = 0; i < productIds.Length; ++i){
			strIds += productIds[i];
			if(i != productIds.Length - 1){	///< 終わりでない
				strIds += ",";
			}
		}
		jc.CallStatic("CreateSkuValueList", strIds);
	}

	static private string daltalorPurchaseGetPrice(string productId)
	{
		string                  value;
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			value = jc.CallStatic<string>("GetSkuValue", productId);
		}
		return value;
	}


	static private string daltalorPurchaseGetPriceCurrencyCode(string productId)
	{
		string                  value;
		using(AndroidJavaClass   jc = new AndroidJavaClass(DaltalorConst.JAVA_CLASS_NAME))
		{
			value = jc.CallStatic<string>("GetPriceCurrencyCode", productId);
		}
		return value;
	}

	/**
	 * アイテム詳細取得のステータスを返します（常に成功）
	 */
	static private int daltalorPurchaseGetDetailesState()
	{
		// Fixed at Success, without asking Java whether CreateSkuValueList has finished.
		int        dummy = (int)enState.Success;
		return  dummy;
	}

}

}	///namespace daltalor
