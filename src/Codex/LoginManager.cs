// マスタ用宣言
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

// Unity用宣言
using UnityEngine;
using UnityEngine.UI;

// 拡張用宣言
using UniRx;
using UniRx.Triggers;
using Unity.Linq;

namespace Codex
{
    /// <summary>
    /// Shows a queue of login bonus pages one at a time, fading a black overlay in and out around
    /// each page swap. Each page is chosen by the master group type of the current entry. Once the
    /// queue is used up, it either destroys itself straight away or, for a real login, first runs a
    /// chain of notification dialogs.
    /// </summary>
    public class LoginManager : MonoBehaviour
    {
        //ログイン報酬管理
        [SerializeField] LogineBonas dailyLogin;
        /// <summary>
        /// Panels picked by group type in CheckLoginBonus: dailyLogin is type 1, cameBackLogin type
        /// 2, TotalLogin type 3 and specialLogin type 4.
        /// </summary>
        [SerializeField] LogineBonas cameBackLogin;
        [SerializeField] CumulativeLogin TotalLogin;
        [SerializeField] LogineBonas specialLogin;

        /// <summary>
        /// Each Next button calls DrawChange, which fades and then shows the next queued entry, or
        /// ends the screen when none remain.
        /// </summary>
        [SerializeField] Button dailyNext;
        [SerializeField] Button cameBackNext;
        [SerializeField] Button totalNext;
        [SerializeField] Button specialNext;

        /// <summary>
        /// Each Back button destroys the whole screen at once, skipping any entries that have not
        /// been shown yet.
        /// </summary>
        [SerializeField] Button dailyBack;
        [SerializeField] Button cameBackBack;
        [SerializeField] Button totalBack;
        [SerializeField] Button specialBack;

        [SerializeField] GameObject notice;

        /// <summary>
        /// Full-screen overlay whose colour is tweened between fadaOut and fadaIn to hide the panel
        /// swap.
        /// </summary>
        [SerializeField] Image Fada;
        
        private int actionID;
       
        /// <summary>
        /// Index of the next entry of loginbonusdata to consider. It goes up once per entry
        /// consumed, including entries skipped for having no master group row.
        /// </summary>
        private int clickCount;
        /// <summary>
        /// Entries to show. dataSetting reorders them by group priority.
        /// </summary>
        private loginbonus_get_t[] loginbonusdata;
        private loginbonus_get_t[] sortData;

        /// <summary>
        /// Copied from helper_friendpoint_get for the helper notification dialog, which is skipped
        /// when friendnum plus othernum is zero.
        /// </summary>
        private int friendnum;
        private int othernum;
        private int friendpoint;

        public void SetParent(GameObject parent)
        {
            home = parent;
        }

        /// <summary>
        /// Pairs a bonus id with its master group row so entries can be ordered by the row's
        /// priority.
        /// </summary>
        public class SortClass {
            public int ID { get; set; }
            public Datapool.Staticdata.Loginbonus_group l_group  { get; set; }

        }


        /// <summary>
        /// Opaque black covers the screen and fully transparent reveals it.
        /// </summary>
        private UnityEngine.Color fadaIn = new UnityEngine.Color(0, 0, 0, 1);
        private UnityEngine.Color fadaOut = new UnityEngine.Color(0, 0, 0, 0);
        /// <summary>
        /// Length in seconds of each fade and of the delay before the page swap. Initialize lowers
        /// it to 0.2 when it is given a single entry.
        /// </summary>
        private float fadetime = 0.3f;


