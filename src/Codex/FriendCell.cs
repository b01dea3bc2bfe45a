/*
 * FriendCell builds one row of a friend list from an IFriendData and a PlayerGuardianInfo made
 * from its cached user data. CreateGuardianAsObservable runs the setup: it fills labels and icons,
 * chooses a last-login view, and wires the detail, long-press and cancel inputs. The detail and
 * cancel buttons pass whatever action the data object's task returns to FriendCellAction. For
 * Destroy or Selection, FriendCellAction fires updateCell and then destroys the cell. The stat
 * properties read guardianInfo, so they only work after setup has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.ScreenManagement;
using Unity.Linq;
using DG.Tweening;
using UniRx;
using Codex;
using UnityEngine.SocialPlatforms.Impl;

namespace Codex
{

public static class FriendExtensions
{
	/// <summary>
	/// This builds a new PlayerGuardianInfo on every call, so CreateGuardian stores the result in
	/// guardianInfo once.
	/// </summary>
	public static PlayerGuardianInfo GuardianInfo(this cache_userdata_t self)
	{
		return new PlayerGuardianInfo((IGuardian_t)self.gd);
	}

}

	public class FriendCell : Object2D
{
	/// <summary>
	/// This stays null until CreateGuardian runs; hp, atk and the other stat properties throw if
	/// read before then.
	/// </summary>
	public PlayerGuardianInfo guardianInfo{get; private set;}

	[SerializeField] private Text FriendRank;
	[SerializeField] private Text FriendName;

	[SerializeField] private GameObject LastLoginMinute;
	[SerializeField] private GameObject LastLogin;
	[SerializeField] private GameObject LastLoginDay;
	[SerializeField] private Text TextBase;
	[SerializeField] private Text LastLoginMinuteText;
	[SerializeField] private Text LastLoginText;
	[SerializeField] private Text LastLoginDayText;

	[SerializeField] private Image Thumnail;
	[SerializeField] private Image Element;
	[SerializeField] private Text Level;

	[SerializeField] private Button detail;
	[SerializeField] private Image friendNewImage;
	[SerializeField] private Text crownNumText;
	public GameObject favorite;
	[SerializeField] private Button cancel;

	[SerializeField] private ObservableLongPointerDownTrigger longDown;

	public IFriendData FriendData{get; private set;}

	public int hp
	{
			get{ return guardianInfo.MaxHp;}
	}

	public int atk
	{
		get{ return guardianInfo.MaxAtk; }
	}

	public int def 
	{
		get{ return guardianInfo.MaxDef;}
	}

	public int mgk
	{
		get{ return guardianInfo.MaxMagAtk; }
	}

	public int mgkdef
	{
		get{ return guardianInfo.MaxMagdef;}
	}

	public int lack
	{
		get{ return guardianInfo.MaxLuck; }
	}

	public int race
	{
		get{ return guardianInfo.Race;}
	}


	/// <summary>
	/// Emits once per Destroy or Selection action just before the GameObject is destroyed, and is
	/// completed in OnDestroy.
	/// </summary>
	private UniRx.Subject<Unit> updateCell = new UniRx.Subject<Unit> ();

	public IObservable<Unit> UpdateCellSubject()
	{
		return updateCell.AsObservable();
	}

	/// <summary>
	/// FromCoroutine starts CreateGuardian only on subscription; subscribing twice runs setup twice
	/// and adds a second set of button subscriptions.
	/// </summary>
	public IObservable<Unit> CreateGuardianAsObservable(IFriendData data) 
	{
		return Observable.FromCoroutine (() => CreateGuardian (data));
	}

	private IObservable<FriendCell> onLongDownAsObservable()
	{
		// The pointer event is mapped to this cell, but the only handler in CreateGuardian ignores
		// the value and uses just the event.
		return longDown.OnLongPointerDownAsObservable ().Select (_ => this);
	}

	private IEnumerator CreateGuardian (IFriendData friendData) 
	{
		FriendData = friendData;
		// guardianInfo must be assigned before Level, Element and Thumnail are filled, since each
		// reads from it.
		guardianInfo = friendData.CacheUserdata().GuardianInfo();

		friendNewImage.enabled = friendData.IsNew ();
		guardianInfo.LevelStr(Level);
		Element.sprite = guardianInfo.elementSprite ();

		Thumnail.enabled = false;
		Thumnail.sprite = guardianInfo.sd.thumbnail();
		Thumnail.material = guardianInfo.sd.Material();
		Thumnail.enabled = true;

		FriendRank.text = friendData.CacheUserdata().rank.ToString();

		FriendName.text = friendData.CacheUserdata().name;

		//フレンド登録、承認中
		CONSTPARAM.Screen_text.ENUM_ID id = FriendData is friend_receive_t ? CONSTPARAM.Screen_text.ENUM_ID.FRIEND_H_01 : CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_06;
		TextBase.text = TextLocalize.GetLocalizeText(id);
	
		favorite.gameObject.SetActive (friendData.IsSelection());

		//Detailボタン
		detail.OnClickAsObservable().SelectMany(_ =>  friendData.OnClickTask())
			.Do((action)=>FriendCellAction(action))
			.Subscribe().AddTo(this);

		// Pushes the guardian detail screen with the guardianInfo captured at setup.
		onLongDownAsObservable().SelectMany(
			_ => SingletonBase<ScreenManager>.Instance.PushScreen(ScreenIndex.GuardianDetail,
			new GuardianDetailScreen.GuardianDetailSetting(guardianInfo, true)))
		.Subscribe().AddTo(this);

		// The button is shown only if IsCancelButton returns true, but its click is wired either
		// way.
		cancel.gameObject.SetActive (friendData.IsCancelButton ());
		cancel.OnClickAsObservable().SelectMany(_ => friendData.OnCancelTask())
			.Do((action)=>FriendCellAction(action))
			.Subscribe().AddTo (this);

		LastLoginTimeSet (friendData.CacheUserdata().login_stamp);
		// The crown badge starts hidden; the count is capped at 99 and shown only when positive,
		// so 150 shows "99" and 0 keeps it hidden.
		crownNumText.transform.parent.gameObject.SetActive (false);
		int ucrown =  friendData.CacheUserdata().counter.trp.stg;
        if (ucrown>99) ucrown = 99;
		if (ucrown > 0) 
		{
			crownNumText.text = ucrown.ToString();
            crownNumText.transform.parent.gameObject.SetActive(true);
		}
			
		
		yield break;
	}

	//破棄判定メソッド
	private void FriendCellAction (FRIEND_CELL_ACTION action)
	{
		CodexUtil.DLog ("friendCellAction : " + action);
		switch (action) 
		{
			case FRIEND_CELL_ACTION.Destroy:
				//すべて監視
				updateCell.OnNext(Unit.Default);
				this.gameObject.Destroy();
				break;
			case FRIEND_CELL_ACTION.Selection:
				//すべて監視
				updateCell.OnNext(Unit.Default);
				this.gameObject.Destroy();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Shows only the largest nonzero unit of the span between the login stamp and the server's
	/// nowtime, with exactly one of the three views active. For example, 1 day 5 hours shows "1" in
	/// the day view, and 45 minutes shows the minute view. Under one minute shows "0" in the minute
	/// view.
	/// </summary>
	private void LastLoginTimeSet(int timestamp)
	{
		var nowtime = DATAPOOL.ROOT.userdata.ap.nowtime;
		var remainingTime = TimeUtils.GetRemainingTime (timestamp, nowtime);
		if (remainingTime.Days != 0) 
		{
			LastLoginDayText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_08, remainingTime.Days.ToString ());
			LastLoginDay.gameObject.SetActive (true);
			LastLogin.gameObject.SetActive (false);
			LastLoginMinute.gameObject.SetActive (false);
		} 
		else if (remainingTime.Hours != 0) 
		{
			LastLoginText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_09, remainingTime.Hours.ToString ());
			LastLoginDay.gameObject.SetActive (false);
			LastLogin.gameObject.SetActive (true);
			LastLoginMinute.gameObject.SetActive (false);
		} 
		else if (remainingTime.Minutes != 0) 
		{
			LastLoginMinuteText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, remainingTime.Minutes.ToString ());
			LastLoginDay.gameObject.SetActive (false);
			LastLogin.gameObject.SetActive (false);
			LastLoginMinute.gameObject.SetActive (true);
		} 
		else 
		{
			LastLoginMinuteText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, "0");
			LastLoginDay.gameObject.SetActive (false);
			LastLogin.gameObject.SetActive (false);
			LastLoginMinute.gameObject.SetActive (true);
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// Completing updateCell ends every subscriber's stream when the cell goes away, including
		// when it is destroyed without a Destroy action.
		if (null != updateCell) 
		{
			updateCell.OnCompleted ();
		}
	}
}
}
