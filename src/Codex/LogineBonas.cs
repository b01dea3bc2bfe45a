/*
 * Builds a login-bonus calendar screen: dataSetting works out today's position in a repeating
 * cycle of days, marks earlier days as received, and loads each day's reward sprite sheets before
 * filling the day cells from the bonus catalog. When the call comes from an actual login, timed
 * tweens play the "get" and "today" animations, may slide to a second page of cells, and then
 * reveal the next button. Otherwise the calendar is shown for review straight away. Clicking any
 * cell goes through LoginDetailChange, which fills the shared detail area (text, item image, tips)
 * for that cell.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Unity.Linq;
using Datapool.Staticdata;
using Codex.Home;


namespace Codex
{
	    public class LogineBonas : Object2D
	    {
	        /// <summary>
	        /// Day cells in display order, where index i shows day i+1 of the cycle. The list must
	        /// hold at least actionID entries, because both loops and the detail call index it with
	        /// actionID - 1.
	        /// </summary>
	        [SerializeField] private List<LoginWinningDirector> BonasList;
	        [SerializeField] private Image getItemAdding;
	        [SerializeField] private GameObject LoginBase;
	        [SerializeField] private GameObject nextItemBase;
	        [SerializeField] private GameObject ItemBase;
	        [SerializeField] private Button nextButton;
	        [SerializeField] private Button BackButton;
	        [SerializeField] private Text toDayText;
	        [SerializeField] private Text totalLoginDayText;
	        [SerializeField] private GameObject messageObj;
	        [SerializeField] private Image itemImage;
	        [SerializeField] private Text TIPSText;
	        [SerializeField] private Image sprcialLoginBG;
	        [SerializeField] private LoginGetAnimation getAnimation;
	        [SerializeField] private LoginGetAnimation todayAnimation;

	        /// <summary>
	        /// Today's 1-based day within the current cycle, from 1 up to maxDays. It is set in
	        /// dataSetting and compared against cell.loginID in LoginDetailChange.
	        /// </summary>
	        private int actionID;
	        private int loginID;
	        /// <summary>
	        /// Set only for type 2. It decides whether LoginDetailChange shows the tips text.
	        /// </summary>
	        private bool isCameBack = false;
	        private IEnumerable<LoginWinningDirector> cellList = new List<LoginWinningDirector>();

	        private const int MAX_DAILY			= 15;
	        private const int MAX_CAME_BACK		= 10;
			private const int MAX_SPECIAL		= 10;

	        /// <summary>
	        /// Cycle length for the current type: 10 for types 2 and 4, 15 for every other type.
	        /// </summary>
	        private int maxDays = 0;
	        private bool isLoop = false;

			private const float ENG_TEXT_TRANSLATE_X = 30f;

	        /// <summary>
	        /// Coroutine that must run to completion before the cells are usable. It yields while
	        /// the optional background and the sprite sheets load, then sets up the animations and
	        /// click handling.
	        /// </summary>
	        public System.Collections.IEnumerator dataSetting(bool isLogin , int type , int totalDay , string catalog , bool isLoop , string bgName = "" , OtherLoginScreen logineScreen = null)
	        {
				CodexUtil.DLog( "dataSetting:" + isLogin );
				if(nextButton != null){
					nextButton.gameObject.SetActive( false );
				}
	            if (messageObj != null)
	            {
	                messageObj.SetActive(false);
	            }

	            if (getAnimation != null)
	            {
	                getAnimation.gameObject.SetActive(false);
	                getAnimation.Initialize();
	            }

	            if (todayAnimation != null)
	            {
	                todayAnimation.gameObject.SetActive(false);
	                todayAnimation.InitializeTodayAnimation();
	            }

				// Clears every received mark first, so marks from an earlier call do not carry
				// over into this one.
				for (var i = 0; i < BonasList.Count; i++)
				{
					BonasList[i].ResetReceiptAlready();
				}

	            this.isLoop = isLoop;
				int max_Days = 0;
				// The background is only loaded when a name is given, and the coroutine waits for
				// that load.
				if(bgName != string.Empty && sprcialLoginBG != null){
					yield return AssetLoader.loadSprite( bgName ).StartAsCoroutine(s => {
						sprcialLoginBG.sprite = s;
					});
				}

	            // The catalog name is title-cased with the current culture, and the result is used
	            // as the key for the catalog lookup.
	            TextInfo ti = CultureInfo.CurrentCulture.TextInfo;
	            string outStr = ti.ToTitleCase(catalog);
	            var loginCatalog = DatapoolFinderEx.findById(DATAPOOL.ROOT.Loginbonus_catalog_dict, outStr);
	            // A day of 0 after the modulo wraps to the cycle length. For the daily type,
	            // totalDay 31 gives 31 % 15 = 1, so day 1; totalDay 30 gives 0, which becomes day
	            // 15.
	            if (type == 2)
	            {
	                actionID = totalDay % MAX_CAME_BACK;
	                maxDays = MAX_CAME_BACK;
	                isCameBack = true;
	                if (actionID == 0)
	                {
	                    actionID = MAX_CAME_BACK;
	                }
	            }
				else if(type == 4)
				{
					actionID = totalDay % MAX_SPECIAL;
					maxDays = MAX_SPECIAL;
					if (actionID == 0)
					{
						actionID = MAX_SPECIAL;
					}
				}
	            else
	            {
	                actionID = totalDay % MAX_DAILY;
	                maxDays = MAX_DAILY;
	                if (actionID == 0)
	                {
	                    actionID = MAX_DAILY;
	                }
	            }

	            if (totalLoginDayText != null)
	            {
	                totalLoginDayText.text = actionID.ToString();

					// Outside the Japanese app, the day counter is moved 30 units right from its
					// current anchored position.
					if( !ApplicationManager.IsJpApp )
					{
						var basePos = totalLoginDayText.rectTransform.anchoredPosition;
						totalLoginDayText.rectTransform.anchoredPosition = new Vector2(basePos.x + ENG_TEXT_TRANSLATE_X ,basePos.y);
					}
	            }



	            // On a real login, today's cell stays unmarked so the get animation can play on
	            // it; only days 1 to actionID-1 are marked. In review mode, today is marked as
	            // well.
	            if (isLogin == true)
	            {
	                for (int i = 0; i < actionID - 1; i++)
	                {
						BonasList[i].SetReceiptAlready();
	                }
				}
	            else
	            {
					for (int i = 0; i < actionID; i++)
	                {
	                    BonasList[i].SetReceiptAlready();
	                }
	            }
				//読み込みが必要なtpsheetをリストアップ
				string[] spriteLoadData = new string[maxDays];	//必要な数の配列
				// Index i maps to day i+1, because the wrap only turns the last index into
				// maxDays. Only the first reward of each day supplies a sheet name.
				for (int i = 0; i < maxDays; i++)
				{
					int days = (i + 1) % maxDays;
					if (days == 0)
					{
						days = maxDays;
					}
					var loginCatalog2 = DatapoolFinderEx.findById(loginCatalog, days);
					LoginExtraData[] dayData = loginCatalog2.loginItemArray();	//各日分のデータを格納
					spriteLoadData[i] = dayData[0].rewardData.Tpsheet();					//配列に格納
				}

				// Waits for all sheets to finish loading before any cell is filled.
				yield return LoadSpriteSheets( spriteLoadData, this ).StartAsCoroutine();

				// Cells beyond the cycle length wrap back to day 1. With 15 daily days, index 15
				// gives 16 % 15 = 1.
				for (int i = 0; i < BonasList.Count; i++)
				{
					int days = (i + 1) % maxDays;
					if (days == 0)
					{
						days = maxDays;
					}
					var loginCatalog2 = DatapoolFinderEx.findById(loginCatalog, days);
					LoginExtraData[] tes = loginCatalog2.loginItemArray();
					BonasList[i].DataSetting(days, tes, loginCatalog2.tips);
				}

	            // The detail area opens on today's cell before any click.
	            LoginDetailChange(BonasList[actionID - 1]);

	            if (isLogin == true)
	            {
	                // The animations start after 0.3 s. The next step runs 2.0 s later, and the
	                // page slide takes another 0.7 s before the next button appears.
	                LeanTween.delayedCall(0.3f, () => {

	                    getAnimation.transform.position = BonasList[actionID - 1].transform.position;
	                    getAnimation.gameObject.SetActive(true);
	                    getAnimation.StartAnimation(BonasList[actionID - 1]);

	                    todayAnimation.gameObject.SetActive(true);
	                    todayAnimation.StartTodayAnimation();

	                    LeanTween.delayedCall(2.0f, () => {

	                        // The slide to the second page happens only on the last daily day of a
	                        // looping calendar when a second page exists. It moves the second page
	                        // onto the first page's x position and pushes the first page off.
	                        if (nextItemBase != null && actionID == MAX_DAILY && this.isLoop == true)
	                        {
	                            LeanTween.moveX(nextItemBase.gameObject, ItemBase.transform.position.x, 0.7f).setEase(LeanTweenType.easeInOutCirc);
	                            LeanTween.moveX(ItemBase.gameObject, -nextItemBase.transform.position.x, 0.7f).setEase(LeanTweenType.easeInOutCirc);
	                            LeanTween.delayedCall(0.7f, () => {
									nextButton.gameObject.SetActive(true);
	                            });
	                        }
	                        else
	                        {
	                            nextButton.gameObject.SetActive(true);
	                        }
	                        // In the login path, cell clicks are only wired after the animations.
	                        // AddTo ends the subscriptions when this object is destroyed.
	                        this.onClickCellAsObservable().Subscribe(cell => LoginDetailChange(cell)).AddTo(gameObject);

	                        if (nextItemBase != null)
	                        {
	                            this.onClickNextCellAsObservable().Subscribe(cell => LoginDetailChange(cell)).AddTo(gameObject);
	                        }
	                    });
	                });
	            }
	            else
	            {
					nextButton.gameObject.SetActive(false);
	                BackButton.gameObject.SetActive(true);
	                messageObj.SetActive(true);
	                this.onClickCellAsObservable().Subscribe(cell => LoginDetailChange(cell)).AddTo(gameObject);
	            }
	        }
	        private float GetWaitFromFrame (int flashframenum)
	        {
	            return (flashframenum / 30f);
	        }

	        /// <summary>
	        /// Duplicate sheet names are removed with Distinct, so each sheet loads once. The
	        /// returned observable completes when every load has finished.
	        /// </summary>
	        public static IObservable<Unit> LoadSpriteSheets( string[] tpsheets, ISpriteUser spriteUser ) {
				List<IObservable<Unit>> loaders = new List<IObservable<Unit>>();
				foreach(string s in tpsheets.Distinct())
				{
					loaders.Add (SpriteLoader.LoadSpriteSheet (s, spriteUser));
				}
				return Observable.WhenAll (loaders);
			}

	        /// <summary>
	        /// Chooses the detail text for a cell and shows that cell's item image and material.
	        /// </summary>
	        public void LoginDetailChange(LoginWinningDirector cell)
	        {
	            string toDayString = string.Empty;
				CONSTPARAM.Screen_text.ENUM_ID textID = CONSTPARAM.Screen_text.ENUM_ID.HOME_LOGINBONUS_A_05;
	            // Today's cell gets the short text with item name and count, except on day 15.
	            // Every other cell gets the text that also states its day number.
	            if (cell.loginID == actionID && cell.loginID != MAX_DAILY)
	            {
					toDayString = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.HOME_LOGINBONUS_A_05, cell.itemName, cell.itemNum);
	            }
	            else
	            {
	                int showNum = 0;
	                // The day number is reduced with 15 for daily calendars and 10 otherwise,
	                // again turning 0 into the full length. Cell 10 in a 10-day cycle shows 10.
	                if (maxDays == MAX_DAILY)
	                {
						showNum = cell.loginID % MAX_DAILY;
	                    if (showNum == 0)
	                    {
							showNum = MAX_DAILY;
	                    }
	                }
	                else
	                {
						showNum = cell.loginID % MAX_SPECIAL;
	                    if (showNum == 0)
	                    {
							showNum = MAX_SPECIAL;
	                    }
	                }
					toDayString = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.HOME_LOGINBONUS_D_04, showNum, cell.itemName, cell.itemNum);
				}
	            toDayText.text = toDayString;
	            itemImage.sprite = cell.itemSprite;
	            itemImage.material = cell.itemMaterial;
	            // Tips appear only for the came-back type and are never hidden here.
	            if (isCameBack == true)
	            {
	                TIPSText.text = cell.tips;
                    TIPSText.gameObject.SetActive(true);
	            }
	        }

	        /// <summary>
	        /// Collects LoginWinningDirector components from the direct children of ItemBase and
	        /// merges their click streams into one. The same approach is applied to nextItemBase
	        /// below.
	        /// </summary>
	        private IObservable<LoginWinningDirector> onClickCellAsObservable()
	        {
	            cellList = ItemBase.Children().OfComponent<LoginWinningDirector>();
	            var newCell = cellList.Select(cell => cell.onClickCellInfo());
	            return Observable.Merge(newCell);
	        }
	        private IObservable<LoginWinningDirector> onClickNextCellAsObservable()
	        {
	            cellList = nextItemBase.Children().OfComponent<LoginWinningDirector>();
	            var newCell = cellList.Select(cell => cell.onClickCellInfo());
	            return Observable.Merge(newCell);
	        }

	    
	        private void AddingColorChange(Color col)
	        {
	            getItemAdding.color = col;
	        }

	        /// <summary>
	        /// Drops the reference to the special background sprite before the base cleanup runs.
	        /// </summary>
	        protected override void OnDestroy()
	        {
	            if(sprcialLoginBG != null)
				{
					sprcialLoginBG.sprite = null;
				}
	            base.OnDestroy();
	        }
	    }
}
