/*
 * Turns Photon PUN callbacks into UniRx streams, so callers can subscribe to connection, lobby and
 * room events instead of overriding callbacks. Each event has its own Subject, kept in one of
 * three ways. One-shot streams (lobby join, room join, disconnect) are replaced each time their
 * AsObservable method is called and end after their first result. Lazily created streams drop
 * events that arrive before anyone asks for them. Streams created with the object live as long as
 * it does and never complete. A one-shot stream must be requested before the Photon operation it
 * waits for starts, or the result is lost.
 */
using UniRx;
using UnityEngine;
using System.Linq;
using ExitGames.Client.Photon;
using Photon;

#pragma warning disable 618

namespace Codex
{
    public class PunObservableTrigger : PunBehaviour
    {
        public PunObservableTrigger()
        {
        }

        public override void OnConnectedToPhoton()
        {
            base.OnConnectedToPhoton();
            CodexUtil.DLogOnDebugClient("OnConnectedToPhoton: ");
        }

        private Subject<Unit> joinLobby;

        public IObservable<Unit> JoinLobbyAsObservable()
        {
            // Disposes the previous subject before making a new one, so earlier subscribers get
            // nothing more; call this before connecting or joining the lobby.
            if (joinLobby != null) joinLobby.Dispose();
            joinLobby = new Subject<Unit>();
            return joinLobby.AsObservable();
        }

        /// <summary>
        /// ロビー入室
        /// </summary>
        public override void OnJoinedLobby()
        {
            CodexUtil.DLogOnDebugClient("OnJoinedLobby: ");
            base.OnJoinedLobby();
            if (joinLobby != null) {
                // Emits once and completes. OnConnectedToMaster completes this same subject, so
                // whichever callback arrives first ends the stream, and the later OnNext is
                // ignored by the completed subject.
                joinLobby.OnNext(Unit.Default);
                joinLobby.OnCompleted();
            }
        }

        /// <summary>
        /// 暗黙のロビー入室
        /// </summary>
        public override void OnConnectedToMaster()
        {
            CodexUtil.DLogOnDebugClient("OnConnectedToMaster: ");
            base.OnConnectedToMaster();
            if (joinLobby != null)
            {
                joinLobby.OnNext(Unit.Default);
                joinLobby.OnCompleted();
            }
        }

        Subject<Unit> createFailed;

        /// <summary>
        /// ルーム作成失敗
        /// </summary>
        public IObservable<Unit> CreateFailedAsObservable()
        {
            // Created on first request; failures before then are dropped by the null check below.
            // This stream is never completed.
            return createFailed ?? (createFailed = new Subject<Unit>());
        }

        /// <summary>
        /// Feeds only createFailed; the override that takes codeAndMsg feeds the separate
        /// createRoomFailed stream.
        /// </summary>
        private void OnPhotonCreateRoomFailed()
        {
            CodexUtil.DLogOnDebugClient("OnPhotonCreateRoomFailed: ");
            if (createFailed != null) createFailed.OnNext(Unit.Default);
        }

        /// <summary>
        /// ルーム作成成功、ホストのみ呼ばれる
        /// </summary>
        public override void OnCreatedRoom()
        {
            base.OnCreatedRoom();
            CodexUtil.DLogOnDebugClient("OnCreatedRoom: ");
        }

        /// <summary>
        /// Created with the object and never completed, so each room exit reaches every current
        /// subscriber.
        /// </summary>
        Subject<Unit> leftRoom = new Subject<Unit>();

        /// <summary>
        /// ルーム退出
        /// </summary>
        public IObservable<Unit> LeftRoomAsObservable()
        {
            return leftRoom.AsObservable();
        }

        /// <summary>
        /// ルーム退出
        /// </summary>
        public override void OnLeftRoom()
        {
            base.OnLeftRoom();
            CodexUtil.DLogOnDebugClient("OnLeftRoom: ");
            leftRoom.OnNext(Unit.Default);
        }

        public override void OnLeftLobby()
        {
            base.OnLeftLobby();
            CodexUtil.DLogOnDebugClient("OnLeftLobby: ");
        }

