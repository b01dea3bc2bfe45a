/*
 * Runs a singleton Unity component over PhotonNetwork. It connects, then joins or creates rooms
 * through coroutines that FromCoroutine turns into observables with timeouts and retries. It also
 * re-exposes Photon callbacks from a PunObservableTrigger on the same GameObject, and uses RPCs
 * plus Subjects to pass game start, break-up, room update and connecting notices between clients.
 * Awake must run before any member that touches Instance or the trigger. joinedRoom is the shared
 * state that records the last room entered, which the master-switch and rejoin paths read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using ExitGames.Client.Photon;

using Photon;

using UnityEngine;

using UniRx;

using Exception = System.Exception;

namespace Codex {
    [System.Serializable]
	public class PhotonManager : PunBehaviour {
		/// <summary>
		/// Passed to ConnectUsingSettings as the game version on every connection attempt.
		/// </summary>
		const string GameVersion = "0.0.5"; ///< ゲームバージョン
		/// <summary>
		/// Set in Awake and returned by Instance; static members such as RoomStartRPC and
		/// LeftRoomAsObservable dereference it, so they need Awake to have run.
		/// </summary>
		private static PhotonManager mInstance; ///< シングルトン用インスタンス
		/// <summary>
		/// Source of the Photon callback observables used here; it is fetched in Awake from the
		/// same GameObject, so that component must sit beside this one.
		/// </summary>
		PunObservableTrigger mPunTrigger; ///< PhotonイベントObservable用クラス
		/// <summary>
		/// Name of the last room joined or created by the coroutines below; it is not cleared on
		/// leaving, so the rejoin paths reuse it.
		/// </summary>
		[HideInInspector] public string joinedRoom = string.Empty; ///< ルーム
	
		/// <summary>
		/// Updated from Start after each player enters or leaves.
		/// </summary>
		public IntReactiveProperty PlayerCountRP = new IntReactiveProperty(0); ///< 現在のプレイヤー数

		static public PPlayerInfo ToPPlayerInfo(PhotonPlayer player) {
			return new PPlayerInfo(player);
		}

		/// <summary>
		/// プレイヤーのオーナーとプレイヤーデータの辞書を作成する
		/// </summary>
		/// <returns>The player info dictionary.</returns>
		public static Dictionary<string, PPlayerInfo> PlayerInfoDictionary() {
			// Keyed by owner id, so ToDictionary throws if two players share an owner or any owner
			// is null.
			return(from x in PhotonManager.GetPPlayerInfos () select x).ToDictionary (x => x.owner);
		}
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake() {
			mInstance = this.GetComponent<PhotonManager> ();
			mPunTrigger = this.GetComponent<PunObservableTrigger>();
		}

		/// <summary>
		/// プレイヤーの入退室でプレイヤー数を更新する
		/// </summary>
		private void Start() {
			// Connect and disconnect events merge as Unit, then PlayerCount is re-read from
			// playerList rather than adjusted by one; AddTo ends the subscription with this
			// component.
			OnPlayerConnectedAsObservable ().AsUnitObservable ()
				.Merge (OnPlayerDisconnectedAsObservable ().AsUnitObservable ())
				.Select (_ => PlayerCount)
				.Subscribe (playerCount => {
					CodexUtil.DLog ("roominfo = " + PhotonNetwork.room.ToStringFull ());
					PlayerCountRP.Value = playerCount;
				})
				.AddTo (this);
		}

		/// <summary>
		/// 指定したオーナーのプレイヤーとの接続を切る
		/// </summary>
		/// <param name="owner">Owner.</param>
		public static void CloseConnection(string owner) {
			Dictionary<string, PPlayerInfo> players = PlayerInfoDictionary ();
			// The indexer throws KeyNotFoundException when no player in the room has this owner
			// id.
			PhotonPlayer player = players [owner].photonPlayer;
			PhotonNetwork.CloseConnection (player);
		}

		/// <summary>
		/// シングルトンインスタンス取得
		/// </summary>
		/// <value>The instance.</value>
		public static PhotonManager Instance { get { return mInstance; } }

		/// <summary>
		/// New の場合、OfflineModeに移行する
		/// </summary>
		public static void offlineMode() {
            // Drops any live connection before the flag changes; the null room name leaves naming
            // of the local room to Photon.
            if (PhotonNetwork.connected) {
                PhotonNetwork.Disconnect();
            }
            PhotonNetwork.offlineMode = true;
			PhotonNetwork.JoinOrCreateRoom (null, new RoomOptions (), TypedLobby.Default);
		}

		#region State
		/// <summary>
		/// Photonに接続中か
		/// </summary>
		/// <value><c>true</c> if is connected photon; otherwise, <c>false</c>.</value>
		public static bool IsConnectedPhoton { get { return PhotonNetwork.connected; } }

		/// <summary>
		/// ルームにいるか
		/// </summary>
		/// <value><c>true</c> if in room; otherwise, <c>false</c>.</value>
		public static bool InRoom { get { return PhotonNetwork.inRoom; } }

		/// <summary>
		/// マスタークライアントか
		/// </summary>
		/// <value><c>true</c> if is master client; otherwise, <c>false</c>.</value>
		public static bool IsMasterClient { get { return PhotonNetwork.isMasterClient; } }

		
		/// <summary>
		/// ルーム合流制限
		/// </summary>
		public static void SetRoomMaxPlayerChange() {
		}

		/// <summary>
		/// ルーム内の関心を変更する
		/// </summary>
		/// <param name="roomStatus">Room status.</param>
		public void UpdateRoomStatus(int roomStatus) {
			// Reads the current room properties, overwrites only the status entry with a
			// RoomStatus value and sends the whole table back.
			Hashtable rinfo = PhotonNetwork.room.customProperties;
			rinfo [RoomCustomPropertyKey.RP_ROOM_STATUS] = roomStatus;
			this.room.SetCustomProperties (rinfo);
		}
		#endregion
      
		/// <summary>
		/// プレイヤー情報をセットする
		/// </summary>
		public void SetPlayerProperty() {
			// Sets the nickname and the owner id property that PPlayerInfo reads as owner on other
			// clients; PlayerInfoDictionary and the equality comparer rely on it.
			PhotonNetwork.player.name = DATAPOOL.ROOT.userdata.name;
            
			PhotonPlayer player = PhotonNetwork.player;

			ExitGames.Client.Photon.Hashtable custom = new ExitGames.Client.Photon.Hashtable ();
			custom.Add(CustomPropetyKeys.CP_PLAYER_NAME, DATAPOOL.ROOT.userdata.name);
			custom.Add(CustomPropetyKeys.CP_OWNER_ID, DATAPOOL.ROOT.uid);
			player.SetCustomProperties(custom);
      
		}

        /// <summary>
        /// Photonサーバーに接続する
        /// </summary>
        /// <returns>The as observable.</returns>
        public IObservable<Unit> ConnectAsObservable() {
            // Clears offline mode left by offlineMode. The 10-second timeout covers the whole
            // coroutine, including the one-second disconnect wait and the lobby wait; failures are
            // logged and retried after 5 seconds, with a retry count of 5.
            PhotonNetwork.offlineMode = false;
            return Observable.FromCoroutine<Unit>((observer) => ConnectPhoton(observer))
                .Timeout(System.TimeSpan.FromSeconds(10))
                .OnErrorRetry((System.Exception e) => { CodexUtil.ELog("ConnectPhoton error = " + e.Message); }, 5, System.TimeSpan.FromSeconds(5));
        }

		/// <summary>
		/// connect photon server (coroutine)
		/// </summary>
		private System.Collections.IEnumerator ConnectPhoton(IObserver<Unit> observer) {
			Stopwatch watch = new Stopwatch ();
			watch.Start ();
            // An existing connection is dropped and given a second to settle, so each call starts
            // fresh and leaves any current room.
            if (PhotonNetwork.connected) {
                CodexUtil.WLogOnDebugClient("already connected to photon");

                PhotonNetwork.Disconnect();
                yield return new WaitForSeconds(1f);
            }

            // With custom authentication the session id goes out as the sid parameter; AuthValues
            // must be set before ConnectUsingSettings.
            if (StaticDataExt.IsCustomAuth(DATAPOOL.ROOT.Photonsvlist)) {
                PhotonNetwork.AuthValues = new AuthenticationValues();
                PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;

                PhotonNetwork.AuthValues.AddAuthParameter("sid", DATAPOOL.ROOT.sid);
            }

            PhotonNetwork.ConnectUsingSettings(GameVersion);

            Exception exception = null;
			// Completion is signalled by the trigger's lobby-join event; a 10-second timeout turns
			// a missing event into an error held in exception.
			yield return mPunTrigger.JoinLobbyAsObservable ().Timeout (System.TimeSpan.FromSeconds (10))
                .StartAsCoroutine((Unit result)=> {
                    CodexUtil.DLog("result");
                },
                (Exception error) => {
                    exception = error;
                });


            // The observer gets either OnError or OnNext followed by OnCompleted, and
            // FromCoroutine forwards that to subscribers.
            if (exception != null) {
				observer.OnError (exception);
			} else {
                CodexUtil.DLog("connect photon and join lobby");
				observer.OnNext (Unit.Default);
				observer.OnCompleted ();
			}

            // ログとってるだけ
			watch.Stop ();
            CodexUtil.DLogOnDebugClient("ConnectPhoton time = " + watch.Elapsed.Milliseconds + "ms");
		}

		/// <summary>
		/// 部屋を抜ける
		/// </summary>
		public static void LeaveRoom() {
			PhotonNetwork.LeaveRoom ();
		}

		/// <summary>
		/// ロビー退出
		/// </summary>
		public static void LeaveLobby() {
			PhotonNetwork.LeaveLobby ();
		}



		/// <summary>
		/// サーバーから切断する
		/// </summary>
		public void PhotonDisconnect() {
			if (PhotonNetwork.connected) {
				PhotonNetwork.Disconnect ();
			}
		}
		/// <summary>
		/// 自分とおなじ部屋にいるプレイヤー情報を返す
		/// </summary>
		/// <returns>The player info.</returns>
		public static IEnumerable<PPlayerInfo> GetPPlayerInfos() {
			// Deferred query: each enumeration re-reads playerList and builds new PPlayerInfo
			// objects.
			return from p in PhotonNetwork.playerList select ToPPlayerInfo(p);
		}

		/// <summary>
		/// 部屋にいるマスタークライアントのプレイヤー情報を返す
		/// </summary>
		/// <returns>The master client.</returns>
		public PPlayerInfo MasterClient{ get { return new PPlayerInfo(PhotonNetwork.masterClient); } }

		/// <summary>
		/// 部屋にいるプレイヤー数を返す
		/// </summary>
		/// <returns>The player count.</returns>
		public int PlayerCount { get { return PhotonNetwork.playerList.Count (); } }

		/// <summary>
		/// player情報を返す
		/// </summary>
		/// <returns>The player.</returns>
		public PhotonPlayer GetPlayer() {
			return PhotonNetwork.player;
		}

		#region Observable Method
		/// <summary>
		/// 部屋に合流する
		/// </summary>
		/// <returns>The provider.</returns>
		/// <param name="roomName">Room name.</param>
		public IObservable<RoomInfo> JoinRoom(string roomName) {
			// Connecting first means ConnectPhoton drops any current connection before the join.
			return ConnectAsObservable ()
                .SelectMany (_ => ObservableJoinRoom (roomName));
		}

        /// <summary>
        /// connectされていない場合エラー
        /// </summary>
        /// <returns>The join room.</returns>
        /// <param name="roomName">Room name.</param>
        public IObservable<RoomInfo> ObservableJoinRoom(string roomName) {
            // Failed joins, including the not-connected error, are logged and retried after 10
            // seconds, with a retry count of 3.
            return Observable.FromCoroutine<RoomInfo> ((observer) => JoinRoomCoroutine (roomName, observer))
                .OnErrorRetry((System.Exception e) => { CodexUtil.ELog("ObservableJoinRoom =>" + e); }, 3, System.TimeSpan.FromSeconds(10));
        }

		/// <summary>
		/// 参加する部屋名を指定して入室する(Coroutine)
		/// </summary>
        /// <param name="observer">observer.</param>
		private System.Collections.IEnumerator JoinRoomCoroutine(string roomName,IObserver<RoomInfo> observer) {
            CodexUtil.DLog("JoinRoomCroutine roomName = " + roomName);
            ScreenManager.Instance.ShowConnecting();

			// Fails at once instead of calling JoinRoom while disconnected; each retry repeats
			// this check.
			if(!PhotonNetwork.connected) {
				observer.OnError (new System.Exception ("photon nerworking is not connected"));
				yield break;
			}

			Stopwatch watch = Stopwatch.StartNew ();

			PhotonNetwork.JoinRoom(roomName);

			RoomInfo result = null;
			Exception ex = null;
            // Unlike room creation there is no timeout here; the wait ends only when the trigger's
            // join-room observable emits or errors.
            yield return mPunTrigger.JoinRoomAsObservable().StartAsCoroutine((RoomInfo room)=> {
                result = room;
            }, (Exception e) => {
                ex = e;
            });

			// A non-null room means success, and its name is kept in joinedRoom for later rejoins.
			if (result != null) {
				CodexUtil.DLogOnDebugClient ("join room ok + " + result.name);
				joinedRoom = result.name;
				observer.OnNext (result);
				observer.OnCompleted ();
			} else {
				CodexUtil.ELog ("join room failed + " + ex.ToString ());
				observer.OnError (ex);
			}
			watch.Stop ();
			CodexUtil.DLog ("joinRoom elapsedTime = " + watch.Elapsed.Milliseconds + "ms");
		}

		/// <summary>
		/// 合流したRoomインスタンスを返す
		/// </summary>
		/// <value>The room.</value>
		public Room room {
			get{ return PhotonNetwork.room; }
		}

		/// <summary>
		/// Roomを非表示にしている
		/// </summary>
		public void SetRoomInvisible() {
			// Hidden from lobby listings but left open, so clients that know the name can still
			// join.
			PhotonNetwork.room.visible = false;
			PhotonNetwork.room.open = true;
			SetRoomMaxPlayerChange ();
		}

		/// <summary>
		/// 部屋を作る
		/// </summary>
		/// <returns>The provider.</returns>
		public IObservable<RoomInfo> CreateRoom() {
            return ConnectAsObservable()
                .SelectMany(_ => ObservableCreateRoom());
		}
		
		/// <summary>
		/// RoomをCreateする
		/// </summary>
		/// <returns>The observable create room.</returns>
		private IObservable<RoomInfo> ObservableCreateRoom() {
			return Observable.FromCoroutine<RoomInfo> ((observer) => CreateRoomCoroutine (observer));
		}

		/// <summary>
		/// RoomをCreateする（Coroutine)
		/// </summary>
		private System.Collections.IEnumerator CreateRoomCoroutine(IObserver<RoomInfo> observer) {
			// OpenRoomを作成する
			RoomOptions option = new RoomOptions ();

			// Rooms hold at most four players and start in ROOM_RECEPTION status, which
			// PhotonRoomInfo reads back.
			option.maxPlayers = (byte)4;
            option.customRoomProperties = new ExitGames.Client.Photon.Hashtable()
                { { RoomCustomPropertyKey.RP_ROOM_STATUS, RoomStatus.ROOM_RECEPTION } };

			TypedLobby lobby = TypedLobby.Default;

			// A null name lets the server assign one; the real name is read from
			// PhotonNetwork.room after the join.
			bool isRoomCreated = PhotonNetwork.CreateRoom(null, option, lobby);

            // A false return is only logged and reported; the coroutine still waits up to 10
            // seconds for the join event and takes the error branch if none comes.
            if (!isRoomCreated) {
                CodexUtil.DError("CreateRoomError");
                ObservableJsonrpcClient.ReportMultiBattleEvent("CreateRoomError", "Room is existing already.", null);
            }
            RoomInfo roomInfo = null;
            Exception ex = null;
            yield return mPunTrigger.JoinRoomAsObservable().Timeout(System.TimeSpan.FromSeconds(10))
                .StartAsCoroutine((RoomInfo result) => {
                    roomInfo = result;
                }, (Exception error) => {
                    ex = error;
                });
			if (roomInfo != null) {
                // Emits the live PhotonNetwork.room rather than the callback's value, and stores
                // its name.
                var room = PhotonNetwork.room;
                joinedRoom = room.name;
				observer.OnNext (room);
				observer.OnCompleted ();
			} else {
				observer.OnError (ex);
			}
		}

        /// <summary>
        /// ゲームスタートメッセージが飛んできたら、そのルームIDを送情する
        /// roomIdはDB上の部屋のUnique ID
        /// </summary>
        /// <returns></returns>
        public static IObservable<string> GameStartAsObservable() {
            // Each call replaces the subject, so only subscribers from the latest call hear the
            // next game start; earlier subjects are dropped without completing.
            Instance.gameStart = new Subject<string> ();
            return Instance.gameStart.AsObservable (); 
        }

        private Subject<string> gameStart = new Subject<string>();
        /// <summary>
        /// ゲーム開始を通知する
        /// </summary>
        [PunRPC]
        private void GameStartRPC(string roomId) {
            CodexUtil.DLog("GameStartRPC");
            // Emits once and then completes, so each subscription sees a single game start.
            if (this.gameStart != null) {
                this.gameStart.OnNext(roomId);
                this.gameStart.OnCompleted();
            }
        }

        public static void RoomStartRPC(string roomId) {
            if (PhotonNetwork.connected) {
                // Sent to Others only, so the caller's own GameStartAsObservable does not fire.
                Instance.photonView.RPC("GameStartRPC", PhotonTargets.Others, roomId);
                CodexUtil.DLogOnDebugClient("roomId: " + roomId.Color(Color.white));
               
            }
        }

        [PunRPC]
        private void ShowConnectingRPC() {
            CodexUtil.DLog ("showconnecting RPC");
            // Subscribers are told before the local connecting screen shows; the subject exists
            // only after ShowConnectionAsObservable has been called.
            if (showConnect != null) {
                showConnect.OnNext (Unit.Default);
            }
            ScreenManager.Instance.ShowConnecting ();
        }

        Subject<Unit> showConnect;
        /// <summary>
        /// 接続通知メセージ
        /// </summary>
        /// <returns>The connection as observable.</returns>
        public IObservable<Unit> ShowConnectionAsObservable() {
            // Created on first call and then reused, so all callers share one stream until
            // OnDestroy completes it.
            return (showConnect ?? (showConnect = new Subject<Unit> ()));
        }
        public void ShowConnecting() {
            if (PhotonNetwork.connected) {
                // Targets Others; the local client is not notified by this call.
                Instance.photonView.RPC ("ShowConnectingRPC", PhotonTargets.Others);                
            }
        }

        /// <summary>
        /// 解散メッセージ
        /// </summary>
        public void RoomBreakUp() {
            if (PhotonNetwork.connected) {
                // Sent to Others, so only remote clients' break-up streams fire.
                photonView.RPC("RoomBreakUpRPC", PhotonTargets.Others, null);                
            }
        }

        Subject<Unit> roombreak = new Subject<Unit>();
        /// <summary>
        /// 解散したか
        /// </summary>
        /// <returns>The breaked as observable.</returns>
        public IObservable<Unit> RoomBreakUpAsObservable() {
            // Replaces the subject on every call, so only the latest subscriber set is notified.
            return roombreak = new Subject<Unit>();
        }
        [PunRPC]
        private void RoomBreakUpRPC() {
            CodexUtil.DLog("roombreakUp");
            if (roombreak != null) {
                // Completes after one notice, so a later break-up needs a new call to
                // RoomBreakUpAsObservable.
                roombreak.OnNext(Unit.Default);
                roombreak.OnCompleted();
            }
        }

        Subject<Unit> roomUpdate = new Subject<Unit>();
        /// <summary>
        /// 部屋情報更新メッセージ
        /// </summary>
        public void RoomUpdate() {
            if (PhotonNetwork.connected) {
                // Targets All, so the sender's own RoomUpdateAsObservable fires too.
                photonView.RPC("RoomUpdateRPC", PhotonTargets.All);
            }
        }
        [PunRPC]
        private void RoomUpdateRPC() {
            if (roomUpdate != null) {
                // Not completed here, so subscribers receive every update until OnDestroy.
                roomUpdate.OnNext(Unit.Default);
            }
        }
        void OnDestroy() {
            // Completes the two long-lived subjects; gameStart and roombreak, which are replaced
            // per call, are left as they are.
            if (roomUpdate != null) {
                roomUpdate.OnCompleted();
            }
            if (showConnect != null) {
                showConnect.OnCompleted();
            }
        }
        /// <summary>
        /// 部屋情報が更新されたらそのエベント
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> RoomUpdateAsObservable() {
            return roomUpdate.AsObservable ();
        }
        #endregion

        /// <summary>
        /// プレイヤーの接続断か
        /// </summary>
        /// <returns>The disconnected as observable.</returns>
        ///
        public IObservable<Unit> OnDisconnected() {
            return mPunTrigger.DisconnectedFromPhotonAsObservable();
        }


        public IObservable<PPlayerInfo> OnPlayerDisconnectedAsObservable() {
			// Each event yields a new PPlayerInfo snapshot built from the player's custom
			// properties at that moment.
			return mPunTrigger.OnPlayerDisconnectedAsObservable ().Select (photonPlayer => new PPlayerInfo (photonPlayer));
		}

		public IObservable<PPlayerInfo> OnPlayerConnectedAsObservable() {
			return mPunTrigger.OnPlayerConnectedAsObservable ().Select (photonPlayer => new PPlayerInfo (photonPlayer));
		}
		/// <summary>
		/// Creates the failed as observable.
		/// </summary>
		/// <returns>The failed as observable.</returns>
		public IObservable<Unit> CreateFailedAsObservable() {
			return mPunTrigger.CreateFailedAsObservable();
		}
		/// <summary>
		/// マスタークライアントが切り替わった通知
		/// </summary>
		/// <returns>The master client switched as observable.</returns>
		public IObservable<Tuple<string,PPlayerInfo>> MasterClientSwitchedAsObservable() {
			// joinedRoom is read when each switch event arrives, not when this method is called.
			return mPunTrigger.MasterClientSwitchedAsObservable().Select (photonPlayer => Tuple.Create(joinedRoom, new PPlayerInfo (photonPlayer)));
		}

		public IObservable<RoomInfo> JoinRoomAsObservable() {
			return mPunTrigger.JoinRoomAsObservable();
		}

		public IObservable<Hashtable> OnCustomRoomPropertiesChangedAsObservable() {
			return mPunTrigger.OnCustomRoomPropertiesChangedAsObservable();
		}


        /// <summary>
        /// Photonサーバーからログアウトしたことをかんち
        /// </summary>
        /// <returns></returns>
        public static IObservable<Unit> LeftRoomAsObservable()
        {
            // FirstOrDefault ends the stream after the first left-room event, or emits a default
            // Unit if the source completes empty.
            return Instance.mPunTrigger.LeftRoomAsObservable()
                .FirstOrDefault();
        }

        /// <summary>
        /// 破たんしたPhotonサーバーと接続
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> ObservableReconnect()
        {
            // Waits for a connection failure, then the next left-room event, then the next
            // disconnect, and completes after the first full sequence.
            return mPunTrigger.ConnectionFailAsObservable()
                .SelectMany(_ => mPunTrigger.LeftRoomAsObservable())
                .SelectMany(_ => mPunTrigger.DisconnectedFromPhotonAsObservable())
                .FirstOrDefault();
        }

        /// <summary>
        /// 破たんしたPhotonサーバーと接続して再ログイン
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> ObservableReconecctAndJoinRoom()
        {
            // Concat runs the steps in order; joinedRoom is passed when the chain is built, so the
            // name at this call is the room rejoined.
            return ObservableReconnect()
                .Concat(ConnectAsObservable())
                .Concat(ObservableJoinRoom(joinedRoom).AsUnitObservable());
        }
        /// <summary>
        /// 再接続して同じ部屋に入りなおす
        /// </summary>
        /// <param name="observer"></param>
        /// <returns></returns>
        System.Collections.IEnumerator ReconnectCoroutine(IObserver<Unit> observer)
        {
            // Each yield waits for its observable, so the join starts only after the connect
            // finishes, and joinedRoom is read then.
            yield return ConnectAsObservable().StartAsCoroutine();
            yield return ObservableJoinRoom(joinedRoom).StartAsCoroutine();
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }
}
