/*
 * Fills one selectable cell for an event area: name, floor count, multiplayer label, new/clear
 * badges, boss thumbnail, event and bonus countdowns, ticket count, quest marker, ranking marker
 * and detail button. SetData is the entry point and must run before the cell is used, because
 * every other method reads the sdArea it stores. DrawEventContants works out eventEndDate,
 * boostEndDate and isEndlessEvent; UpdateEventTime reads them and hands each remaining span to
 * ConvertText, once at setup and then every 60 seconds on a timer. A click emits the stored area
 * with its event end time, and OnDestroy stops the timer.
 */
using Codex;
using Codex.Quest;
using Datapool;
using Datapool.Staticdata;
using Newtonsoft.Json;
using jalraren.battle.v20150427;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CONSTPARAM;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class EventSelectItem : Object2D
    {
        [SerializeField]
        private Text EventName;

        [SerializeField]
        private Text FloorNumText;

        [SerializeField]
        private Text AtText;

        [SerializeField]
        private Text AtLText;

        [SerializeField]
        private Text TicketNum;

        [SerializeField]
        private Image ModeLabel;

        [SerializeField]
        private Image DropPerImage;

        [SerializeField]
        private Image Thumbnail;

        [SerializeField]
        private Image Element;

        [SerializeField]
        private Image New;

        [SerializeField]
        private Image Clear;

        [SerializeField]
        private Image notContinue;

        [SerializeField]
        private Image Ticket;

        [SerializeField]
        private Image questicon;

        [SerializeField]
        private Image RankingImage;

        [SerializeField]
        private Button SelfButton;

        /// <summary>
        /// The At/NearEnd/End objects belong to the bonus countdown; the matching objects ending in
        /// L belong to the event countdown (see ConvertText).
        /// </summary>
        [SerializeField]
        private GameObject At;

        [SerializeField]
        private GameObject AtL;

        [SerializeField]
        private GameObject NearEnd;

        [SerializeField]
        private GameObject NearEndL;

        [SerializeField]
        private GameObject End;

        [SerializeField]
        private GameObject EndL;

        [SerializeField]
        private GameObject TicketBack;

        [SerializeField]
        private GameObject BonusTimeTextBase;

        [SerializeField]
        private Button EventDetailButton;

        [SerializeField]
        private GameObject DetailWebViewDialog;

        /// <summary>
        /// Set by SetData and read by every other method, so none of them can run before SetData.
        /// </summary>
        private Arealist sdArea;

        /// <summary>
        /// Stays 0 when the area has no time window or none of its windows is active.
        /// </summary>
        private long eventEndDate;

        /// <summary>
        /// True when the area has tm_id 0; the event countdown is then never drawn.
        /// </summary>
        private bool isEndlessEvent;

        /// <summary>
        /// A value of 0 means no active bonus window, and ConvertText then leaves all bonus
        /// indicators hidden.
        /// </summary>
        private long boostEndDate;

        /// <summary>
        /// Holds the 60-second refresh subscription so OnDestroy can stop it.
        /// </summary>
        private IDisposable dispose;

        /// <summary>
        /// Per-stage progress, collected by SetNewIcon to choose between the NEW badge, the CLEAR
        /// badge or neither.
        /// </summary>
        private enum STAGE_STATE
        {
            DEFAULT,
            CLEAR,
            NEW
        }

        public IObservable<Tuple<Arealist, long>> OnClickCellAsObservable()
        {
            // The fields are read when the click happens, not when subscribing, so a cell filled
            // after subscribing still emits its current area and end time.
            return Observable.Select<Unit, Tuple<Arealist, long>>(SelfButton.OnClickAsObservable(), (Unit _) => Tuple.Create<Arealist, long>(this.sdArea, eventEndDate));
        }

        public void SetData(Arealist areaInfo)
        {
            sdArea = areaInfo;
            // The 'cannot continue' marker is shown or hidden on every call, so a reused cell does
            // not keep a stale state.
            notContinue.enabled = StageUtil.NotContinue(sdArea);
            EventName.text = sdArea.name;
            string text;
            try
            {
                // The route data key is "a" plus the area ID (area 12345 gives "a12345"). A failed
                // lookup or parse is rethrown with the area ID in the message.
                text = DatapoolFinderEx.findById<string, string>(DATAPOOL.ROOT.stageroute_js, "a" + areaInfo.ID);
                // The parsed map goes into the shared DATAPOOL.ROOT.stageRouteData and replaces
                // whatever the last filled cell left there; the next line reads it straight back.
                DATAPOOL.ROOT.stageRouteData = JsonConvert.DeserializeObject<TmxMap>(text);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("[areaId] :{0} , [ex.Message] :{1}", areaInfo.ID, ex.Message));
            }
            // The floor count is the highest Floor of any layer (layers with floors 1, 2, 2, 3
            // give 3). Max throws if the map has no layers.
            int floorNum = Enumerable.Max(from x in DATAPOOL.ROOT.stageRouteData.layers select x.Floor);
            FloorNumText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_07, floorNum);
            if (sdArea.is_multi == 1)
            {
                ModeLabel.sprite = SpriteLoader.loadSprite("m_label_multi");
            }
            else
            {
                ModeLabel.enabled = false;
            }
            SetNewIcon();
            // Draws the boss thumbnail and element as a coroutine with a default token, so nothing
            // here cancels it.
            Observable.StartAsCoroutine<Unit>(Observable.FromCoroutine(() => DrawTumbnail(), false), new CancellationToken());
            // Must run before the timer below: it sets the end dates that UpdateEventTime reads,
            // and it draws the first countdown itself.
            DrawEventContants();
            // The ticket comes only from the first stage of the area; First throws if the area has
            // no stages.
            Stagelist stage = Enumerable.First(StageUtil.GetStageSDList(sdArea));
            SetTicketData(stage.ticket);
            // The first tick comes at zero delay, then one every 60 seconds. AddTo ends the
            // subscription with the GameObject, and OnDestroy also disposes it.
            dispose = ObservableExtensions.Subscribe(Observable.Timer(TimeSpan.FromSeconds(0.0), TimeSpan.FromSeconds(60.0)), delegate
            {
                UpdateEventTime();
            }).AddTo(base.gameObject);
            // The quest marker is only switched on here; a false result leaves it as it was.
            if (IsReceivedQuest())
            {
                questicon.enabled = true;
            }
            InitializeDetailButton(areaInfo);
            RankingEventTarget();
        }

        /// <summary>
        /// True when some unexpired received quest has an open, uncleared task that points at this
        /// area or one of its stages, or when a subjugation quest matches one of its stages.
        /// </summary>
        private bool IsReceivedQuest()
        {
            if (DATAPOOL.ROOT.questReceives != null)
            {
                // For each unexpired quest, takes only its last open task and keeps it if its
                // clear_type is 4. These are the candidates SubjugationCheck matches against.
                QuestOtukaiInfo[] subjugationQuest = (from x in DATAPOOL.ROOT.questReceives.quests
                                                      where !x.IsLimitOver()
                                                      select x.OpenOtukaiList().LastOrDefault() into x
                                                      where x.sdata.clear_type == 4
                                                      select x).ToArray<QuestOtukaiInfo>();
                IEnumerable<QuestReceiveInfo> activeQuests = from x in DATAPOOL.ROOT.questReceives.quests
                                                             where !x.IsLimitOver()
                                                             select x;
                // Flattens the open tasks of all unexpired quests, dropping clear_type 2.
                IEnumerable<QuestOtukaiInfo> otukaiList = from q in activeQuests
                                                          from x in q.OpenOtukaiList()
                                                          where x.sdata.clear_type != 2
                                                          select x;
                IEnumerable<bool> results = otukaiList.Select(delegate (QuestOtukaiInfo otukai)
                {
                    Otukailist sdata = otukai.sdata;
                    // clear_type 1 matches on the task's clear_id stage list. Every other type is
                    // matched by its region type below.
                    if (sdata.clear_type == 1)
                    {
                        foreach (int stageId in from x in sdArea.stage_id
                                                where x > 0
                                                select x)
                        {
                            if (sdata.clear_id.Contains(stageId) && !otukai.isClear)
                            {
                                return true;
                            }
                            // Any nonzero quest type from SubjugationCheck counts as a hit,
                            // whether or not the task itself is cleared.
                            if (SubjugationCheck(stageId, subjugationQuest) != 0)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    switch (sdata.prog_region_type)
                    {
                        // Region types 1 and 3 test stage membership through isRegionStage; type 2
                        // compares the region ID with the area ID itself.
                        case 1:
                        case 3:
                            foreach (int stageId in from x in sdArea.stage_id
                                                    where x > 0
                                                    select x)
                            {
                                if (otukai.isRegionStage(stageId) && !otukai.isClear)
                                {
                                    return true;
                                }
                                if (SubjugationCheck(stageId, subjugationQuest) != 0)
                                {
                                    return true;
                                }
                            }
                            break;
                        case 2:
                            if (sdata.prog_region_id == sdArea.ID && !otukai.isClear)
                            {
                                return true;
                            }
                            foreach (int stageId in from x in sdArea.stage_id
                                                    where x > 0
                                                    select x)
                            {
                                if (SubjugationCheck(stageId, subjugationQuest) != 0)
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                    // An unlisted region type matches nothing and skips the subjugation check as
                    // well.
                    return false;
                });
                // The Select is lazy, so Any evaluates tasks only until the first true result.
                return results.Any((bool x) => x);
            }
            return false;
        }

        /// <summary>
        /// Returns the type of the received quest whose subjugation task matches this stage, or 0
        /// when the stage is unknown or nothing matches.
        /// </summary>
        private int SubjugationCheck(int stageId, QuestOtukaiInfo[] list)
        {
            Stagelist stage_sd = DatapoolFinderEx.findById<Stagelist, int>(DATAPOOL.ROOT.Stagelist, stageId);
            if (stage_sd == null)
            {
                // The log takes the first five digits of the stage ID as the area ID (stage
                // 1234501 gives area "12345"), so it expects stage IDs of at least five digits.
                // Remove throws on shorter ones.
                CodexUtil.ELog(string.Format("エリア[{0}]に存在しないステージ[{1}]が設定されています", stageId.ToString().Remove(5), stageId));
                return 0;
            }
            QuestOtukaiInfo targetQuest = StageUtil.SubjugationQuestCheck(stage_sd, list);
            if (targetQuest != null)
            {
                // FirstOrDefault over ints yields 0 when no received quest has the matching ID,
                // which callers read as no match.
                return Enumerable.FirstOrDefault(from x in DATAPOOL.ROOT.questReceives.quests
                                                 where x.ID == targetQuest.sdata.quest_id
                                                 select x.Quest.type);
            }
            return 0;
        }

        /// <summary>
        /// Shows the ranking marker when a ranking is current and any nonzero stage of this area is
        /// among its counted stages or its target stages.
        /// </summary>
        private void RankingEventTarget()
        {
            if (DATAPOOL.ROOT.cacheEventRanking != null && DATAPOOL.ROOT.cacheEventRanking.info.current_rid != 0)
            {
                Eventranking ranking = DatapoolFinderEx.findById<Eventranking, int>(DATAPOOL.ROOT.Eventranking, DATAPOOL.ROOT.cacheEventRanking.info.current_rid);
                IEnumerable<int> enumerable = from id in sdArea.stage_id
                                              where id != 0
                                              select id;
                // Counted stages are checked first; the target list is built only when none of
                // them match.
                bool flag = enumerable.Any((int id) => ranking.count_stage_id.Contains(id));
                if (!flag)
                {
                    int[] stage_ids = (from sd in ranking.target
                                       select sd.stage_id).ToArray();
                    bool flag2 = enumerable.Any((int id) => stage_ids.Contains(id));
                    flag = flag2;
                }
                RankingImage.enabled = flag;
            }
            else
            {
                RankingImage.enabled = false;
            }
        }

        /// <summary>
        /// Hides the detail button when the area has no ev_html. Otherwise a click opens
        /// DetailWebViewDialog with that HTML, and both subscriptions end with this component.
        /// </summary>
        private void InitializeDetailButton(Arealist areaInfo)
        {
            if (EventDetailButton == null || areaInfo == null)
            {
                CodexUtil.ELog("InitializeDetailButtonError");
            }
            else if (string.IsNullOrEmpty(areaInfo.ev_html))
            {
                EventDetailButton.SetActive(false);
            }
            else
                EventDetailButton.OnClickAsObservable().Subscribe(delegate
                {
                    SingletonBase<ScreenManager>.Instance.ShowDialog(DetailWebViewDialog, areaInfo.ev_html, false).Subscribe().AddTo(this);
                }).AddTo(this);
        }

        /// <summary>
        /// A stage with no progress record is NEW, one with clr_num above 0 is CLEAR, and anything
        /// else is DEFAULT.
        /// </summary>
        private void SetNewIcon()
        {
            List<STAGE_STATE> list = new List<STAGE_STATE>();
            foreach (int item in from x in sdArea.stage_id
                                 where x > 0
                                 select x)
            {
                Stagelist stage = DatapoolFinderEx.findById<Stagelist, int>(DATAPOOL.ROOT.Stagelist, item);
                stage_t stage_t = StageUtil.GetStage_t(stage);
                if (stage_t == null)
                {
                    list.Add(STAGE_STATE.NEW);
                }
                else if (stage_t.clr_num > 0)
                {
                    list.Add(STAGE_STATE.CLEAR);
                }
                else
                {
                    list.Add(STAGE_STATE.DEFAULT);
                }
            }
            // One NEW stage is enough to show NEW, even if every other stage is cleared.
            if (list.Any((STAGE_STATE x) => x == STAGE_STATE.NEW))
            {
                New.enabled = true;
                Clear.enabled = false;
            }
            else if (list.All((STAGE_STATE x) => x == STAGE_STATE.CLEAR))
            {
                Clear.enabled = true;
                New.enabled = false;
                // This is the only place this class shows the element icon; DrawTumbnail sets its
                // sprite but does not enable it.
                Element.enabled = true;
            }
            else
            {
                New.enabled = false;
                Clear.enabled = false;
            }
        }

        /// <summary>
        /// With isEventText it draws the event countdown; otherwise the bonus countdown, which also
        /// controls the drop-rate badge. Every indicator of the chosen set is hidden first, so at
        /// most one of them shows after a tick.
        /// </summary>
        private void ConvertText(TimeSpan remainingTime, bool isEventText = false)
        {
            if (isEventText)
            {
                AtL.SetActive(false);
                NearEndL.SetActive(false);
                EndL.SetActive(false);
                // Whole days take priority: 2 days 5 hours shows only the day count.
                if (remainingTime.Days > 0)
                {
                    AtLText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_14, remainingTime.Days.ToString());
                    AtL.SetActive(true);
                }
                else if (remainingTime.Hours < 24 && remainingTime.Hours > 0)
                {
                    AtLText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_16, remainingTime.Hours + ":" + remainingTime.Minutes.ToString("D2"));
                    AtL.SetActive(true);
                }
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes >= 0)
                {
                    NearEndL.SetActive(true);
                }
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes <= 0)
                {
                    EndL.SetActive(true);
                }
                return;
            }
            At.SetActive(false);
            NearEnd.SetActive(false);
            End.SetActive(false);
            DropPerImage.enabled = false;
            // With no bonus window (boostEndDate 0) the bonus indicators stay hidden from the
            // reset above.
            if (boostEndDate != 0)
            {
                if (remainingTime.Days > 0)
                {
                    AtText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_15, remainingTime.Days.ToString());
                    At.SetActive(true);
                    DropPerImage.enabled = true;
                }
                else if (remainingTime.Hours < 24 && remainingTime.Hours > 0)
                {
                    AtText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, remainingTime.Hours + ":" + remainingTime.Minutes.ToString("D2"));
                    At.SetActive(true);
                    DropPerImage.enabled = true;
                }
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes >= 0)
                {
                    NearEnd.SetActive(true);
                    DropPerImage.enabled = true;
                }
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes <= 0)
                {
                    End.SetActive(false);
                    DropPerImage.enabled = false;
                }
            }
        }

        /// <summary>
        /// Takes the first stage of this area in Stagelist enumeration order, finds the Areawave
        /// with that stage's ID, and queries its quest boss to pick the guardian icon and element
        /// sprite.
        /// </summary>
        private IEnumerator DrawTumbnail()
        {
            Stagelist sdStage = Enumerable.FirstOrDefault(from value in DATAPOOL.ROOT.Stagelist.Select((KeyValuePair<string, Stagelist> x) => x.Value)
                                                          where value.area_id == sdArea.ID
                                                          select value);
            Areawave areaWave = Enumerable.FirstOrDefault(from x in DATAPOOL.ROOT.Areawave.Select((KeyValuePair<string, Areawave> x) => x.Value)
                                                          where x.ID == sdStage.ID
                                                          select x);
            bool has_qboss = false;
            int bossId;
            stage.query_questboss(areaWave, new int[]
            {
                -1
            }, out has_qboss, out bossId);
            Enemy_guardian gBoss = DatapoolFinderEx.findById<Enemy_guardian, int>(DATAPOOL.ROOT.Enemy_guardian, bossId);
            Thumbnail.enabled = false;
            Thumbnail.enabled = true;
            // The guardian ID is padded to five digits: ID 42 gives "guardian_icon_00042".
            string thumbnailName = "guardian_icon_" + gBoss.q_gd_id.ToString("D5");
            Thumbnail.sprite = SpriteLoader.loadSprite(thumbnailName);
            Thumbnail.material = SpriteLoader.MaskMat(thumbnailName);
            Element.sprite = CodexUtil.ElementSprite(gBoss.element);
            // All the work runs before this line, within the coroutine's first step.
            yield break;
        }

        /// <summary>
        /// Sets the event end from tm_id and the bonus end from the drop window, falling back to
        /// the stamina window, then picks the bonus badge and draws the first countdown.
        /// </summary>
        private void DrawEventContants()
        {
            Timemanagement timemanagementData = null;
            int tm_id = sdArea.tm_id;
            if (tm_id == 0)
            {
                isEndlessEvent = true;
                AtL.SetActive(false);
                EndL.SetActive(false);
                NearEndL.SetActive(false);
            }
            else
            {
                timemanagementData = DatapoolFinderEx.findById<Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tm_id);
                int eventIndex = TimeUtils.CheckEvent(timemanagementData);
                // CheckEvent gives the index of a window in tm_end, or -1 for none, in which case
                // eventEndDate keeps its earlier value.
                if (eventIndex != -1)
                {
                    eventEndDate = timemanagementData.tm_end[eventIndex];
                }
            }
            int rate = 0;
            // Stamina window and rate are the default; a nonzero drop_tm_id overrides both. For
            // example, sta 5/50 with drop 7/200 uses window 7 and rate 200.
            tm_id = ((sdArea.sta_tm_id != 0) ? sdArea.sta_tm_id : 0);
            rate = sdArea.sta_rate;
            if (sdArea.drop_tm_id != 0)
            {
                tm_id = sdArea.drop_tm_id;
                rate = sdArea.drop_rate;
            }
            timemanagementData = null;
            if (tm_id != 0)
            {
                timemanagementData = DatapoolFinderEx.findById<Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tm_id);
            }
            bool flag = false;
            // Only rates 50, 150 and 200 set a badge sprite; any other rate leaves the sprite
            // unchanged.
            switch (rate)
            {
                case 50:
                    DropPerImage.sprite = SpriteLoader.loadSprite("m_bonus_half");
                    if (!ApplicationManager.IsJpApp)
                    {
                        flag = true;
                    }
                    break;
                case 150:
                    DropPerImage.sprite = SpriteLoader.loadSprite("m_bonus_drop1");
                    break;
                case 200:
                    DropPerImage.sprite = SpriteLoader.loadSprite("m_bonus_drop2");
                    if (!ApplicationManager.IsJpApp)
                    {
                        flag = true;
                    }
                    break;
            }
            // Outside the JP app the half and double badges move the bonus text base down 3 units
            // from where it is now, so each call moves it again.
            if (flag)
            {
                Vector3 localPosition = BonusTimeTextBase.transform.localPosition;
                BonusTimeTextBase.transform.localPosition = new Vector3(localPosition.x, localPosition.y - 3f, localPosition.z);
            }
            if (timemanagementData != null)
            {
                int boostIndex = TimeUtils.CheckEvent(timemanagementData);
                if (boostIndex != -1)
                {
                    boostEndDate = timemanagementData.tm_end[boostIndex];
                }
            }
            // Draws the countdowns at once so the cell is filled before the first timer tick.
            UpdateEventTime();
        }

        private void UpdateEventTime()
        {
            // Both countdowns measure from the same nowtime in user data.
            long nowtime = DATAPOOL.ROOT.userdata.ap.nowtime;
            TimeSpan remainingTime = TimeUtils.GetRemainingTime(nowtime, eventEndDate);
            if (!isEndlessEvent)
            {
                ConvertText(remainingTime, true);
            }
            remainingTime = TimeUtils.GetRemainingTime(nowtime, boostEndDate);
            // The bonus countdown is always passed on; ConvertText itself hides it when
            // boostEndDate is 0.
            ConvertText(remainingTime, false);
        }

        /// <summary>
        /// Ticket ID 0 or an unknown ticket hides the ticket area. Otherwise the count comes from
        /// the item_ticket entry with the same ID.
        /// </summary>
        private void SetTicketData(int ticketId)
        {
            item_ticket_t item_ticket_t;
            if (ticketId != 0)
            {
                Ticket ticketData = DatapoolFinderEx.findById<Ticket, int>(DATAPOOL.ROOT.Ticket, ticketId);
                if (ticketData == null)
                {
                    TicketBack.SetActive(false);
                    return;
                }
                TicketBack.SetActive(true);
                Ticket.sprite = SpriteLoader.loadSprite("icon_ticket" + ticketId);
                item_ticket_t = Enumerable.FirstOrDefault((from x in DATAPOOL.ROOT.item_ticket
                                                           where x.id == ticketData.ID
                                                           select x));
                // A missing entry or zero count shows "x 0" in red; other counts are capped at 99,
                // so 150 shows "x 99".
                if (item_ticket_t == null || item_ticket_t.num == 0)
                {
                    TicketNum.color = new Color32(255, 131, 131, 255);
                    TicketNum.text = string.Format("x {0}", 0);
                }
                else
                {
                    TicketNum.color = Color.white;
                    TicketNum.text = string.Format("x {0}", Mathf.Min(item_ticket_t.num, 99));
                }
                return;
            }
            TicketBack.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the 60-second refresh; clearing the field makes a repeat call do nothing.
            if (dispose != null)
            {
                dispose.Dispose();
                dispose = null;
            }
        }
    }
}
