/*
 * Wraps the battle JSON-RPC room calls as UniRx observables. Each call sends its arguments as an
 * object array to ObservableJsonrpcClient.RequestBattle and maps the returned DATAPOOL to Unit, to
 * a MatchingMyRoomInfo or to the search results.
 */
using System;
using UnityEngine;
using System.Linq;
using UniRx;
using UnityEngine.ScreenManagement;

namespace Codex.Matching{
	public class ObservableJRpc   {

		//ルーム作成とルームスタイルの通知
		public static IObservable<MatchingMyRoomInfo> RoomCreateAndRoomStyle(string roomid,int stageid,int deck_index,int needroomkey,int[] settings){
			// Settings are read as area at index 0, then target and purpose; the style call starts
			// only after room creation completes, and subscribers receive its room info.
			return RoomCreate(roomid,stageid,deck_index,needroomkey,settings[0])
				 .SelectMany(_=>RoomSetStyle(roomid,settings[1],settings[2]));
		}

		//ルーム作成
		public static IObservable<Unit> RoomCreate(string roomid, int stageId, int deck_index, int needroomkey, int area)
		{
			object[] args = new object[] { roomid, stageId,deck_index,needroomkey,area};
			// Besides completing with Unit, creation stores the returned room info in
			// DATAPOOL.ROOT.my_roominfo.
			return ObservableJsonrpcClient.RequestBattle("RoomCreate", args).ForEachAsync(dp => {
				CodexUtil.DLog("foreach async room create");
				DATAPOOL.ROOT.my_roominfo = dp.my_roominfo;
			});
		}

		//ルーム参加
		public static IObservable<MatchingMyRoomInfo> RoomJoin(string roomid, int deck_index, string password)
		{
			object[] args = new object[] { roomid, deck_index, password }; //RPCの通信で必要な情報
			// Passed to RequestBattle as its error action; it presses back on the screen manager.
			Action errorAction = ()=>SingletonBase<ScreenManager>.Instance.OnBackPressed();
			return ObservableJsonrpcClient.RequestBattle("RoomJoin", args, errorAction)
				.SelectMany(dp=>{
						// A server error shows a dialog with its message, then closes the open
						// dialog and completes empty, so subscribers get no room info.
						if (dp.error != null)
					{
						return ObservableDialog.Create("dialog_title24", dp.error.message)
							.SelectMany(_=>{
								SingletonBase<ScreenManager>.Instance.CloseDialog();//matchinginfodailogを閉じる
								return Observable.Empty<DATAPOOL>();
							});
					}
					return Observable.Return(dp);
				})
				.Select(dp=>new MatchingMyRoomInfo(dp.my_roominfo));
		}
		//ルーム退出
		public static IObservable<Unit> RoomLeave(string roomid)
		{
			CodexUtil.DLog("roomLeave = "+roomid);
			return ObservableJsonrpcClient.RequestBattle("RoomLeave", new object[] { roomid }).AsUnitObservable();
		}

		//ルームメンバーキック&通知
		public static IObservable<Unit> RoomMemberKick(string roomid, string user_id)
		{
			return ObservableJsonrpcClient.RequestBattle("RoomMemberKick", new object[] { roomid, user_id })
				.ForEachAsync(dp=>{
					room_response_t rr = dp.my_roominfo;
				});
		}

		//ルーム検索
		public static IObservable<response_wantedroom_t[]> RoomSearch(int range, int target, int purpose)
		{
			// Emits the roomsearch_result array of each response.
			return ObservableJsonrpcClient.RequestBattle("RoomSearch", new object[] { range, target, purpose }).Select(dp => dp.roomsearch_result);
		}
		//ルーム許可設定
		public static IObservable<MatchingMyRoomInfo> RoomSetStyle(string roomid, int target, int purpose)
		{
			CodexUtil.DLog("roomsetstyle");
			return ObservableJsonrpcClient.RequestBattle("RoomSetStyle", new object[] { roomid, target, purpose })
				.Select(dp=>new MatchingMyRoomInfo(dp.my_roominfo));
		}
		//ルームロック解除
		public static IObservable<MatchingMyRoomInfo> RoomUnlock(string roomid)
		{
			return ObservableJsonrpcClient.RequestBattle("RoomUnlock", new object[] { roomid })
				.Select(dp=>new MatchingMyRoomInfo(dp.my_roominfo));
		}

		//ルーム情報
		public static IObservable<MatchingMyRoomInfo> RoomInfo(string roomid)
		{
			// Any exception is logged and swallowed, and the stream then completes without a
			// value.
			return 
				ObservableJsonrpcClient.RequestBattle("RoomInfo", new object[] { roomid })
					.Select(dp=>new MatchingMyRoomInfo(dp.my_roominfo))
					.CatchIgnore((System.Exception ex)=>{
						CodexUtil.DLog("ex = "+ex.Message);
					});
		}

		//ルーム生存確認
		public static IObservable<Unit> RoomLive(string roomid)
		{
			return ObservableJsonrpcClient.RequestBattle("RoomLive", new object[] { roomid }).AsUnitObservable();
		}
	}
}
