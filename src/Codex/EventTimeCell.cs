/*
 * Fills one row of an event timetable from an event's start and end, its data record and a
 * reference "today", then sizes and places a bar on a horizontal time axis. SetData colours the
 * name by event kind, loads the banner asynchronously, writes the start and end texts and works
 * out, through a chain of date cases, whether the event began before today, a bar width and
 * several offsets. It hands all of these to SetTimeObjectPosition, which turns them into the bar's
 * local x position and width. SetData also wires the check button to add or remove an entry in the
 * shared ApplicationManager.localNotificationList, keyed by data.ID * 100 + backNumber. Once the
 * start time has passed, the button is shown as unavailable and disabled.
 */
using Datapool.Staticdata;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;


namespace Codex
{
    public class EventTimeCell:MonoBehaviour
    {
        // 原点ボタンの横幅
        private const float HALF_ANTIME_POSITION = 9f;
        private const float ONE_MINUTE_POSITION = 0.3f;
        private const float ONE_MINUTE_POSITION_UP = 0.25694445f;
        // 0時1時ある図面に対して１分の目盛
        private const float DAY_ONE_TIME_POSITION = 18f;
        private const float DAY_ONE_TIME_POSITION_UP = 15.416667f;
        //１日になるときの大きさ
        private const float DAY_MAX_POSITION = 400f;
        private const float ONE_DAY_MAX_POSITION = 370f;
        
        //画面右下の原点の位置
        #region 原点位置
        private const float ZERO_POSITION = 156f;
        private const float END_POSITION = 516f;
        #endregion

        //30Mの目盛りは7.5ピクセル
        private const float HALF_AN_HOUR_POSITION=15f/2;
        //1HORは15ピクセル
        private const float HOUR_POSITION=15;
        //0時より前の場合の座標
        private const float ZERO_BEFORE = -200f;
        
        //3時間の場合は45ピクセル
        private const float THREE_TIME=45f;
        private const float ONE_TIME = 15f;
        private const float ONE_MINUTE = 0.25f; // 15 / 60
        
        /// <summary>
        /// Public shared constant with UTC kind.
        /// </summary>
        public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        
        /// <summary>
        /// Compared against data.is_event in SetData. Values start at 1, so WEEK is 2 and CAMPAOGM
        /// is 3. Any other value leaves the name text's color as it already was.
        /// </summary>
        private enum EVENTNUM:int
        {
            ADVENT = 1,
            WEEK,
            CAMPAOGM
        }
        
        /// <summary>
        /// Inspector colors for the event name, picked by the EVENTNUM value of data.is_event.
        /// </summary>
        [SerializeField]
        private Color AdventColor = Color.white;
        [SerializeField]
        private Color WeekColor = Color.white;
        [SerializeField]
        private Color CampaignColor = Color.white;
        
        //機能Object
        [SerializeField]
        private GameObject BaseObject;
        /// <summary>
        /// Bar whose RectTransform width and local position SetTimeObjectPosition sets. It is
        /// activated together with BaseObject.
        /// </summary>
        [SerializeField]
        private GameObject TimeObject;
        
        //チェックのボタン
        [SerializeField]
        private Button checkButton;
        //時刻表示テキスト
        [SerializeField]
        private Text HoldingText;
        [SerializeField]
        private Text HoldingDayText;
        [SerializeField]
        private Text EndText;
        [SerializeField]
        private Text EndDayText;
        [SerializeField]
        private Text eventName;
        [SerializeField]
        private Text Tiruda;
        [SerializeField]
        private Image bannerImage;
        
        //チェックImage
        [SerializeField]
        private Image checkImage;
        
        /// <summary>
        /// Shown instead of checkImage while a notification entry exists for this cell's key.
        /// </summary>
        [SerializeField]
        private Image onCheckImage;

