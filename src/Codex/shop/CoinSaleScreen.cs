/*
 * Builds the coin shop screen, which lists coin products that can be bought. Before initialization
 * it shows the purchase status and limit labels and the coin balance, wires the detail button and
 * loads the purchase sound. It then requests bridge user info and the store product list.
 * InitializeScreen builds one ShopItemCell per product that passes the static-data filters, has a
 * store entry and has not reached its own or its group's buy limit. After each committed purchase
 * the labels refresh, a sound plays, and UpdateItemList repeats the requests and rebuilds the
 * cells.
 */
using Codex;
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using Debug = UnityEngine.Debug;

namespace Codex.shop{

/// <summary>
/// The Coin sale screen.
/// </summary>
public class CoinSaleScreen : ScreenBase
{
    // SE NoData1
    private const int SE_ID = 196;
    
    /// <summary>
    /// The 詳細ボタン.
    /// </summary>
    [SerializeField]
    private Button CoinDetailButton;

    /// <summary>
    /// The 購入状況.
    /// </summary>
    [SerializeField]
    private Text PurchasePriceText;
    
    /// <summary>
    /// The 有償コイン購入上限金額.
    /// </summary>
    [SerializeField]
    private Text MaximumPriceText;
    
    /// <summary>
    /// The Have coin number.
    /// </summary>
    [SerializeField]
    private Text HaveCoinNum;

    /// <summary>
    /// The コインアイテムコンテナ.
    /// </summary>
    [SerializeField]
    private GameObject Container;

    /// <summary>
    /// The coinDetailDialog.
    /// </summary>
    [SerializeField]
    private GameObject CoinDetailDialog;

    /// <summary>
    /// The 購入確認ダイアログ.
    /// </summary>
    [SerializeField]
    private GameObject ConfirmationDialog;
    
    /// <summary>
    /// The resShopCell.
    /// </summary>
    [SerializeField]
    private GameObject resShopCell;

    /// <summary>
    /// Template passed to every created ShopItemCell along with its sell data and store detail.
    /// </summary>
    [SerializeField]
    private GameObject badgeOriginal;
    
    /// <summary>
    /// The coin disposable.
    /// </summary>
    private IDisposable coinDisposable;

    /// <summary>
    /// Before the initialize screen.
    /// </summary>
    /// <returns>The initialize screen.</returns>
    /// <param name="initialRequestDataAsObservable">Initial request data as observable.</param>
    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
    {
        // 購入状況（未成年）
        PurchasePriceText.text = DATAPOOL.ROOT.people_get.birthYearMonth.IsMinorAge() ? ShopExtensions.PurchasePrice : string.Empty;

        // 上限金額
        MaximumPriceText.text = ShopExtensions.MaximumPrice;

        // コイン所持数
        HaveCoinNum.text = UserData.Coin().ToString();

        // SelectMany subscribes to the ShowDialog sequence on each click, so the detail dialog
        // opens every time. AddTo ends the subscription when this screen's GameObject is
        // destroyed.
        CoinDetailButton.OnClickAsObservable()
            .SelectMany(_ => {
                 return ShowDialog(CoinDetailDialog);
            })
            .Subscribe()
            .AddTo(gameObject);
        
        // Loads the sound here so the purchase-commit handler can play SE_ID later.
        yield return SePlayer.Instance.LoadAsync(SE_ID)
            .ToYieldInstruction();

        // The product list must be loaded before InitializeScreen runs, because
        // InitializeScreenCore builds nothing when ProductDetailList is null or empty.
        yield return InitialRequest().ToObservable()
            .ToYieldInstruction();
    }

    /// <summary>
    /// Initials the request data.
    /// </summary>
    /// <returns>The request data.</returns>
    public override IEnumerator InitialRequestData()
    {
        yield break;
    }