        Subject<RoomInfo> joinRoom = new Subject<RoomInfo>();
        /// <summary>
        /// ルームに入る
        /// </summary>
        public IObservable<RoomInfo> JoinRoomAsObservable()
        {
            // Replaces the subject without disposing it; subscribers of the old one stay attached
            // but receive nothing more.
            joinRoom = new Subject<RoomInfo>();
            return joinRoom.AsObservable();
        }

        public override void OnJoinedRoom()
        {
            base.OnJoinedRoom();
            CodexUtil.DLogOnDebugClient("joinroom event " + PhotonNetwork.room.ToStringFull());
            // Sends the current room and then completes, so each join needs a fresh
            // JoinRoomAsObservable call made beforehand.
            joinRoom.OnNext(PhotonNetwork.room);
            joinRoom.OnCompleted();
        }

        Subject<Unit> disconnectedFromPhoton = new Subject<Unit>();
        /// <summary>
        /// 切断された
        /// </summary>
        public IObservable<Unit> DisconnectedFromPhotonAsObservable()
        {
            // Same replace-and-dispose rule as the lobby stream: request this before the
            // disconnect you want to observe.
            if (disconnectedFromPhoton != null) disconnectedFromPhoton.Dispose();
            disconnectedFromPhoton = new Subject<Unit>();
            return disconnectedFromPhoton.AsObservable();
        }

        /// <summary>
        /// 切断された
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            base.OnDisconnectedFromPhoton();
            CodexUtil.DLogOnDebugClient("OnDisconnectedFromPhoton: ");
            // Emits once and completes.
            disconnectedFromPhoton.OnNext(Unit.Default);
            disconnectedFromPhoton.OnCompleted();
        }

        Subject<PhotonPlayer> playerConnected;

        /// <summary>
        /// 自分の他にルームに入ってきた人がいる
        /// </summary>
        public IObservable<PhotonPlayer> OnPlayerConnectedAsObservable()
        {
            // Created on first request, like the player-disconnected and room-property streams, so
            // players who join before anyone asks are not reported.
            return playerConnected ?? (playerConnected = new Subject<PhotonPlayer>());
        }

