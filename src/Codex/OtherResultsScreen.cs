/*
 * Fills a player profile and statistics screen from DATAPOOL.ROOT.userdata before it is shown, and
 * keeps a rename cooldown display current. BeforeInitializeScreen reads the cooldown length from
 * static data, runs CheckTime once and then every second through SetTimer, wires the rename button
 * to a dialog, and writes each counter into its Text. When all three counter.gd.t1/t2/t3 ids are
 * set, it also loads their icon thumbnails and fills the three guardian cells.
 * CHANGE_NAME_INTERVAL_SEC is shared by BeforeInitializeScreen and CheckTime, so it must be final
 * before the first CheckTime call.
 */
namespace Codex
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;
using DG.Tweening;
using UniRx;
using Unity.Linq;
using UnityEngine.UI;

public class OtherResultsScreen : ScreenBase
{
	[SerializeField] private Text playerName;
	[SerializeField] private Button playerRenameBtn;
	[SerializeField] private GameObject playerRenameDialog;
	[SerializeField] private GameObject changename;
	[SerializeField] private GameObject changedname;
	[SerializeField] private Text changedtime;
	[SerializeField] private Text rank;
	[SerializeField] private Text serialLogin;
	[SerializeField] private Text totalLogin;
	[SerializeField] private Text friendPoint;

	[SerializeField] private Text battleCount;
	[SerializeField] private Text battleClear;
	[SerializeField] private Text noconClear;
	[SerializeField] private Text eventBattle;
	[SerializeField] private Text eventClear;
	[SerializeField] private Text saikyouStage;
	[SerializeField] private Text saikyouClear;
	[SerializeField] private Text multiPlay;
	[SerializeField] private Text multiHost;
	[SerializeField] private Text multiGuest;

	[SerializeField] private Text destination;
	[SerializeField] private Text questClear;
	[SerializeField] private Text mining;
	[SerializeField] private Text evolve;
	[SerializeField] private Text transmigrate;
	[SerializeField] private Text createCount;
	[SerializeField] private Text luckyManCount;
	[SerializeField] private Text registBook;
	[SerializeField] private Text suppression100;
	[SerializeField] private GameObject topGuardian;
	
	/// <summary>
	/// Default cooldown of 86400 seconds (one day), kept only if the Sd_define row with id 1 is not
	/// found.
	/// </summary>
	private long CHANGE_NAME_INTERVAL_SEC = (long)TimeSpan.FromDays(1).TotalSeconds;
	
	// トップガーディアン配列
	private List<PlayerGuardianInfo> haves = new List<PlayerGuardianInfo>();