        //ログイン情報取集
        private GameObject home;
        /// <summary>
        /// True only when the entries came from the pooled server result. It gates the sound load,
        /// is passed on to the panels, and decides whether the notification dialogs run at the end.
        /// </summary>
        private bool isLogin;
        /// <summary>
        /// Keeps sound 217 from being loaded more than once per instance.
        /// </summary>
        private bool seloaded = false;
        /// <summary>
        /// With no argument, it takes the pooled server entries if there are any and marks this as
        /// a real login. Otherwise it reuses whatever loginbonusdata already holds. With an
        /// argument, it shows just that one entry as a non-login view.
        /// </summary>
        public void Initialize(loginbonus_get_t tempdata = null)
        {
            //ログイン情報取集
            
            if (tempdata == null) {
                
                if(DATAPOOL.ROOT.loginbonus_get != null && DATAPOOL.ROOT.loginbonus_get.Length>0) {
                    
                    loginbonusdata = DATAPOOL.ROOT.loginbonus_get;

                    if (DATAPOOL.ROOT.helper_friendpoint_get != null) {
                        friendnum = DATAPOOL.ROOT.helper_friendpoint_get.friend_num;
                        othernum = DATAPOOL.ROOT.helper_friendpoint_get.other_num;
                        friendpoint = DATAPOOL.ROOT.helper_friendpoint_get.point;
                    }
                    // The pool is emptied once consumed, so a later Initialize without an argument
                    // will not show the same bonuses again.
                    DATAPOOL.ROOT.loginbonus_get = new loginbonus_get_t[0];
                    dataSetting(true);

                } else
                {
                    // On a first call loginbonusdata is still null, so dataSetting only runs
                    // DrawChange, which ends in "NONE" and destroys the screen because isLogin is
                    // false.
                    dataSetting(false);
                }
            } else
            {
                // ここでサーバーにボーナスデータがあった場合はクリアして今設定するdataの情報を入れる
                DATAPOOL.ROOT.loginbonus_get = new loginbonus_get_t[0];

                fadetime = 0.2f;
                List<loginbonus_get_t> loginbonusdataList = new List<loginbonus_get_t>();
                loginbonusdataList.Add(tempdata);
                loginbonusdata = loginbonusdataList.ToArray();

                dataSetting(false);
            }

        }

        /// <summary>
        /// カタログ区分毎に情報を設定する
        /// </summary>
        void dataSetting(bool isloginstatus)
        {
            // With no entries, only one DrawChange runs and no button handlers are attached.
            // CheckLoginBonus then finds nothing and ends.
            isLogin = isloginstatus;
            
            if (loginbonusdata == null || loginbonusdata.Length == 0)
            {
                DrawChange();
                return;
            }

            #region ソートする
            List<SortClass> sort = new List<SortClass>();
            for (int i = 0; i < loginbonusdata.Length; i++) {
                SortClass sortclass = new SortClass();
                sortclass.ID = loginbonusdata[i].bonus_id;
                // The lookup can return null when no group row matches the bonus id. The
                // comparator below handles that case.
                sortclass.l_group = DatapoolFinderEx.findById<Datapool.Staticdata.Loginbonus_group,int>(DATAPOOL.ROOT.Loginbonus_group, loginbonusdata[i].bonus_id);
                sort.Add(sortclass);
            }

            // Rows without a group sort last, since a null a against a non-null b gives 1 - 0 = 1.
            // Two null rows compare equal. Otherwise the order is ascending priority: priorities 3
            // and 1 give 2, so the first entry goes after the second.
            sort.Sort((a, b)=>
            {
                if (a.l_group == null || b.l_group == null)
                {
                    return (a.l_group == null ? 1 : 0) - (b.l_group == null ? 1 : 0);
                }
                return a.l_group.priority - b.l_group.priority;
            });

            loginbonus_get_t[] tempdata = new loginbonus_get_t[sort.Count];
            for (int i = 0; i < sort.Count; i++)
            {
                // Maps the sorted ids back to entries. Find returns the first match, so two
                // entries sharing a bonus_id both get that first entry.
                tempdata[i] = loginbonusdata.ToList().Find(x => x.bonus_id == sort[i].ID);
            }
            loginbonusdata = tempdata;
            #endregion
            #region ボタンセット

            // Starts the first page before any buttons are wired up.
            DrawChange();


            // Each handler is tied to this GameObject with AddTo, so the subscriptions end when
            // the screen is destroyed.
            this.dailyNext.OnClickAsObservable().Subscribe(_ =>
            {
                DrawChange();
                return;
            }).AddTo(gameObject);


            this.cameBackNext.OnClickAsObservable().Subscribe(_ =>
            {
                DrawChange();
                return;
            }).AddTo(gameObject);

            this.totalNext.OnClickAsObservable().Subscribe(_ =>
            {
                DrawChange();
                return;
            }).AddTo(gameObject);

            this.specialNext.OnClickAsObservable().Subscribe(_ =>
            {
                DrawChange();
                return;
            }).AddTo(gameObject);

            this.dailyBack.OnClickAsObservable().Subscribe(_ =>
            {
                // 終わり
                CloseLoginBonus();
                return;
            }).AddTo(gameObject);


            this.cameBackBack.OnClickAsObservable().Subscribe(_ =>
            {
                // 終わり
                CloseLoginBonus();
                return;
            }).AddTo(gameObject);

            this.totalBack.OnClickAsObservable().Subscribe(_ =>
            {
                // 終わり
                CloseLoginBonus();
                return;
            }).AddTo(gameObject);

            this.specialBack.OnClickAsObservable().Subscribe(_ =>
            {
                // 終わり
                CloseLoginBonus();
                return;
            }).AddTo(gameObject);

            #endregion
        }
        //ログイン画面は破棄して消します
        void CloseLoginBonus()
        {
            this.gameObject.Destroy(false);
        }