        /// <summary>
        /// 自分の他にルームに入ってきた人がいる
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            base.OnPhotonPlayerConnected(newPlayer);
            CodexUtil.DLogOnDebugClient("OnPhotonPlayerConnected: " + newPlayer.ToStringFull());
            if (playerConnected != null) playerConnected.OnNext(newPlayer);
        }

        Subject<PhotonPlayer> playerDisconnected;

        /// <summary>
        /// 他の人がルームから退出した
        /// </summary>
        public IObservable<PhotonPlayer> OnPlayerDisconnectedAsObservable()
        {
            return playerDisconnected ?? (playerDisconnected = new Subject<PhotonPlayer>());
        }

        /// <summary>
        /// 他の人がルームから退出した
        /// </summary>
        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            base.OnPhotonPlayerDisconnected(otherPlayer);
            CodexUtil.DLogOnDebugClient("OnPhotonPlayerDisconnected + " + otherPlayer.ToStringFull());
            if (playerDisconnected != null) playerDisconnected.OnNext(otherPlayer);
        }

        /// <summary>
        /// 現在接続できるユーザー数が最大に達しています
        /// </summary>
        public override void OnPhotonMaxCccuReached()
        {
            base.OnPhotonMaxCccuReached();
            CodexUtil.DLogOnDebugClient("OnPhotonMaxCccuReached: ");
        }

        Subject<Hashtable> customRoomProperties;

        /// <summary>
        /// 自分が入っているルームのカスタムプロパティが変化した
        /// </summary>
        public IObservable<Hashtable> OnCustomRoomPropertiesChangedAsObservable()
        {
            return customRoomProperties ?? (customRoomProperties = new Subject<Hashtable>());
        }

        /// <summary>
        /// 自分が入っているルームのカスタムプロパティが変化した
        /// </summary>
        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
            CodexUtil.DLogOnDebugClient("OnPhotonCustomRoomPropertiesChanged: " + propertiesThatChanged.ToStringFull());
            if (customRoomProperties != null) customRoomProperties.OnNext(propertiesThatChanged);
        }

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            base.OnPhotonPlayerPropertiesChanged(playerAndUpdatedProps);
        }

        /// <summary>
        /// フレンドリストが返ってきた
        /// </summary>
        public override void OnUpdatedFriendList()
        {
            base.OnUpdatedFriendList();
            CodexUtil.DLogOnDebugClient("OnUpdatedFriendList: ");
        }

        /// <summary>
        /// 認証に失敗した
        /// </summary>
        public override void OnCustomAuthenticationFailed(string debugMessage)
        {
            base.OnCustomAuthenticationFailed(debugMessage);
            CodexUtil.DLogOnDebugClient("OnCustomAuthenticationFailed: " + debugMessage);
        }

        /// <summary>
        /// Long-lived: each connection failure is pushed with its cause, and the stream never
        /// completes.
        /// </summary>
        Subject<DisconnectCause> connectionFail = new Subject<DisconnectCause>();

        /// <summary>
        /// 接続に失敗した
        /// </summary>
        public IObservable<DisconnectCause> ConnectionFailAsObservable()
        {
            return connectionFail.AsObservable();
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            base.OnConnectionFail(cause);
            CodexUtil.DLogOnDebugClient("OnConnectionFail: " + cause.ToString());
            connectionFail.OnNext(cause);
        }

        Subject<object[]> createRoomFailed = new Subject<object[]>();

        /// <summary>
        /// ルーム作成失敗
        /// </summary>
        public IObservable<object[]> CreateRoomFailedAsObservable()
        {
            return createRoomFailed.AsObservable();
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            base.OnPhotonCreateRoomFailed(codeAndMsg);
            // Subscribers get the raw code-and-message array before the log line is written.
            createRoomFailed.OnNext(codeAndMsg);
            CodexUtil.DLogOnDebugClient("OnPhotonCreateRoomFailed: " + codeAndMsg.ToStrings().Join(", "));
        }

        public override void OnWebRpcResponse(OperationResponse response)
        {
            base.OnWebRpcResponse(response);
            CodexUtil.DLogOnDebugClient("OnWebRpcResponse: " + response.ToStringFull());
        }

        public override void OnOwnershipRequest(object[] viewAndPlayer)
        {
            base.OnOwnershipRequest(viewAndPlayer);
            CodexUtil.DLogOnDebugClient("OnOwnershipRequest: " + viewAndPlayer.ToStrings().Join(", "));
        }

        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            base.OnFailedToConnectToPhoton(cause);
            CodexUtil.DLogOnDebugClient("OnFailedToConnectToPhoton: " + cause.ToString());
            // A connect failure ends any pending lobby stream with an exception whose message is
            // the cause name.
            if (joinLobby != null) joinLobby.OnError(new System.Exception(cause.ToString()));
        }

        Subject<PhotonPlayer> masterClientSwitched = new Subject<PhotonPlayer>();
        /// <summary>
        /// マスタークライアントチェンジ
        /// </summary>
        public IObservable<PhotonPlayer> MasterClientSwitchedAsObservable()
        {
            // Long-lived stream carrying each new master client.
            return masterClientSwitched.AsObservable();
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            base.OnMasterClientSwitched(newMasterClient);
            CodexUtil.DLogOnDebugClient("OnMasterClientSwitched: " + newMasterClient.ToString());
            masterClientSwitched.OnNext(newMasterClient);
        }

        public override void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            base.OnPhotonInstantiate(info);
            CodexUtil.DLogOnDebugClient("OnPhotonInstantiate: " + info.ToString());
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            base.OnPhotonJoinRoomFailed(codeAndMsg);
            // Ends the current join stream with a RoomJoinException built from the code and
            // message; no further join result arrives until JoinRoomAsObservable replaces the
            // subject.
            if (joinRoom != null) joinRoom.OnError(new RoomJoinException(codeAndMsg));
            CodexUtil.DLogOnDebugClient("OnPhotonJoinRoomFailed: " + codeAndMsg.ToStrings().Join(", "));
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            base.OnPhotonRandomJoinFailed(codeAndMsg);
            // A random-join failure ends the current join stream with RoomJoinException, like a
            // normal join failure.
            if (joinRoom != null) joinRoom.OnError(new RoomJoinException(codeAndMsg));
            CodexUtil.DLogOnDebugClient("OnPhotonRandomJoinFailed: " + codeAndMsg.ToStrings().Join(", "));
        }
    }
}
