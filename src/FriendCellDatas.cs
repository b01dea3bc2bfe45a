/*
 * Holds the IFriendData row types that FriendCell reads to fill and wire a cell, each differing in
 * which flags it reports and which tasks its buttons start. friend_t opens FriendDetailDialog on
 * click and also builds profile count strings. friend_order_t has a cancel button that asks for
 * confirmation and calls FriendResolution. friend_receive_t opens FriendApprovalDialog on click.
 * helper_lend_history_t has no actions and looks up its selection flag in DATAPOOL.ROOT.friend.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using UniRx;
using Codex;


public class friend_t : IFriendData
{
	public string friend_uid { get; set; }
	public cache_userdata_t cache_userdata {get; set;}
	public int cache_stamp { get; set; }
	public int selection_flg { get; set;}
	public int is_new { get; set; }
	public int stamp { get; set; }

	public string UID() 
	{
		return friend_uid;
	}

	public bool IsSelection()
	{
		// The int flags count as true only when they equal 1; any other value reads as false.
		return selection_flg == 1;
	}

	public cache_userdata_t CacheUserdata()
	{
		return cache_userdata;
	}

	public bool IsNew()
	{
		return is_new == 1;
	}

	public int UpdateTime()
	{
		return cache_stamp;
	}

	public IObservable<FRIEND_CELL_ACTION> OnClickTask()
	{
		// ShowDialog yields the dialog GameObject, and the actions from SetFriendData become the
		// cell's actions.
		return SingletonBase<ScreenManager>.Instance.ShowDialog ("FriendDetailDialog",null)
			.SelectMany ( go => {return go.GetComponent<FriendDetailDialog>().SetFriendData (this, UID());});
	}

	public IObservable<FRIEND_CELL_ACTION> OnCancelTask()
	{
		// This stream completes without emitting; the None argument only fixes the element type,
		// so the cell does nothing.
		return Observable.Empty<FRIEND_CELL_ACTION>(FRIEND_CELL_ACTION.None);
	}

	public bool IsCancelButton()
	{
		return false;
	}

	public string FriendNum()
	{
		// Each count string gets a Japanese counter suffix only when IsJpApp is true; otherwise it
		// is the bare number.
		string addJapaneseText = !ApplicationManager.IsJpApp ? string.Empty : "人";
        return (cache_userdata.counter.oth.fn + addJapaneseText);
	}

	public string BattleNum()
	{
		string addJapaneseText = !ApplicationManager.IsJpApp ? string.Empty : "回";
        return cache_userdata.counter.btl.bt + addJapaneseText;
	
	}

	public string MultiBattleNum()
	{
		string addJapaneseText = !ApplicationManager.IsJpApp ? string.Empty : "回";
        // The parentheses add the two ints before the string join, so 3 and 4 give "7" plus the
        // suffix rather than "34".
        return (cache_userdata.counter.mlt.h + cache_userdata.counter.mlt.g) 
            + addJapaneseText;
	}

	public string ClearMissonNum()
	{
        string addJapaneseText = !ApplicationManager.IsJpApp ? string.Empty : "回";
        return cache_userdata.counter.map.qc + addJapaneseText;
	}

	public string FriendPictureBookNum()
	{
        return cache_userdata.counter.gd.dt.ToString();
	}

	public string FriendPictureBookMaxNum()
	{
		// Counts Player_guardian entries whose home_area matches any Guardianhome ID, with "/"
		// prepended so it follows FriendPictureBookNum, for example "/42". homeIds is a lazy
		// query, so it is enumerated again for each entry.
		var homeIds = DATAPOOL.ROOT.Guardianhome.Values.Select (h => h.ID);
		var guis = DATAPOOL.ROOT.Player_guardian.Where (x => homeIds.Contains (x.Value.home_area));
		return "/" + (guis.Count ()).ToString ();
	}

	public string LastMap()
	{
		Datapool.Staticdata.Maplist map = DatapoolFinderEx.findById (DATAPOOL.ROOT.Maplist, cache_userdata.counter.map.ls);
		if (null == map) 
		{
			// When the last map ID is not found, the name of map 101 is shown instead.
			return DatapoolFinderEx.findById (DATAPOOL.ROOT.Maplist, 101).name;
		}
		return map.name;
	}
}

public class friend_order_t : IFriendData
{
	public string friend_uid { get; set; }
	public cache_userdata_t cache_userdata {get; set;}
	public int status { get; set;}
	public int stamp { get; set; } 

	public string UID() 
	{
		return friend_uid;
	}

	public bool IsSelection()
	{
		return false;
	}

	public cache_userdata_t CacheUserdata()
	{
		return cache_userdata;
	}

	public bool IsNew()
	{
		return false;
	}

	public int UpdateTime()
	{
		return stamp;
	}

	public IObservable<FRIEND_CELL_ACTION> OnClickTask()
	{
		return Observable.Empty<FRIEND_CELL_ACTION>(FRIEND_CELL_ACTION.None);
	}

	public IObservable<FRIEND_CELL_ACTION> OnCancelTask()
	{
		//フレンド解除してよろしいですか？
		var dialogCommon = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon, 55);

		// Publish().RefCount() shares one dialog between the two Where branches below, so merging
		// them opens a single dialog instead of one per branch.
		var dialog = ObservableDialog.Create(dialogCommon).Publish().RefCount();
		// The left button closes the dialog and emits None. The right button calls
		// FriendResolution and, once that replies, closes the dialog and emits Destroy.
		return Observable.Merge (
			dialog.Where(result => result == DialogButton.BUTTON_L).Do (_ => SingletonBase<ScreenManager>.Instance.CloseDialog()).Select(_ =>FRIEND_CELL_ACTION.None),
			dialog.Where(result => result == DialogButton.BUTTON_R)
			.SelectMany(a => ObservableJRpc.FriendResolution(this.UID(), true))
			.Do (_ => SingletonBase<ScreenManager>.Instance.CloseDialog()).Select(_ => FRIEND_CELL_ACTION.Destroy)
		);
	}

	public bool IsCancelButton()
	{
		return true;
	}
}

public class friend_receive_t : IFriendData
{
	public string friend_uid { get; set; }
	public cache_userdata_t cache_userdata {get; set;}
	public int status { get; set;}
	public int stamp { get; set; }

	public string UID() 
	{
		return friend_uid;
	}

	public bool IsSelection()
	{
		return false;
	}

	public cache_userdata_t CacheUserdata()
	{
		return cache_userdata;
	}

	public bool IsNew()
	{
		return false;
	}

	public int UpdateTime()
	{
		return stamp;
	}

	public IObservable<FRIEND_CELL_ACTION> OnClickTask()
	{
		// SetCellData emits Destroy after either resolution call answers, which removes the cell.
		return SingletonBase<ScreenManager>.Instance.ShowDialog ("FriendApprovalDialog",null)
			.SelectMany (go => go.GetComponent<FriendApprovalDialog>().SetCellData (UID()));
	}

	public IObservable<FRIEND_CELL_ACTION> OnCancelTask()
	{
		return Observable.Empty<FRIEND_CELL_ACTION>(FRIEND_CELL_ACTION.None);
	}

	public bool IsCancelButton()
	{
		return false;
	}
}

public class helper_lend_history_t : IFriendData
{
	public string other_uid { get; set; }
	public cache_userdata_t cache_userdata {get; set;}
	public int is_friend { get; set; }
	public int stamp { get; set; }

	public string UID() 
	{
		return other_uid;
	}

	public bool IsSelection()
	{
		// Only rows marked as friends are checked; if no matching entry is in
		// DATAPOOL.ROOT.friend, the result is false.
		if (is_friend == 1)
		{
			var friend = DATAPOOL.ROOT.friend.FirstOrDefault(f => f.friend_uid == other_uid);
			return friend != null ? friend.selection_flg == 1 : false;
		}
		return false;
	}

	public cache_userdata_t CacheUserdata()
	{
		return cache_userdata;
	}

	public bool IsNew()
	{
		return false;
	}

	public int UpdateTime()
	{
		return stamp;
	}

	public IObservable<FRIEND_CELL_ACTION> OnClickTask()
	{
		return Observable.Empty<FRIEND_CELL_ACTION>(FRIEND_CELL_ACTION.None);
	}

	public IObservable<FRIEND_CELL_ACTION> OnCancelTask()
	{
		return Observable.Empty<FRIEND_CELL_ACTION>(FRIEND_CELL_ACTION.None);
	}

	public bool IsCancelButton()
	{
		return false;
	}
}
