/// <summary>
/// One row of a friend list (friend, sent request, received request, past helper) as a cell
/// shows it. The tasks say what the cell does after a tap on it or on its cancel button.
/// </summary>
public interface IFriendData
{
	cache_userdata_t CacheUserdata();
	bool IsNew();
	bool IsSelection();
	bool IsCancelButton();
	System.IObservable<FRIEND_CELL_ACTION> OnClickTask();
	System.IObservable<FRIEND_CELL_ACTION> OnCancelTask();
}