        /// <summary>
        /// Compares year, day and month one field at a time rather than as whole dates. It returns
        /// false as soon as any single field of begin is greater than the same field of now, and
        /// true otherwise.
        /// </summary>
        private bool isDayPastCheck(DateTime begin, DateTime now)
        {
            if (begin.Year > now.Year)
            {
                return false;
            }
            if (begin.Day > now.Day)
            {
                return false;
            }
            if (begin.Month > now.Month)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirror of isDayPastCheck. It returns false as soon as any single field of now is smaller
        /// than the same field of end, checked in the order year, day, month.
        /// </summary>
        private bool isDayFufutrCheck(DateTime now, DateTime end)
        {
            if (now.Year < end.Year)
            {
                return false;
            }
            if (now.Day < end.Day)
            {
                return false;
            }
            if (now.Month < end.Month)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an x offset. If today is false it returns 18. For a start at 23:xx it returns 18
        /// minus 0.3 per minute, so 23:20 gives 18 - 6 = 12. Every other start gives 0.
        /// </summary>
        private float DrawPointCheck(DateTime begin, bool today)
        {
            if (!today)
            {
                return DAY_ONE_TIME_POSITION;
            }
            if (begin.Hour >= 23)
            {
                if (begin.Minute != 0)
                {
                    return DAY_ONE_TIME_POSITION - ONE_MINUTE_POSITION * begin.Minute;
                }
                return DAY_ONE_TIME_POSITION;
            }
            return 0f;
        }

        /// <summary>
        /// The condition is true only when end.Hour is exactly 1. At 01:00 it returns 18. At 01:xx
        /// it returns the raw minute count, so 01:25 gives 25. Every other hour gives 0.
        /// </summary>
        private float DrawOutPointCheck(DateTime end)
        {
            if (end.Hour <= 1 && end.Hour > 0)
            {
                if (end.Minute == 0)
                {
                    return DAY_ONE_TIME_POSITION;
                }
                return end.Minute;
            }
            return 0f;
        }
        
        // 2016/08/05
        // 0時以降開始のイベントを修正
        // 昨日の23からのイベントが登録されていたから 今日の0から1時までのみ表示するようにした
        public void SetData(DateTime begin,DateTime end
                            ,Arealist data,int addDay,DateTime nowDay
                            , bool isToDayStartEvent,int backNumber)
        {
            // Only the color changes here. The name text itself is set further down from
            // data.name.
            if (data.is_event == (int)EVENTNUM.ADVENT)
            {
                eventName.color = AdventColor;
            }
            else if (data.is_event == (int)EVENTNUM.WEEK)
            {
                eventName.color =  WeekColor;
            }
            else if (data.is_event == (int)EVENTNUM.CAMPAOGM)
            {
                eventName.color =  CampaignColor;
            }

            // イベント一覧画面に最初遷移したとき、バナーが表示されないバグの修正
            bannerImage.enabled = false;
            // The banner stays hidden until the sprite finishes loading. The UniRx coroutine
            // callback then assigns the sprite and shows the image.
            AssetLoader.loadSprite ("IMG/Banner/EventStage/"+data.banner)
                .StartAsCoroutine (img => {
                    bannerImage.sprite = img;
                    bannerImage.enabled = true;
                });
            
            
            bool isAddCheck = true;
            //ここはデバック用なので本番時は消す
            DateTime nowLocalDay = nowDay;
            // A non-zero addDay moves the reference day, so every later date comparison in SetData
            // uses the shifted day. The nowDay parameter itself is not shifted and is still used
            // for the button checks.
            if (addDay != 0)
            {
                nowLocalDay = nowLocalDay.AddDays(addDay);
                isAddCheck = false;
            }
            
            
            //2016/09/05 EventTImeの情報のズレ直す
            bool isDayCheck = false;
            // Midnight at the start of the day after the reference day. It is used to find events
            // that begin between 00:00 and 01:00 of that day.
            DateTime nextDay = new DateTime(nowLocalDay.AddDays(1).Year,nowLocalDay.AddDays(1).Month,nowLocalDay.AddDays(1).Day);
            
            
            float sizeData = 0f;
            int DayOneTimeStartSituation = 0;
            
            HoldingDayText.text = begin.ToString("M/d");
            HoldingText.text = begin.ToString("HH:mm");

            // For non-JP builds the Tiruda text is replaced with "-". JP builds keep whatever text
            // the prefab already holds.
            if (!ApplicationManager.IsJpApp) {
                Tiruda.text = "-";
            }
            
            //次の日の１時からイベント開始
            bool isToDayTomorrowOneTimestart=false;
            float tomorrowOneTimestartTime = 0f;
            
            EndDayText.text = end.ToString("M/d");
            EndText.text = end.ToString("HH:mm");
            eventName.text = data.name;
            
            
            bool startEvent = false;
            float startEventTime = 0f;
            
            // The event counts as already started when begin's date is before today's. When
            // the day numbers are equal it also counts if the months differ, since the date then
            // lies in another month.
            if(nowLocalDay.Date > begin.Date)
            {
                startEvent = true;
            }
            else if(nowLocalDay.Day == begin.Day)
            {
                if(nowLocalDay.Month != begin.Month)
                {
                    startEvent = true;
                }
            }
            
            if(startEvent)
            {
                // Runs only when begin falls on the day before the reference day (same day and
                // month). A start of 23:00 leaves startEventTime at 0. A start at 23:40 sets it to
                // 40, which SetTimeObjectPosition later turns into an x offset of 40 * 0.25 = 10.
                // Any other hour leaves it at 0.
                if(nowLocalDay.AddDays(-1).Day == begin.Day)
                {
                    if(nowLocalDay.AddDays(-1).Month == begin.Month)
                    {
                        if(begin.Hour == 23 && begin.Minute == 0)
                        {
                            // 23時0分
                            startEventTime = 0f;
                        }else if(begin.Hour == 23 && begin.Minute != 0)
                        {
                            // 23時から
                            startEventTime = begin.Minute;
                        }
                    }
                }
            }
            
            // When the caller says the event does not start in today's view, the values computed
            // above are dropped. SetTimeObjectPosition then receives size 0 and treats the bar as
            // not started, placing it by begin's clock time.
            if(!isToDayStartEvent)
            {
                sizeData = 0;
                startEventTime=0;
                startEvent=false;
            }else
            {
                // 追加された処理:2016/08/05
                // 表示したいイベントのCellをを今日の0-1時にくる用に改造した
                if (nextDay.Day == begin.Day && nextDay.Month == begin.Month && begin <= nextDay.AddHours(1))
                {
                    // Case for a start on the next day at or before 01:00. Width is 18 minus 0.3
                    // per minute since midnight, so 00:20 gives 18 - 6 = 12. startEventTime
                    // becomes 1520, which SetTimeObjectPosition multiplies by 0.25 to get an
                    // offset of 380. DayOneTimeStartSituation becomes hour plus minute, here 0 +
                    // 20 = 20. isDayCheck then makes SetTimeObjectPosition take its next-day
                    // branch.
                    sizeData = DAY_ONE_TIME_POSITION;
                    sizeData -= (begin.Hour * 60 + begin.Minute) * ONE_MINUTE_POSITION;
                    
                    startEventTime = 1500 + begin.Minute;
                    
                    DayOneTimeStartSituation = begin.Minute+begin.Hour;
                    
                    startEvent = true;
                    
                    isDayCheck=true;
                    
                }else if(end.Day != nowLocalDay.Day )
                {
                    
                    // The width scales with the duration in minutes, using 0.3 per minute up to 3
                    // hours and 0.25694445 beyond that. For example, 2 hours gives 120 * 0.3 = 36,
                    // and 5 hours gives 300 * 0.25694445 ≈ 77.08. The result is capped at 400.
                    TimeSpan sa = end - begin;
                    CodexUtil.DLog(sa.ToString());
                    float totalSa = (float)sa.TotalMinutes;
                    if(sa.TotalHours > 3)
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION_UP;
                    }else
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION;
                    }
                    if(sizeData > DAY_MAX_POSITION)
                    {
                        sizeData = DAY_MAX_POSITION;
                    }
                    //終わり日に更に翌日の1時のイベントを実装場合の追加処理
                    if(end.Day == nowLocalDay.AddDays(1).Day
                       && end.Month == nowLocalDay.AddDays(1).Month)
                    {
                        // Extra handling for events that end in the first hour of the next day;
                        // the result replaces the width computed above. An end at 01:00 gives the
                        // full 400. An end at 00:00 gives a fixed literal width. An end at 00:xx
                        // depends on the duration, covered below.
                        if(end.Hour == 0)
                        {
                            if(end.Minute != 0)
                            {
                                // The first test is implied by the second, so this branch means
                                // any duration over 26 hours. The width is 400 minus 0.25694445
                                // per minute past midnight, so an end at 00:30 gives about 392.29.
                                if(sa.TotalHours > 3 && sa.TotalHours > 26)
                                {
                                    sizeData = DAY_MAX_POSITION;
                                    sizeData -= end.Minute * ONE_MINUTE_POSITION_UP;
                                }else if(sa.TotalHours > 3 && sa.TotalHours <= 26)
                                {
                                    // Durations from just over 3 up to 26 hours are rescaled
                                    // without the 400 cap. startEventTime adds 0.25 per minute.
                                    // The width then either loses the minutes past midnight, when
                                    // begin is not on the reference day, or gains a flat 15, when
                                    // it is.
                                    sizeData = totalSa * ONE_MINUTE_POSITION_UP;
                                    sizeData += startEventTime * ONE_MINUTE;
                                    if(begin.Day != nowLocalDay.Day)
                                    {
                                        sizeData -= end.Minute * ONE_MINUTE_POSITION_UP;
                                    }else
                                    {
                                        sizeData += ONE_TIME;
                                    }
                                }else
                                {
                                    sizeData = totalSa * ONE_MINUTE_POSITION;
                                }
                                
                            }else
                            {
                                sizeData = 384.58334f;
                            }
                        }else if(end.Hour == 1 && end.Minute == 0)
                        {
                            sizeData = DAY_MAX_POSITION;
                        }
                    }
                }else if(end.Day == nowLocalDay.Day
                         && end.Month == nowLocalDay.Month
                         && begin.Day == nowLocalDay.Day
                         && begin.Month == nowLocalDay.Month)
                {
                    // どっちも今日スタート　今日終わり
                    TimeSpan sa = end - begin;
                    // Both ends fall on the reference day, so the width is just the scaled
                    // duration, with no cap and no offsets. For example, 10:00–11:30 gives 90 *
                    // 0.3 = 27.
                    float totalSa = (float)sa.TotalMinutes;
                    if(sa.TotalHours > 3)
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION_UP;
                    }else
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION;
                    }
                }else if(end.Day == nowLocalDay.Day && end.Month == nowLocalDay.Month)
                {
                    //今日終わり
                    TimeSpan sa = end - begin;
                    float totalSa = (float)sa.TotalMinutes;
                    // The event ends today, and the end is judged by its clock time, not by its
                    // duration. With no 23:xx start offset and an end by 02:59, 0.3 per minute
                    // since midnight plus 18 is used. For example, an end at 01:30 gives 90 * 0.3
                    // + 18 = 45. It also records 90 + 60 = 150 as the value SetTimeObjectPosition
                    // uses for its three-hour branch.
                    if(startEventTime == 0f && end.Hour <= 2)
                    {
                        if(end.Hour == 2 && end.Minute == 0)
                        {
                            sizeData = end.Hour * 60 * ONE_MINUTE_POSITION;
                            sizeData += DAY_ONE_TIME_POSITION;
                            isToDayTomorrowOneTimestart=true;
                            tomorrowOneTimestartTime = end.Hour*60+end.Minute+60;
                        }else if(end.Minute != 0 && end.Hour == 2)
                        {
                            sizeData = ((end.Hour*60+end.Minute)* ONE_MINUTE_POSITION_UP);
                            sizeData += DAY_ONE_TIME_POSITION;
                        }else if(end.Hour < 2)
                        {
                            sizeData = ((end.Hour*60+end.Minute)* ONE_MINUTE_POSITION);
                            sizeData += DAY_ONE_TIME_POSITION;
                            isToDayTomorrowOneTimestart=true;
                            tomorrowOneTimestartTime = end.Hour*60+end.Minute+60;
                        }else
                        {
                            sizeData = ((end.Hour*60+end.Minute)* ONE_MINUTE_POSITION_UP);
                            
                        }
                    }else if(startEventTime != 0f)
                    {
                        // A 23:xx start from yesterday is known here, so the width falls back to
                        // the scaled duration, as for events that start and end today.
                        if(sa.TotalHours > 3)
                        {
                            sizeData = totalSa * ONE_MINUTE_POSITION_UP;
                        }else
                        {
                            sizeData = totalSa * ONE_MINUTE_POSITION;
                        }
                            
                    }else if(end.Hour >= 2)
                    {
                        if(end.Hour == 2 && end.Minute == 0)
                        {
                            sizeData = 0.90000004f;
                            sizeData += DAY_ONE_TIME_POSITION_UP;
                        }else
                        {
                            // A later end uses 0.25694445 per minute since midnight plus
                            // 15.416667. For example, 05:00 gives 300 * 0.25694445 + 15.416667 ≈
                            // 92.5.
                            sizeData = ((end.Hour*60+end.Minute)* ONE_MINUTE_POSITION_UP);
                            sizeData += DAY_ONE_TIME_POSITION_UP;
                        }
                    }else
                    {
                        sizeData = ((end.Hour*60+end.Minute)* ONE_MINUTE_POSITION);
                    }
                    
                }else if(end.Day == nowLocalDay.Day &&
                         end.Month != nowLocalDay.Month)
                {
                    // The end has today's day number but a different month, so it lies in another
                    // month. The width is the scaled duration, capped at 400 as in the multi-day
                    // branch.
                    TimeSpan sa = end - begin;
                    CodexUtil.DLog(sa.ToString());
                    float totalSa = (float)sa.TotalMinutes;
                    if(sa.TotalHours > 3)
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION_UP;
                    }else
                    {
                        sizeData = totalSa * ONE_MINUTE_POSITION;
                    }
                    if(sizeData > DAY_MAX_POSITION)
                    {
                        sizeData = DAY_MAX_POSITION;
                    }
                }
                
            }
            //Notificationボタンの処理
            bool bunnedCheck = false;

            // The key packs the event ID and backNumber into one int, so ID 12 with backNumber 3
            // gives 1203. The same formula is used in the click handler, so the icons shown here
            // match what a click toggles.
            if( ApplicationManager.localNotificationList != null )
            {
                if( ApplicationManager.localNotificationList.Find(x=>x.key == data.ID * 100 + backNumber ) != null)
                {
                    bunnedCheck = true;
                }
            }

            if (bunnedCheck == false)
            {
                checkImage.gameObject.SetActive(true);
                onCheckImage.gameObject.SetActive(false);
            }
            else
            {
                checkImage.gameObject.SetActive(false);
                onCheckImage.gameObject.SetActive(true);
            }

            // Compares against the unshifted nowDay, not nowLocalDay. The hierarchy must hold a
            // direct child named "BaseImage" with a direct child "Notification" that carries an
            // Image component, because both lookups are dereferenced without a check.
            if( nowDay >= begin )
            {
                // スイッチをOff表示
                checkButton.image.sprite = SpriteLoader.loadSprite( "m_checkbox_impossibility" );
                //通知アイコンのタッチ操作を無効
                var bg = gameObject.Children().FirstOrDefault(x => x.name=="BaseImage");
                var notification = bg.Children().FirstOrDefault( x => x.name=="Notification" );
                var img = notification.GetComponent<Image>();
                img.sprite = SpriteLoader.loadSprite( "m_notification_impossibility" );
                // チェックボタンの無効化
                checkButton.enabled = false;
            }

	        // The time is read again at click time because the cell can stay on screen past the
	        // start time. Each click toggles one entry for this cell's key. Once the start has
	        // passed, a click can only remove an entry and disables the button. AddTo ties the
	        // subscription's disposal to this GameObject's destruction.
	        checkButton.OnClickAsObservable().Subscribe(_ =>
	        {
                // ボタンの実行直前に現在時刻を確認し始まってるかを確認し始まってたらボタンを実行できないようにする
                nowDay = TimeUtils.GetLocalDate();

                if( nowDay >= begin)
                {
                    checkButton.enabled = false;
                    if (ApplicationManager.localNotificationList != null)
                    {
                        if( ApplicationManager.localNotificationList.Find(x=>x.key ==data.ID * 100+backNumber) != null )
                        {
                            var temp = ApplicationManager.localNotificationList.Find(x => x.key == data.ID * 100+backNumber);
                            ApplicationManager.localNotificationList.Remove(temp);
                            checkImage.gameObject.SetActive(true);
                            onCheckImage.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    //Scheduleの格納処理
                    if (ApplicationManager.localNotificationList != null)
                    {
                        if( ApplicationManager.localNotificationList.Find(x=>x.key == data.ID * 100+backNumber) != null )
                        {
                            var temp = ApplicationManager.localNotificationList.Find(x => x.key == data.ID * 100+backNumber);
                            ApplicationManager.localNotificationList.Remove(temp);
                            checkImage.gameObject.SetActive(true);
                            onCheckImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            // The notification fires at the event's begin time, and the message is
                            // the event name followed by "Start!!". The icons switch to the
                            // checked state.
                            ApplicationManager.NotificationData temp = new ApplicationManager.NotificationData();
                            temp.key = data.ID * 100+backNumber;
                            temp.unixtime = begin;
                            temp.message = data.name + "Start!!";
                            ApplicationManager.localNotificationList.Add(temp);
                            checkImage.gameObject.SetActive(false);
                            onCheckImage.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        ApplicationManager.NotificationData temp = new ApplicationManager.NotificationData();
                        temp.key = data.ID * 100+backNumber ;
                        temp.unixtime = begin;
                        temp.message = data.name+"Start!!";
                        // The shared list is created on the first add. Later cells then take the
                        // Find branch above.
                        ApplicationManager.localNotificationList = new System.Collections.Generic.List<ApplicationManager.NotificationData>();
                        ApplicationManager.localNotificationList.Add(temp);
                        checkImage.gameObject.SetActive(false);
                        onCheckImage.gameObject.SetActive(true);
                    }
                }
	
	        }).AddTo(this.gameObject);
            
            // The arguments are positional, so they land in differently named parameters.
            // startEvent goes to beforeDay, sizeData to size, isToDayTomorrowOneTimestart to
            // isDayThreeTime and tomorrowOneTimestartTime to DayThreeTimeNum. startEventTime goes
            // to difference, isDayCheck to tomorrowStart and DayOneTimeStartSituation to
            // tomorrowOneTimeStartTime.
            SetTimeObjectPosition(begin,end,nowDay,startEvent,sizeData,isToDayTomorrowOneTimestart,tomorrowOneTimestartTime,startEventTime,isDayCheck,DayOneTimeStartSituation);
        }

        public void ButtonEnabled( bool enabled )
        {
            // Only the Button component's enabled flag changes. The check sprites and the
            // notification list are left as they are.
            this.checkButton.enabled = enabled;
        }

        /// <summary>
        /// The x position starts at -200. A bar that is not already running gets 15 plus 15 per
        /// hour plus 0.25 per minute of begin, so 10:30 gives -200 + 15 + 150 + 7.5 = -27.5. Its
        /// width is capped at 400 and loses 15 unless the event ends on now's date. A bar that
        /// started earlier gets difference * 0.25 instead, so 40 gives -190 and 1520 gives 180.
        /// </summary>
        private void SetTimeObjectPosition(DateTime begin,DateTime end,DateTime now,bool beforeDay,float size,bool isDayThreeTime
                                            ,float DayThreeTimeNum,float difference,bool tomorrowStart,int tomorrowOneTimeStartTime)
        {
            Vector3 pos = new Vector3(ZERO_BEFORE,0f,0f);
            if(!beforeDay)
            {
                //プラスとプラスじゃ境目が合わないのでミルからプラスする
                pos.x += 15f;
                
                //区分時間の横幅が15pxになっているのでそこからプラスしていく
                pos.x += begin.Hour * 15;
                pos.x += begin.Minute * 0.25f;
                
                if(size >= DAY_MAX_POSITION)
                {
                    size = DAY_MAX_POSITION ;
                }
                if(now.Day == end.Day && now.Month == end.Month)
                {
                    // 本日終了
                }else
                {
                    size -= 15;
                }
            }
            else
            {
                // 今日の日付の0時基準にしているので
                // 今日の日付の0時から下回っている時間はマイナス設定する
                pos.x += difference * 0.25f;
                if(size >= DAY_MAX_POSITION)
                {
                    size = DAY_MAX_POSITION;
                    // The width is trimmed by the same amount the bar moved right, but only when
                    // it reached the 400 cap.
                    size -= difference * 0.25f;                
                }
            }
            
            TimeSpan willNowSa=end-begin;
            if(!tomorrowStart)
            {
                // Small corrections for events shorter than 3 hours. A start yesterday before
                // 23:00 moves left by its distance to 23:00, so 21:30 gives 30 + 7.5 = 37.5.
                // Because TotalHours equals TotalMinutes / 60, the two added terms are equal; a
                // 2-hour event adds 0.83 * 1.5 twice, 2.49 in all.
                if(willNowSa.TotalHours < 3)
                {
                    if(begin.Day == now.AddDays(-1).Day
                        && begin.Hour < 23)
                    {
                        pos.x -= (23 - begin.Hour )* 15;
                        pos.x -= begin.Minute * 0.25f;
                    }
                    if(willNowSa.TotalHours >= 1)
                    {
                        float wakuHour = (float)willNowSa.TotalHours;
                        float wakuMinute =(float)willNowSa.TotalMinutes;
                        pos.x += 0.83f*(3f/wakuHour);
                        if(wakuMinute != 0)
                        {
                            pos.x += 0.83f*(3f/(wakuMinute/60f));
                        }
                    }else if(willNowSa.Minutes != 0)
                    {
                        // 1時間未満
                        float wakuMinute =(float)willNowSa.TotalMinutes;
                        pos.x += 0.83f*(3f/(wakuMinute/60f));
                        
                    }
                }else if(isDayThreeTime)
                {
                    // 3時間のみの場合
                    pos.x += 0.83f*(3f/(DayThreeTimeNum/60f));
                }
            }else
            {
                // 次の日の1時から開始しているイベント
                pos.x += 0.83f*(3f/((60-tomorrowOneTimeStartTime)/60f));
            }
            
            // 上記の計算を元にサイズを決める
            var add = TimeObject.GetComponent<RectTransform>().sizeDelta;
            // Only the width of sizeDelta is replaced; the height keeps its current value.
            add.x = size;
            TimeObject.GetComponent<RectTransform>().sizeDelta = add;
            TimeObject.gameObject.SetActive(true);
            TimeObject.transform.localPosition = pos;
            TimeObject.gameObject.SetActive(true);
            BaseObject.SetActive(true);
        }

        void OnDestroy(){
            // Releases this cell's reference to the loaded banner sprite when the cell is
            // destroyed.
            bannerImage.sprite = null;
        }

    }

}
