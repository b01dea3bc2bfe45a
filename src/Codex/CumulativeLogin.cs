/*
 * Shows the cumulative login bonus screen from a login-bonus catalog. dataSetting picks the
 * current reward entry for the total day count and the entry after it as the next reward, loads
 * the sprite sheets both need, then fills the two CumlativaDirector panels and shows the object.
 * On a login it plays the get animation, then after ACTIONWAIT moves both panels to their targets
 * and reveals Next. Otherwise Next is hidden and the Back button is shown.
 */
namespace Codex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Codex.Home;
    using Datapool.Staticdata;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using Debug = UnityEngine.Debug;
    using System.Globalization;

    public class CumulativeLogin : MonoBehaviour, ISpriteUser
    {
        private const int OBJECT_NUM = 2;

        private const float ENG_TEXT_TRANSLATE_X = 50f;

        private int actionID;
        private int loginID;

        [SerializeField]
        private Image getItemAdding;

        [SerializeField]
        private CumlativaDirector GetItem;
        [SerializeField]
        private CumlativaDirector NextGetItem;

        [SerializeField]
        private GameObject GetItemTargetPosition;
        [SerializeField]
        private GameObject NextGetItemTargetPosition;

        [SerializeField]
        private Text dayText;

        [SerializeField]
        private Button Next;

        [SerializeField]
        private Button BackButton;

        IEnumerable<LoginWinningDirector> cellList = new List<LoginWinningDirector>();

        Subject<ISpriteUser> onDestroySpriteUserSubject = new Subject<ISpriteUser>();

        public void dataSetting(int totalDay, string catalog, bool isLogin = true, OtherLoginScreen logineScreen = null)
        {
            // Kept hidden until the sprite sheets have loaded; the load callback shows it again.
            gameObject.SetActive(false);
            TextInfo tf = CultureInfo.CurrentCulture.TextInfo;
            // Title-casing turns a catalog name such as "daily" into "Daily", which is then used
            // as the catalog dictionary key.
            var currentDay = tf.ToTitleCase(catalog);

            var LoginBonus = DatapoolFinderEx.findById<Dictionary<string, Loginbonus_catalog_dict>, string>(DATAPOOL.ROOT.Loginbonus_catalog_dict, currentDay);
            dayText.text = totalDay.ToString();

            // Builds that are not the Japanese app shift the day text 50 units right.
            if (!ApplicationManager.IsJpApp)
            {
                var vector = dayText.rectTransform.anchoredPosition;
                dayText.rectTransform.anchoredPosition = new Vector2(vector.x + ENG_TEXT_TRANSLATE_X, vector.y);
            }

            var tpsheetNames = new string[2];

            //今回の報酬
            Loginbonus_catalog_dict loginCatalog = null;
            // Takes the first entry, in dictionary enumeration order, whose days reaches totalDay;
            // for entries with days 1, 3 and 7 in that order and totalDay 4, the entry with 7 is
            // chosen. The lines below read from it, so one such entry must exist.
            loginCatalog = LoginBonus
             .Where(x => x.Value.days >= totalDay)
            .Select(x => x.Value)
            .FirstOrDefault();

            var today = loginCatalog.loginItemArray();

            //次回の報酬
            var nextLoginBounas
            = LoginBonus
             .Where(x => x.Value.days > loginCatalog.days)
             .Select(x => x.Value)
             .FirstOrDefault() ?? loginCatalog;
            // With no later entry there is no next reward: the current entry stands in for the
            // data and the next panel is hidden.
            NextGetItem.gameObject.SetActive(nextLoginBounas != loginCatalog);
            var nextDay = nextLoginBounas.days;

            var nextItem = nextLoginBounas.loginItemArray();

            //開くシートの順にいれる
            tpsheetNames[0] = today[0].rewardData.Tpsheet();
            tpsheetNames[1] = nextItem[0].rewardData.Tpsheet();

            //日数一致じゃない場合は取れなかった用処理
            if (!isLogin && totalDay < loginCatalog.days)
            {
                GetItem.DontGetItem();
            }

            if (!isLogin)
            {
                //使わないボタンは消する
                Next.gameObject.SetActive(false);
                BackButton.gameObject.SetActive(true);
            }
            // The panels are filled only after both sheets have loaded, because their sprites come
            // from those sheets.
            LoadSpriteSheets(tpsheetNames, this)
                .Subscribe(_ =>
                {
                    GetItem.ChangeLoginData(today[0], loginCatalog.days);
                    NextGetItem.ChangeLoginData(nextItem[0], nextLoginBounas.days);
                    gameObject.SetActive(true);
                    if (isLogin)
                    {
                        //Actionの実行
                        GetItem.dataSetting();
                        LeanTween.delayedCall(CumlativaDirector.ACTIONWAIT, () =>
                        {
                            // Both moves start together; Next appears 0.7 after they start, after
                            // the 0.6 and 0.5 tweens have ended.
                            LeanTween.move(GetItem.gameObject, GetItemTargetPosition.transform.position, 0.6f).setEase(LeanTweenType.easeOutCubic);
                            LeanTween.move(NextGetItem.gameObject, NextGetItemTargetPosition.transform.position, 0.5f);

                            LeanTween.delayedCall(0.7f, () =>
                            {
                                this.Next.gameObject.SetActive(true);
                            });
                        });
                    }
                }).AddTo(gameObject);
        }

        /// <summary>
        /// Each distinct sheet name is loaded once, so two identical names cause a single load; the
        /// result emits after every load has completed.
        /// </summary>
        public static IObservable<Unit> LoadSpriteSheets(string[] tpsheets, ISpriteUser spriteUser)
        {
            var result = new List<IObservable<Unit>>();
            foreach (var x in tpsheets.Distinct())
            {
                result.Add(SpriteLoader.LoadSpriteSheet(x, spriteUser));
            }

            return Observable.WhenAll(result);
        }

        private void AddingColorChange(Color col)
        {
            getItemAdding.color = col;
        }

        public IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable()
        {
            return onDestroySpriteUserSubject.AsObservable();
        }
    }
}
