using ExitGames.Client.Photon;
using Photon;
namespace Codex {
	/// <summary>
	/// 部屋情報
	/// </summary>
	public class PhotonRoomInfo {
		[UnityEngine.SerializeField]
		public string roomId;
		[UnityEngine.SerializeField]
		public int roomStatus;
		public PhotonRoomInfo(RoomInfo room) {
			// roomStatus stays 0 (ROOM_RECEPTION) when the property is missing; a value that is
			// not an int throws on the cast.
			this.roomId = room.name;
			object o;
			if (room.customProperties.TryGetValue (RoomCustomPropertyKey.RP_ROOM_STATUS, out o)){
				this.roomStatus = (int)o;
			}

			CodexUtil.DLog (this);
		}

		public override string ToString ()
		{
			return string.Format ("[PhotonRoomInfo: roomId={0}, roomStatus={1}]",roomId,roomStatus);
		}
	}

	/// <summary>
	/// 部屋のステータス
	/// </summary>
	public class RoomStatus {

		/// <summary>
		/// ルーム予約中
		/// </summary>
		public static readonly int ROOM_RECEPTION = 0;
		
		/// <summary>
		/// ルーム合流後
		/// </summary>
		public static readonly int ROOM_STARTED = 1;
		
		/// <summary>
		/// ルーム解散された
		/// </summary>
		public static readonly int ROOM_BREAKUP = 2;

		/// <summary>
		/// NPC人数合わせ
		/// </summary>
		public static readonly int ROOM_RECEPTION_NPC = 3;
	}
    
	/// <summary>
	/// ルームのキー
	/// </summary>
	public static class RoomCustomPropertyKey {
		
		/// <summary>
		/// ルームのステータス
		/// </summary>
		public static readonly string RP_ROOM_STATUS = "roomstatus";
	}
}