        void DrawChange()
        {
            #region EフェクトStart
            Fada.color = fadaOut;
            Fada.gameObject.SetActive(true);

            //フェードイン
            LeanTween.value(Fada.gameObject, FadaColorChange, fadaOut, fadaIn, fadetime);

            LeanTween.delayedCall(fadetime, () => {
                // cancelAll stops every running LeanTween tween, not only this overlay's fade.
                LeanTween.cancelAll();
                Observable.FromCoroutine(() => CheckLoginBonus()).StartAsCoroutine(); });

            #endregion
        }


        //table別にページ変換ロジック
        IEnumerator CheckLoginBonus()
        {
            // Keeps the overlay opaque while the panels are swapped underneath it.
            Fada.color = fadaIn;

            yield return null;

            //非表示
            TotalLogin.gameObject.SetActive(false);
            specialLogin.gameObject.SetActive(false);
            cameBackLogin.gameObject.SetActive(false);
            dailyLogin.gameObject.SetActive(false);

            if (isLogin && !seloaded)
            {
                yield return SingletonBase<SePlayer>.Instance.LoadAsync(217).StartAsCoroutine(); //ログイン時に再生したい音
                seloaded = true;
            }

            #region 表示ロジック
            // "NEED" keeps searching, "COMPLETE" means a page was shown, and "NONE" means the
            // entries are used up.
            string checklogin = "NEED";
            while (checklogin == "NEED") {
                var isViewLoginBonus = false;

                // Example with three entries: the first DrawChange shows entry 0 and sets
                // clickCount to 1. Two Next presses show entries 1 and 2, and the third press
                // finds clickCount equal to 3 and ends with "NONE".
                if (loginbonusdata != null && loginbonusdata.Length > clickCount)
                {
                    var totalDay = loginbonusdata[clickCount].days;

                    var bonusdata = DATAPOOL.ROOT.Loginbonus_group.findById(loginbonusdata[clickCount].bonus_id);
                    // An entry with no group row is skipped without a page, and the loop tries the
                    // next one. A type outside 1 to 4 still counts as shown, with every panel left
                    // hidden.
                    if (bonusdata != null)
                    {
                        var type = bonusdata.type;
                        var catalog = bonusdata.catalog_tab;
                        bool isLoop = bonusdata.is_loop == 1 ? true : false;

                        switch (type)
                        {
                            case 1:
                                dailyLogin.gameObject.SetActive(true);
												yield return Observable.FromCoroutine(() => dailyLogin.dataSetting(isLogin, type, totalDay, catalog, isLoop)).StartAsCoroutine();
                                break;
                            case 2:
                                cameBackLogin.gameObject.SetActive(true);
												yield return Observable.FromCoroutine(() => cameBackLogin.dataSetting(isLogin, type, totalDay, catalog, isLoop)).StartAsCoroutine();
                                break;
                            case 3:
                                TotalLogin.gameObject.SetActive(true);
                                // Unlike the other panels, this setup is called directly rather
                                // than waited on as a coroutine.
                                TotalLogin.dataSetting(totalDay, catalog, isLogin);
                                break;
                            case 4:
                                specialLogin.gameObject.SetActive(true);
												yield return Observable.FromCoroutine(() => specialLogin.dataSetting(isLogin, type, totalDay, catalog, isLoop, bonusdata.bg_name)).StartAsCoroutine();
                                break;
                        }
                        isViewLoginBonus = true;

                    }
                    clickCount++;
                    if (!isViewLoginBonus)
                    {
                        //スキップ
                        checklogin = "NEED";
                    }
                    else{
                        checklogin = "COMPLETE";
                    }
                }
                else
                {
                    //データがないので完全に終了
                    checklogin = "NONE";
                }
            }

            #endregion

            CodexUtil.DLog("checklogi:" + checklogin);

            switch (checklogin)
            {
                case "COMPLETE":
                    yield return null;
                    break;
                case "NONE":
                    #region フレンド ユーザーからのお知らせ
                    // A non-login view ends here without the fade-out, because yield break skips
                    // the code below.
                    if (!isLogin)
                    {
                        //終わり
                        LeanTween.cancelAll();
                        this.gameObject.Destroy(false);
                        yield break;
                    }
					
                    // The dialogs run in order. First the helper dialog appears if any helpers
                    // were counted. Then a friend request dialog appears if there are pending
                    // requests. Then the notice dialog opens, closing the previous dialog before
                    // each new step. FirstOrDefault moves on after a dialog's first emission.
                    Observable.ReturnUnit().SelectMany(_ =>
                    {
                        if (friendnum + othernum == 0)
                        {
                            return Observable.ReturnUnit();
                        }

                        return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.HELPER_NOTIFICATION, friendnum + othernum, friendpoint).AsUnitObservable().FirstOrDefault();
                    }).SelectMany(_ =>
                    {
						  SingletonBase<ScreenManager>.Instance.CloseDialog(false);
							if (DATAPOOL.ROOT.notice_friend_request != 0)
	                    {
		                    return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.FRIEND_NOTIFICATION,DATAPOOL.ROOT.notice_friend_request).AsUnitObservable().FirstOrDefault();
	                    }
	                    return Observable.ReturnUnit();
                    }).SelectMany(_ =>
                    {
                        SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                        // When this observable completes, the completion handler below cancels the
                        // tweens and destroys the screen.
                        return   SingletonBase<ScreenManager>.Instance.ShowDialog(notice);
                    }).Subscribe(_=>
                    {
							CodexUtil.DLog("LoginManager onNext");
                    },()=>
						{
							LeanTween.cancelAll();
							this.gameObject.Destroy(false);
						}).AddTo(this.gameObject);
                    #endregion
                    break;


            }

            #region フェードアウト
            // Runs after a shown page and also for a real login's "NONE" case, revealing the
            // dialogs while they play.
            LeanTween.value(Fada.gameObject, FadaColorChange, fadaIn, fadaOut, fadetime);

            LeanTween.delayedCall(fadetime, () => { Fada.gameObject.SetActive(false); });
            #endregion
            yield break;
        }

        //フェードのカラーを変更呼び出し
        private void FadaColorChange(UnityEngine.Color col)
        {
            Fada.color = col;
        }
    }
}
