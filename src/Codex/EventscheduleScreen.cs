/*
 * Shows the event schedule as three tabs (today, tomorrow, the day after), each holding one cell
 * per event time window that reaches that day, plus a current-time marker on today's tab.
 * BeforeInitializeScreen loads sprite sheets, wires the tabs, builds the cells through
 * SettingTimeObject and starts a one-minute timer on TimeArrowMove. SettingTimeObject walks the
 * event areas, EventCellSet expands each area into its time windows, and LastLoginTimeSet decides
 * which day containers get a cell for each window. TimeArrowMove raises isReset when the local day
 * changes, and the next tab switched on destroys the cells and rebuilds them.
 */
namespace Codex
{

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using TapCommonParts;
    using Unity.Linq;
    using UniRx;
    using UnityEngine.ScreenManagement;
    using UnityEngine.UI.Codex;

	public class EventscheduleScreen :ScreenBase
	{
        const string EVENT_SCHEDULE_KEY = "event_notification";

		[SerializeField]GameObject EventTimeCell;
		[SerializeField]GameObject ToDay;
		[SerializeField]GameObject Tomorrow;
		[SerializeField]GameObject DayAfterTomorrow;
		[SerializeField]GameObject ArrowPoint;
		[SerializeField]Transform ArrowTrans;
		[SerializeField]GameObject ToDayContainer;
		[SerializeField]GameObject TomorrowContainer;
		[SerializeField]GameObject DayAfterTomorrowContainer;

        [SerializeField]
        ToggleReactiveProperty toDayTab;

        [SerializeField]
        ToggleReactiveProperty tomorrowTab;

        [SerializeField]
        ToggleReactiveProperty dayAfterTomorrowTab;

		[SerializeField]Text toDayTabText;
		[SerializeField]Text tomorrowTabText;
		[SerializeField]Text dayAfterTomorrowTabText;

        /// <summary>
        /// Marker's local position as laid out, read once the sprite sheets are loaded;
        /// TimeArrowMove offsets from it on every tick, so moves don't accumulate.
        /// </summary>
        Vector3 defultArrow = new Vector3();

		enum DAYTYPE{
			TODAY = 1,
			TOMORROW = 2,
			DAYAFTERTOMORROW = 3,
		}
		List<PrefData> p_data = new List<PrefData>();

		DAYTYPE m_dayType = DAYTYPE.TODAY;