    /// <summary>
    /// An entry with tm_id 0 has no time management and is treated as on sale. Otherwise the
    /// Timemanagement record with that id is checked, and only a CheckEvent result of -1 hides the
    /// entry; every other result counts as in period.
    /// </summary>
    private static bool IsInSalePeriod(Datapool.Staticdata.Shop_sell sell)
    {
        int tm_id = sell.tm_id;

        // データ管理なしは売る
        if( 0 == tm_id )
        {
            return true;
        }

        // 期間外の時は、売らない
        Datapool.Staticdata.Timemanagement timemanagement = DatapoolFinderEx.findById<Datapool.Staticdata.Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tm_id);
        int eventResult = TimeUtils.CheckEvent(timemanagement);
        if( -1 == eventResult )
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Initializes the screen.
    /// </summary>
    protected override void InitializeScreen()
    {
        // Cells are built from the product list loaded in BeforeInitializeScreen before the base
        // initialization runs.
        InitializeScreenCore();
        base.InitializeScreen();
    }

    /// <summary>
    /// クリックされたCellをくれるIObservableを設定する
    /// </summary>
    /// <returns></returns>
    private IObservable<Shop_sell> onClickCellAsObservable()
    {
        // Collects only the ShopItemCell components directly under Container at call time, so
        // cells added later are not included. Their click streams are merged into one stream of
        // the clicked Shop_sell.
        var cells = Container
            .Children()
            .OfComponent<ShopItemCell>();

        var list = cells
            .Select(cell => cell.OnClickAsObservable())
            .ToList();

        return list.Merge();
    }

    /// <summary>
    /// Initials the request.
    /// </summary>
    /// <returns>The request.</returns>
    private IEnumerator InitialRequest()
    {
        // ブリッジデータ
        yield return ObservableJRpc.GetBridgeUserInfo()
            .ToYieldInstruction();
        
        yield return PurchaseManager.Instance
            .LoadProductsList()
            .ToObservable().ToYieldInstruction();
    }