	/// <summary>
	/// The only yield is the guardian thumbnail load, so every Text value is already set before
	/// this coroutine first suspends.
	/// </summary>
	protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
	{
		var temp = DatapoolFinderEx.findById<Datapool.Staticdata.Sd_define, int>(DATAPOOL.ROOT.Sd_define, 1);
		if(temp != null)
		{
			// Static data holds the cooldown in minutes, so 30 gives 1800 seconds and replaces the
			// one-day default.
			CHANGE_NAME_INTERVAL_SEC = temp.player_name_cooltime_min * 60;
		}
		// One direct call puts the rename state in place before the first timer tick.
		CheckTime();
		SetTimer();
		
		playerName.text = DATAPOOL.ROOT.userdata.name;
		// SelectMany waits for ShowDialog to yield the opened dialog, hands it the playerName
		// Text, then re-runs CheckTime so the cooldown view follows the current name stamp.
		playerRenameBtn.OnClickAsObservable()
			.SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(playerRenameDialog))
			.Subscribe(rd =>
			{
				rd.GetComponent<OtherPlayerRenameDialog>().SetDetailDatas(playerName);
				CheckTime();
			}).AddTo(gameObject);
		// N0 adds group separators and no decimals, e.g. 12345 becomes "12,345" under a culture
		// using commas; the Japanese build appends a full-width space.
		rank.text = DATAPOOL.ROOT.userdata.rank.ToString("N0") + (ApplicationManager.IsJpApp ? "　" : string.Empty);
		serialLogin.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_29, DATAPOOL.ROOT.userdata.counter.tot.lc.ToString("N0"));
		totalLogin.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_29, DATAPOOL.ROOT.userdata.counter.tot.lt.ToString("N0"));
		friendPoint.text =TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_31, DATAPOOL.ROOT.userdata.counter.tot.fp.ToString("N0"));

		battleCount.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.btl.bt.ToString("N0"));
		battleClear.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.btl.ct.ToString("N0"));
		noconClear.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.btl.nc.ToString("N0"));
		eventBattle.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.btl.eb.ToString("N0"));
		eventClear.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.btl.ec.ToString("N0"));
		saikyouStage.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_38, DATAPOOL.ROOT.userdata.counter.trp.stg.ToString("N0"));
		saikyouClear.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.trp.scn.ToString("N0"));
		// The total is guest plus host, e.g. mlt.g 3 and mlt.h 5 show 8.
		multiPlay.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, (DATAPOOL.ROOT.userdata.counter.mlt.g + DATAPOOL.ROOT.userdata.counter.mlt.h).ToString("N0"));
		multiHost.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.mlt.h.ToString("N0"));
		multiGuest.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.mlt.g.ToString("N0"));

		// A counter.map.ls of 0 or less leaves the text empty; otherwise it is used as the Maplist
		// id and that entry's name is shown.
		destination.text = DATAPOOL.ROOT.userdata.counter.map.ls <= 0 ?
			string.Empty : DatapoolFinderEx.findById<Datapool.Staticdata.Maplist, int>(DATAPOOL.ROOT.Maplist, DATAPOOL.ROOT.userdata.counter.map.ls).name + (ApplicationManager.IsJpApp ? "　" : string.Empty);
		questClear.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.map.qc.ToString("N0"));
		mining.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.map.tr.ToString("N0"));
		evolve.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.gd.ug.ToString("N0"));
		transmigrate.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.gd.rn.ToString("N0"));
		createCount.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.gd.rz.ToString("N0"));
		luckyManCount.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, DATAPOOL.ROOT.userdata.counter.gd.lm.ToString("N0"));
		registBook.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_32, DATAPOOL.ROOT.userdata.counter.gd.dt.ToString("N0"));
		suppression100.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_32, DATAPOOL.ROOT.userdata.counter.gd.d1.ToString("N0"));

		// Runs only when all three ids are positive; if any is 0, topGuardian is not touched here
		// and haves stays empty.
		if (DATAPOOL.ROOT.userdata.counter.gd.t1 > 0 && DATAPOOL.ROOT.userdata.counter.gd.t2 > 0 && DATAPOOL.ROOT.userdata.counter.gd.t3 > 0)
		{
			topGuardian.SetActive(true);
			haves.Add(new PlayerGuardianInfo(SD_PlayerGuardianExt.findByBookId(DATAPOOL.ROOT.Player_guardian,DATAPOOL.ROOT.userdata.counter.gd.t1)));
			haves.Add(new PlayerGuardianInfo(SD_PlayerGuardianExt.findByBookId(DATAPOOL.ROOT.Player_guardian,DATAPOOL.ROOT.userdata.counter.gd.t2)));
			haves.Add(new PlayerGuardianInfo(SD_PlayerGuardianExt.findByBookId(DATAPOOL.ROOT.Player_guardian,DATAPOOL.ROOT.userdata.counter.gd.t3)));

			// Distinct requests each thumbnail once, e.g. IDs 5, 5, 9 load only 5 and 9; waiting
			// here means the cells below are filled only after the load ends.
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(
					haves.Select(p => p.ID).Distinct().ToArray(),
					GuardianThumnailType.Icon,
					this).StartAsCoroutine();

			// Each call needs a child with exactly this name under topGuardian.
			SetTopGuardian("GuardianTop1",DATAPOOL.ROOT.userdata.counter.gd.t1);
			SetTopGuardian("GuardianTop2",DATAPOOL.ROOT.userdata.counter.gd.t2);
			SetTopGuardian("GuardianTop3",DATAPOOL.ROOT.userdata.counter.gd.t3);
		}

	}

	/// <summary>
	/// All values are in seconds: userdata.ap.nowtime is compared with name_stamp plus the
	/// interval.
	/// </summary>
	private void CheckTime()
	{ 
		var currentSeconds = DATAPOOL.ROOT.userdata.ap.nowtime;
		var resetTime = DATAPOOL.ROOT.userdata.name_stamp + CHANGE_NAME_INTERVAL_SEC;
				
		// Rename opens one minute early: with name_stamp 1000 and interval 86400, resetTime is
		// 87400 and the change control shows from nowtime 87340 on.
		if (resetTime - TimeSpan.FromMinutes(1).TotalSeconds <= currentSeconds)
		{
			changename.SetActive(true);
			changedname.SetActive(false);
		}
		else
		{
			changename.SetActive(false);
			changedname.SetActive(true);
			TimeSpan elapsedTimeSpan = TimeUtils.GetRemainingTime(currentSeconds, resetTime);
			// Only the Hours and Minutes parts are used, zero-padded, so 5 h 7 min gives "05:07".
			var elapsedTimeString = elapsedTimeSpan.Hours.ToString("D2") + ":" + elapsedTimeSpan.Minutes.ToString("D2");
			changedtime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_01, elapsedTimeString);
		}
	}

	private void SetTimer()
	{
		// Zero due time and a one-second period rerun CheckTime every second; AddTo(this) ends the
		// subscription when this component is destroyed.
		Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
			.Subscribe(_ => CheckTime())
			.AddTo(this);
	}

	/// <summary>
	/// Looks the guardian up again by book id and passes it to the GuardianCellController on the
	/// named child of topGuardian.
	/// </summary>
	private void SetTopGuardian(string gobj,int bookId)
	{
		var haveGuardianInfo = SD_PlayerGuardianExt.findByBookId(DATAPOOL.ROOT.Player_guardian,bookId);
		var obj = topGuardian.Child(gobj);
		obj.GetComponent<GuardianCellController>().SetPlayerGuardian(haveGuardianInfo);
	}
	
	/// <summary>
	/// Yields nothing, so this screen makes no initial request of its own.
	/// </summary>
	public override IEnumerator InitialRequestData()
	{
		yield break;
	}
}
}