        /// <summary>
        /// Local time at the last build or timer tick, compared by day number to notice that
        /// midnight has passed.
        /// </summary>
        DateTime BeforeTime;
        /// <summary>
        /// Set by TimeArrowMove when the day changes and cleared by the first tab handler that
        /// rebuilds; while it is set the marker is not moved.
        /// </summary>
        bool isReset = false;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
            var sheet1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.TAPPARTS,this);
            var sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN,this);
            var sheet3 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAP,this);
            // Everything below runs only after all three sprite sheet loads have finished.
            yield return Observable.WhenAll(sheet1,sheet2,sheet3).StartAsCoroutine();

			defultArrow = ArrowTrans.localPosition;

            //　今日一日
            var statusStream = toDayTab
            .ObserveEveryValueChanged(x => x.Value.isOn)
                .Publish()
                .RefCount();
            // Switching today on shows only today's panel and the time marker; AddTo ties the
            // subscription to this GameObject's lifetime.
            statusStream
            .Where(value => value == true)
                .Subscribe(_ =>
                {
                    toDayTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button_on");
                    ToDay.gameObject.SetActive(true);
                    Tomorrow.gameObject.SetActive(false);
                    DayAfterTomorrow.gameObject.SetActive(false);
                    m_dayType = DAYTYPE.TODAY;
                    ArrowPoint.gameObject.SetActive(true);

                    // After a day change the existing cells belong to the old day, so the
                    // generated ones are destroyed (objects named DefultTimeObject are kept) and
                    // rebuilt from the new local date.
                    if (isReset == true)
                    {
                        isReset = false;
                        Children3dObject().Where(g => !g.name.StartsWith("DefultTimeObject")).Destroy();

                        SettingTimeObject();
                    }
                })
            .AddTo(gameObject);
            statusStream
            .Where(value => value == false)
                .Subscribe(_ =>
                {
                    toDayTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button");
                })
            .AddTo(gameObject);

            //　明日一日
            var abilityStream = tomorrowTab
            .ObserveEveryValueChanged(x => x.Value.isOn)
                .Publish()
                .RefCount();
            // Same as today's handler, but the marker is hidden because it belongs to today's
            // timeline.
            abilityStream
            .Where(value => value == true)
                .Subscribe(_ =>
                {
                    tomorrowTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button_on");
                    ToDay.gameObject.SetActive(false);
                    Tomorrow.gameObject.SetActive(true);
                    DayAfterTomorrow.gameObject.SetActive(false);
                    m_dayType = DAYTYPE.TOMORROW;
                    ArrowPoint.gameObject.SetActive(false);

                    if (isReset == true)
                    {
                        isReset = false;
                        Children3dObject().Where(g => !g.name.StartsWith("DefultTimeObject")).Destroy();


                        SettingTimeObject();
                    }
                })
            .AddTo(gameObject);
            abilityStream
            .Where(value => value == false)
                .Subscribe(_ =>
                {
                    tomorrowTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button");
                })
            .AddTo(gameObject);

            //　明後日一日
            var gearStream = dayAfterTomorrowTab
            .ObserveEveryValueChanged(x => x.Value.isOn)
                .Publish()
                .RefCount();
            gearStream
            .Where(value => value == true)
                .Subscribe(_ =>
                {
                    dayAfterTomorrowTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button_on");
                    ToDay.gameObject.SetActive(false);
                    Tomorrow.gameObject.SetActive(false);
                    DayAfterTomorrow.gameObject.SetActive(true);
                    m_dayType = DAYTYPE.DAYAFTERTOMORROW;
                    ArrowPoint.gameObject.SetActive(false);

                    if (isReset == true)
                    {
                        isReset = false;
                        // The screen is hidden while its cells are rebuilt; SettingTimeObject
                        // makes it active again as its last step.
                        gameObject.SetActive(false);
                        Children3dObject().Where(g => !g.name.StartsWith("DefultTimeObject")).Destroy();
                        SettingTimeObject();
                    }
                })
            .AddTo(gameObject);
            gearStream
            .Where(value => value == false)
                .Subscribe(_ =>
                {
                    dayAfterTomorrowTab.Value.image.sprite = SpriteLoader.loadSprite("m_tab_button");
                })
                .AddTo(gameObject);

            // Cells are built once here; InvokeRepeating then calls TimeArrowMove by name every 60
            // seconds, first after 60 seconds, so the marker can lag by up to a minute.
            SettingTimeObject();
            InvokeRepeating("TimeArrowMove", 60f, 60f);
		}

		void SettingTimeObject()
		{

			DateTime nowDay = TimeUtils.GetLocalDate();

            BeforeTime = nowDay;
			toDayTabText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.MAP_EVENTSCHEDULE_06);

			DateTime Next1Sch = nowDay.AddDays(1);

			// Tab labels give month, day and the first three letters of the DayOfWeek enum name,
			// e.g. Wednesday becomes Wed.
			tomorrowTabText.text = TextLocalize.CreateText(
				CONSTPARAM.Screen_text.ENUM_ID.MAP_EVENTSCHEDULE_05, 
				Next1Sch.Month,
				Next1Sch.Day,
				Next1Sch.DayOfWeek.ToString().Remove(3)
			);

			DateTime Next2Sch = nowDay.AddDays(2);
			dayAfterTomorrowTabText.text = TextLocalize.CreateText(
				CONSTPARAM.Screen_text.ENUM_ID.MAP_EVENTSCHEDULE_05, 
				Next2Sch.Month,
				Next2Sch.Day,
				Next2Sch.DayOfWeek.ToString().Remove(3)
			);

			// Event areas are ordered by priority, highest first, then by ID ascending, so cells
			// are added to the containers in that order; areas with tm_id 0 have no time windows
			// and are skipped.
			var eventDatals = DATAPOOL.ROOT.Arealist.Values
				.Where(y => y.is_event == 1)
				.OrderByDescending(x => x.priority)
				.ThenBy(x => x.ID)
				.ToArray();

			eventDatals.ForEach(sd =>
 			{
 				if (sd.tm_id != 0) EventCellSet(sd, nowDay);
 			});
            // Places the marker for the fresh build before the screen is shown again.
            TimeArrowMove();

			gameObject.SetActive(true);
		}

		public override IEnumerator InitialRequestData()
		{
            // The screen reads only the data pool and local time, so nothing is fetched here.
            yield break;
		}

		void TimeArrowMove()
		{
			DateTime nowDay = TimeUtils.GetLocalDate();

            float distanceMove = 0;

            if (isReset == false)
            {
                ArrowPoint.transform.localPosition = defultArrow;
                // 15 units per hour and 0.25 per minute give 360 units for a full day; at 13:40
                // the marker sits 13*15 + 40*0.25 = 205 units right of its default.
                distanceMove += nowDay.Hour * 15;
                distanceMove += nowDay.Minute * 0.25f;
                Vector3 tempArrowpos = ArrowPoint.transform.localPosition;
                tempArrowpos.x = tempArrowpos.x + distanceMove;
                ArrowPoint.transform.localPosition = tempArrowpos;

                // Only the day number is compared, which catches the change at midnight; the
                // rebuild itself waits until a tab is switched on.
                if (BeforeTime.Day != nowDay.Day)
                {

                    isReset = true;

                }
            }


            // Refreshed on every tick, even while a reset is pending.
            BeforeTime = nowDay;

		}

		void EventCellSet(Datapool.Staticdata.Arealist eventData,DateTime nowDay)
		{
            // Looks up the area's time-management record; when it is missing the area is logged
            // and gets no cells.
            var tm_data = DatapoolFinderEx.findById<Datapool.Staticdata.Timemanagement,int>(DATAPOOL.ROOT.Timemanagement,eventData.tm_id);
            if(tm_data == null){
                CodexUtil.ELog("timeID Not Found:" + eventData.tm_id);
                return;
            }

			// tm_begin and tm_end are paired by index, so tm_end needs at least as many entries;
			// backNumber is the window's 1-based position, used in notification keys.
			for (int idx = 0; idx < tm_data.tm_begin.Length; idx++) {
                LastLoginTimeSet(tm_data.tm_begin[idx],tm_data.tm_end[idx],eventData,nowDay,idx + 1);
			}



		}

		void LastLoginTimeSet(int timeStamp,int endTimeStatmp, Datapool.Staticdata.Arealist eventData,DateTime nowDay,int backNumber)
		{
			// Both arguments are Unix timestamps.
			DateTime unixDateTime = TimeUtils.Unix2DateTime(timeStamp);
			DateTime unixEndDateTime = TimeUtils.Unix2DateTime(endTimeStatmp);

			//終了時刻がイベントの始まる前だった場合は確実に終了なので、通知登録解除して終わり

            if (unixEndDateTime < nowDay)
            {
                // The notification key is area ID * 100 + window number, e.g. area 12's third
                // window is 1203; a finished window's entry is removed if present and no cell is
                // built.
                if (ApplicationManager.localNotificationList != null && ApplicationManager.localNotificationList.Find(x => x.key == eventData.ID * 100 + backNumber) != null)
                {
                    ApplicationManager.NotificationData removeData = ApplicationManager.localNotificationList.Find(x => x.key == eventData.ID * 100 + backNumber);
                    ApplicationManager.localNotificationList.Remove(removeData);
                }
                return;
            }

            // Windows starting after the end of the day after tomorrow fall beyond the three tabs.
            if (nowDay.Date.AddDays(3) <= unixDateTime)
            {
                return;
            }

			TimeSpan subTimeSpan = unixEndDateTime - nowDay;
            TimeSpan compareTimeSpan = nowDay - unixDateTime;

            //４８時間以内にイベントが行われるイベントが対象になるかは終了時間が来てるかを調べる
            //終了時間が未到達であれば４８時間以内にどの期間かを調べる
			if (nowDay < unixEndDateTime)
			{

				//1日後の時間を作る

				DateTime toDayDate = new DateTime(
					nowDay.AddDays(1).Year, 
					nowDay.AddDays(1).Month, 
					nowDay.AddDays(1).Day
				);

				// toDayDate and toDay2Date are midnight at the start of tomorrow and of the day
				// after; a window whose end reaches either boundary spans into that day's tab.
				DateTime toDay2Date = new DateTime(
					nowDay.AddDays(2).Year, 
					nowDay.AddDays(2).Month, 
					nowDay.AddDays(2).Day
				);

                bool todayMarking = false;
                bool tommorowMarking = false;
                bool afterTommorowMarking = false;
                // A window already under way gets a today cell plus one for each later day whose
                // midnight it reaches, all flagged true; running from earlier until 03:00 the day
                // after tomorrow yields three cells.
                if (nowDay >= unixDateTime)
                {
                    ToDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, true);
                    if (toDayDate <= unixEndDateTime)
                    {
                        TomorrowDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, true);
                    }
                    if (toDay2Date <= unixEndDateTime)
                    {
                        DayAfterTomorrowSet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, true);
                    }
                }
                else if (nowDay < unixDateTime)
                { 

                    // Flags for a window not yet begun: starting today sets all three; starting
                    // tomorrow or the day after sets that day and any later one, plus the day
                    // before when the start hour is 0 (both hour-0 branches act alike). Only day
                    // and month are compared, not year.
                    if (nowDay.Day == unixDateTime.Day && nowDay.Month == unixDateTime.Month)
				    {
                        todayMarking = true;
                        tommorowMarking = true;
                        afterTommorowMarking = true;
				    }
				    else if(nowDay.AddDays(1).Day == unixDateTime.Day && nowDay.AddDays(1).Month == unixDateTime.Month)
				    {
                        tommorowMarking = true;
                        afterTommorowMarking = true;
                        if(unixDateTime.Hour == 0 && unixDateTime.Minute == 0){
                            todayMarking = true;
                        }else if(unixDateTime.Hour == 0 && unixDateTime.Minute != 0){
                            todayMarking = true;
                        }
				    }
                    else if (nowDay.AddDays(2).Day == unixDateTime.Day && nowDay.AddDays(2).Month == unixDateTime.Month)
                    {
                        afterTommorowMarking = true;
                        if (unixDateTime.Hour == 0 && unixDateTime.Minute == 0)
                        {
                            tommorowMarking = true;
                        }
                        else if (unixDateTime.Hour == 0 && unixDateTime.Minute != 0)
                        {
                            tommorowMarking = true;
                        }
                    }
                    #region DAYTYPESWITCH
                    // Which containers get a cell depends only on how far the end reaches, so a
                    // later-starting window still gets a today cell, flagged false unless marked
                    // above; tomorrow 09:00 to 18:00 gives a today cell flagged false and a
                    // tomorrow cell flagged true, while a start at 00:30 tomorrow flags today
                    // true.
                    if (toDay2Date <= unixEndDateTime)
                    {
                        ToDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, todayMarking);
                        TomorrowDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, tommorowMarking);
                        DayAfterTomorrowSet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, afterTommorowMarking);
                    }
                    else if (toDayDate <= unixEndDateTime)
                    {
                        ToDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, todayMarking);
                        TomorrowDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, tommorowMarking);
                    }
                    else if (nowDay < unixEndDateTime)
                    {
                        ToDaySet(nowDay, unixDateTime, unixEndDateTime, eventData, backNumber, todayMarking);
                    }
                    else
                    {
                        CodexUtil.DLog("3DaysOverTime:" + compareTimeSpan.Days);
                    }
                    #endregion

                }

			}//終了時間が未到達であれば４８時間以内がどの期間かを調べる

		}

        void ToDaySet(DateTime nowDay, DateTime compareTime, DateTime endTime, Datapool.Staticdata.Arealist eventData,int backNumber, bool isToDayStartEvent = true)
        {
            // Clones the EventTimeCell prefab under today's container; the 0 passed to SetData is
            // the day offset, with 1 and 2 used for the other two tabs.
            var obj = ToDayContainer.Add(this.EventTimeCell);
            obj.GetComponent<EventTimeCell>().SetData(compareTime, endTime, eventData,0,nowDay, isToDayStartEvent, backNumber);
        }
        void TomorrowDaySet(DateTime nowDay, DateTime compareTime, DateTime endTime, Datapool.Staticdata.Arealist eventData, int backNumber,bool isToDayStartEvent = true)
        {
            var obj = TomorrowContainer.Add(this.EventTimeCell);
            obj.GetComponent<EventTimeCell>().SetData(compareTime, endTime, eventData,1,nowDay, isToDayStartEvent, backNumber);
        }
        void DayAfterTomorrowSet(DateTime nowDay, DateTime compareTime, DateTime endTime, Datapool.Staticdata.Arealist eventData, int backNumber, bool isToDayStartEvent = true)
        {
            var obj = DayAfterTomorrowContainer.Add(this.EventTimeCell);
            obj.GetComponent<EventTimeCell>().SetData(compareTime, endTime, eventData,2,nowDay, isToDayStartEvent, backNumber);
        }

        public override void onBackPressed()
        {
            // Both back paths store the same home_option_id before the base handler runs.
            TemporarilySaved.home_option_id = 1;

            base.onBackPressed(); 

        }

        public override void OnBackKeyPressed()
        {
            TemporarilySaved.home_option_id = 1;

            base.OnBackKeyPressed();

        }


    }
}