    /// <summary>
    /// Initializes the screen core.
    /// </summary>
    private void InitializeScreenCore()
    {
        // Filled by LoadProductsList in InitialRequest. Each entry pairs a store ProductId with a
        // ShopSell record and store detail.
        var productList = PurchaseManager.Instance.ProductDetailList;

        // ストア設定がないと、処理しない
        if(null == productList || 0 == productList.Count)
        {
            return;
        }

        // Entries are sorted by priority before filtering, so cells appear in priority order. An
        // entry is kept only if it is enabled, has a non-empty product_id and is in its sale
        // period.
        var sellItemList = DATAPOOL.ROOT.Shop_sell
            .OrderBy(x => x.Value.priority)
            .Where(x => x.Value.is_enable == (int)CONSTPARAM.IsPurchaseEnable.Enable)
            .Where(x => !string.IsNullOrEmpty(x.Value.product_id))
            .Where(x => IsInSalePeriod(x.Value))
            .Select(x => x.Value);

        // Both is_debug and is_jp must be 0 for an entry to be listed.
        var activeSellItemList = sellItemList
            .Where(x => x.is_debug == 0)
            .Where(x => x.is_jp == 0)
            .ToList();

        var productIds = activeSellItemList
            .Select(x => x.product_id).ToArray();

        CodexUtil.DLogOnDebugClient("productIds " + productIds.toString());

        var remain = ShopExtensions.CurrentMonthChargeUpperLimit - ShopExtensions.CurrentMonthChageAmount;

        bool isMinorAge = DATAPOOL.ROOT.people_get.birthYearMonth.IsMinorAge();

        // コンテナ内をクリア
        Container.Children().Destroy();

        // First pass: records the group ids in which the user has reached a product's buy limit,
        // so that every product sharing that group can be hidden in the second pass.
        var alreadyGroupIdList = new List<int>();

        foreach( var productId in productIds)
        {
            var listItem = productList.FirstOrDefault(x => productId == x.ProductId);
            if(object.Equals(listItem, null))
            {
                continue;
            }

            if (DATAPOOL.ROOT.uselimit != null)
            {
                // Matches only a product whose group_id is above NotSet and whose recorded count
                // is at least its buylimit. For example, buylimit 1 and count 1 marks that group
                // as used up. A group id may be added more than once.
                uselimit_shop_t uselimit = DATAPOOL.ROOT.uselimit.shop.FirstOrDefault(x => x.itemid == listItem.ShopSell.ID && listItem.ShopSell.group_id > (int)CONSTPARAM.PackGroup.NotSet && x.count >= listItem.ShopSell.buylimit );
                if (null != uselimit)
                {
                    alreadyGroupIdList.Add(listItem.ShopSell.group_id);
                }
            }
        }
        
        // Second pass: builds the cells in productIds order, which is priority order.
        foreach(var productId in productIds)
        {
            var listItem = productList.FirstOrDefault(x => productId == x.ProductId);
            
            if (object.Equals(listItem, null))
            {
                CodexUtil.DLogOnDebugClient("Invalid item " + listItem.ShopSell.Name());
                continue;
            }

            CodexUtil.DLogOnDebugClient("item = " + listItem.ShopSell.Name() + " productid:" + productId + " price:" + listItem.ShopSell.price + " StoreDetail:" + listItem.StoreDetail);

            if (DATAPOOL.ROOT.uselimit != null)
            {
                // Unlike the first pass, this check ignores group_id, so any product at its own
                // buy limit is skipped, even one with no group.
                uselimit_shop_t uselimit = DATAPOOL.ROOT.uselimit.shop.FirstOrDefault(x => x.itemid == listItem.ShopSell.ID && x.count >= listItem.ShopSell.buylimit );
                if (null != uselimit)
                {
                    continue;
                }
            }

            // A match returns the group id, which the first pass recorded only when it was above
            // NotSet, so a product in a used-up group is skipped. With no match, the default value
            // 0 is compared instead.
            int hasBuyLimitItem = alreadyGroupIdList.FirstOrDefault(groupId => groupId == listItem.ShopSell.group_id);
            if (hasBuyLimitItem > (int)CONSTPARAM.PackGroup.NotSet)
            {
                continue;
            }

            // Each cell is created from the resShopCell template and named after its item. Its
            // creation stream is subscribed and tied to this screen's GameObject.
            ShopItemCell shopItemCell = Container.Add(resShopCell).GetComponent<ShopItemCell>();
            shopItemCell.gameObject.name = listItem.ShopSell.Name();
            shopItemCell.CreateAsObservable(listItem.ShopSell, listItem.StoreDetail, badgeOriginal)
                .Subscribe()
                .AddTo(gameObject);
        };

        // 通貨購入成功したらコイン表示の更新
        SingletonBase<PurchaseManager>.Instance.OnCommitPurchaseObservable()
            .Subscribe(_ => {
                CodexUtil.WLog ("Update Coin");

                MaximumPriceText.text = ShopExtensions.MaximumPrice;
                HaveCoinNum.text = UserData.Coin().ToString();
                
                // 購入確定のSE再生
                SePlayer.Instance.Play( SE_ID );

                CodexUtil.WLog ("Update Item List");
                // Runs the rebuild as a coroutine because it first repeats the bridge and product
                // requests. The cells are then rebuilt from the reread data.
                Observable.StartAsCoroutine(
                    Observable.FromCoroutine(() => UpdateItemList()));
            })
            .AddTo(this);

        // Disposes the previous click subscription before subscribing again, so a rerun keeps a
        // single merged stream over the cells just built.
        Dispose();
        // The merged click stream only logs the clicked item's name.
        coinDisposable = onClickCellAsObservable()
            .Do(x => {
                CodexUtil.DLog("OnClick!!" + x.Name());
            })
            .Subscribe()
            .AddTo(gameObject);
    }

    /// <summary>
    /// 通信が完了したらアイテムリストを更新する。
    /// </summary>
    /// <returns></returns>
    public IEnumerator UpdateItemList()
    {
        // InitialRequest is yielded as a nested coroutine, so the rebuild waits until both
        // requests finish.
        yield return InitialRequest();
        InitializeScreenCore();
        // Refreshes badges after the cells have been rebuilt.
        ScreenManager.Instance.UpdateBadge();
        
        yield break;
    }
    
    /// <summary>
    /// Dispose this instance.
    /// </summary>
    private void Dispose()
    {
        // coinDisposable is null on the first build, so nothing is disposed then.
        if (coinDisposable != null)
        {
            coinDisposable.Dispose();
        }
    }
}
}
